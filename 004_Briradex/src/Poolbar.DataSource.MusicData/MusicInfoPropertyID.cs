namespace Poolbar.DataSource.MusicData
{
    /// <summary>
    /// The file properties CMusicInfo reads. Info_Duration and Duration both give the length.
    /// </summary>
    public enum MusicInfoPropertyID
    {
        WM_Genre,
        WM_Title,
        WM_Author,
        Info_Duration,
        Protected,
        Duration,
    }
}
