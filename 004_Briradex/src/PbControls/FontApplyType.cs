namespace PbControls
{
    /// <summary>
    /// Which scenes "Apply to All" copies the title settings to.
    /// </summary>
    public enum FontApplyType
    {
        ApplyStillPicture,
        ApplyVideo,
        ApplyAll,
    }
}
