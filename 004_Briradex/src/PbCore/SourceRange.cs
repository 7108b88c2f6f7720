using Poolbar.DataSource.ProjectData;

namespace PbCore
{
    /// <summary>
    /// A range of a scene in the engine's frames (MovieTimeline.MsecToFrame) and in milliseconds;
    /// its frames run up to the first frame of the range that follows it.
    /// </summary>
    public class SourceRange : IRange
    {
        public SourceRange(ulong timeBegin, ulong timeDuration)
        {
            TimeBegin = timeBegin;
            TimeDuration = timeDuration;
        }

        public ulong TimeBegin { get; private set; }
        public ulong TimeDuration { get; private set; }

        public ulong FrameBegin
        {
            get { return MovieTimeline.MsecToFrame(TimeBegin); }
        }

        public ulong FrameDuration
        {
            get { return MovieTimeline.MsecToFrame(TimeBegin + TimeDuration) - FrameBegin; }
        }
    }
}
