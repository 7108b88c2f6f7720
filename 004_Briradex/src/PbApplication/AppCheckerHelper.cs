using System.Windows.Forms;

namespace PbApplication
{
    /// <summary>
    /// Sizes the start-up checkers compare: the smallest screen the main window is laid out for,
    /// and the primary screen (in device pixels).
    /// </summary>
    public static class AppCheckerHelper
    {
        private const double PB_WIN_MIN_WIDTH = 1024;
        private const double PB_WIN_MIN_HEIGHT = 600;

        public static double GetPBWinMinWidth()
        {
            return PB_WIN_MIN_WIDTH;
        }

        public static double GetPBWinMinHeight()
        {
            return PB_WIN_MIN_HEIGHT;
        }

        public static double GetWindowScreenWidth()
        {
            return Screen.PrimaryScreen.Bounds.Width;
        }

        public static double GetWindowScreenHeight()
        {
            return Screen.PrimaryScreen.Bounds.Height;
        }
    }
}
