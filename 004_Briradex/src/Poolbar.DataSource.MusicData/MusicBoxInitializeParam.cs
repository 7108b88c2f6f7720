namespace Poolbar.DataSource.MusicData
{
    /// <summary>
    /// What the music box opens with and, after OK, what was chosen: the tab (0 the library's
    /// channels, 1 a folder), the channel, the folder and the file.
    /// </summary>
    public class MusicBoxInitializeParam
    {
        public bool IsAutoPlay { get; set; }
        public bool IsPlaySabi { get; set; }
        public string PathLocation { get; set; }
        public int SelectedChannelNum { get; set; }
        public string SelectedFileName { get; internal set; }
        public int SelectedTabIndex { get; set; }
    }
}
