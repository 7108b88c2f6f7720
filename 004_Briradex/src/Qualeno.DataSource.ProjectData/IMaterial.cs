namespace Qualeno.DataSource.ProjectData
{
    /// <summary>
    /// What the preview shows of a material: its file, its date text and how it holds 3D.
    /// </summary>
    public interface IMaterial
    {
        string DateTime { get; }
        string Filename { get; }
        PreviewControls.TreeDStructureInfoEnum TreeDFrameStructure { get; }
    }
}
