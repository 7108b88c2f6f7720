namespace Poolbar.DataSource.RenderData
{
    /// <summary>
    /// What a render event tells: progress and total length in milliseconds of the movie, the
    /// error code (an ErrorId value) and the control that cancels the render. A handler may set
    /// IsCancel to stop the render after the event.
    /// </summary>
    public interface IRenderEventArgs
    {
        long ErrorCode { get; }
        bool IsCancel { get; set; }
        long Process { get; }
        Poolbar.DataSource.IProcessControl ProcessControl { get; }
        long TotalLength { get; }
    }
}
