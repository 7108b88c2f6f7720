// Stand-in for the video engine's video standard setting: the engine counts frames at NTSC's
// 30000/1001 per second (as the web export's out point does), and these turn milliseconds into
// frames and back.
namespace Poolbar.Timeline.UIMgr
{
    public static class GlobalVideoStandardMgr
    {
        private const long FRAMERATE = 30000;
        private const long FRAMERATEBASE = 1001;

        public const double FramesPerSecond = (double)FRAMERATE / FRAMERATEBASE;

        public static ulong MsToFrames(long ms)
        {
            return ms <= 0 ? 0 : (ulong)(ms * FRAMERATE / (FRAMERATEBASE * 1000));
        }

        public static long FramesToMs(double frames)
        {
            return frames <= 0 ? 0 : (long)(frames * FRAMERATEBASE * 1000 / FRAMERATE);
        }
    }
}
