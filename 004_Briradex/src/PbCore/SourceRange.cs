using Poolbar.DataSource.ProjectData;

namespace PbCore
{
    /// <summary>
    /// A range of a scene in frames (MovieTimeline.FRAMES_PER_SECOND a second) and in
    /// milliseconds.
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
            get { return MovieTimeline.MsecToFrame(TimeDuration); }
        }
    }
}
