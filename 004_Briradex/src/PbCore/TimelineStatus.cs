/*
 * Plain holder of timeline state: each property is a settable auto property with no checks or
 * change notification.
 */
namespace PbCore
{
    public class TimelineStatus : ITimelineStatus
    {
        public double AllFrames { get; set; }
        public double BeforeEditFrame { get; set; }
        public bool IsEditScence { get; set; }
        public PlayStatus PlayStatus { get; set; }
        public long TotalTimelength { get; set; }
    }
}
