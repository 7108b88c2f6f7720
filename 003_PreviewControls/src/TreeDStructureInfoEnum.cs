namespace PreviewControls
{
    /// <summary>
    /// How a material holds 3D: plain 2D (Normal, also MONO or Off), a still picture holding the
    /// left and right views side by side (UnilateralCross2D), or a stereoscopic video.
    /// </summary>
    public enum TreeDStructureInfoEnum
    {
        Normal,
        UnilateralCross2D,
        Stereoscopic3D,
        MONO = Normal,
        Off = Normal,
    }
}
