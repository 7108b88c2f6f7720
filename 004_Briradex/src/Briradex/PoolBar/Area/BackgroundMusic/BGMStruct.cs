using BgmListItem = Sony.Pelvovan.MusicProvider.DataClasses.BgmListItem;
namespace Briradex.PoolBar.Area.BackgroundMusic
{
    /// <summary>
    /// Music type enum
    /// </summary>
    public enum MusicType
    {
        /// <summary>
        /// Explicit 0 makes DefaultMusic the default; the others follow as 1 and 2.
        /// </summary>
        DefaultMusic = 0,   //default bgm
        RecommendedMusic,   //recommended bgm
        SelectedMusic   //selected bgm
    }

    /// <summary>
    /// As a struct its fields start at their defaults, so thumbnailPath is null until it is set.
    /// </summary>
    public struct RecommendMusicParameters
    {
        public BgmListItem recommendMusic;

        //The thumbnail path of the selected bgm
        public string thumbnailPath;
    }
}
