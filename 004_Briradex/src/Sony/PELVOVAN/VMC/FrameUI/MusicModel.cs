using Sony.PELVOVAN.VMC.FrameUI.Resource;
using System.Windows.Controls;

namespace Sony.PELVOVAN.VMC.FrameUI
{
    /// <summary>
    /// Music type enum
    /// </summary>
    public enum MusicType
    {
        /// <summary>
        /// Same names and values as MusicType in Briradex.PoolBar.Area.BackgroundMusic, but a
        /// separate type.
        /// </summary>
        DefaultMusic = 0,   //default bgm
        RecommendedMusic,   //recommended bgm
        SelectedMusic   //selected bgm
    }
    
    /// <summary>
    /// Music type struct
    /// </summary>
    public struct RecommendMusicParameters
    {
        /// <summary>
        /// Same fields as RecommendMusicParameters in Briradex.PoolBar.Area.BackgroundMusic; as a
        /// struct, thumbnailPath starts null.
        /// </summary>
        public BgmListItem recommendMusic;  //Recommend bgm
        public string thumbnailPath;        //Recommend bgm thumbnail path
    }
        
}
