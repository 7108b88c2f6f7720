using System.Windows;

namespace Poolbar.DataSource.MusicData
{
    /// <summary>
    /// Opens the music box, and names the window messages about a track belong to.
    /// </summary>
    public class MusicBoxDispacher
    {
        private static MusicBox s_MusicBox;

        public static MusicBox GetMusicBox(MusicBoxInitializeParam param)
        {
            s_MusicBox = new MusicBox(param);
            s_MusicBox.Closed += delegate { s_MusicBox = null; };
            return s_MusicBox;
        }

        /// <summary>
        /// The open music box, or else the main window.
        /// </summary>
        public static object GetWindowPart()
        {
            return null != s_MusicBox ? (object)s_MusicBox : Application.Current.MainWindow;
        }
    }
}
