namespace PbCore
{
    /// <summary>
    /// What a player area keeps of its timeline while the player is unbound (edit scene): the
    /// frame to come back to, the status to resume and the lengths last reported.
    /// </summary>
    public interface ITimelineStatus
    {
        double AllFrames { get; set; }
        double BeforeEditFrame { get; set; }
        bool IsEditScence { get; set; }
        PlayStatus PlayStatus { get; set; }
        long TotalTimelength { get; set; }
    }
}
