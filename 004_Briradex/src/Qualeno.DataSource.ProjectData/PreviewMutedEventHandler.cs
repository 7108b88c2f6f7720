namespace Qualeno.DataSource.ProjectData
{
    /// <summary>
    /// FlickElement.PreviewMuted: the preview's sound was switched off or on.
    /// </summary>
    public delegate void PreviewMutedEventHandler(object sender, PreviewMutedEventArgs e);
}
