namespace Poolbar.DataSource.PreviewData
{
    /// <summary>
    /// A slow-play rate: the preview plays at 1/Rate of normal speed; NextRate is the next slower
    /// step (after the slowest it starts again).
    /// </summary>
    public interface ITimelinePreviewRate
    {
        ITimelinePreviewRate NextRate { get; }
        double Rate { get; }
    }
}
