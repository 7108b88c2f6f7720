using System.Windows.Controls;
using BgmListItem = Sony.Pelvovan.MusicProvider.DataClasses.BgmListItem;

namespace Sony.PELVOVAN.VMC.FrameUI
{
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
