namespace Poolbar.DataSource.PreviewData
{
    /// <summary>
    /// What a preview event tells: the frame shown, the frame count and the length in
    /// milliseconds of what plays; ErrorCode is an ErrorId value, or the face-detect state.
    /// </summary>
    public interface IPreviewEventArgs
    {
        ulong CurrentFrameIndex { get; }
        int ErrorCode { get; }
        ulong PreviewFrames { get; }
        ulong TotalFrames { get; }
        ulong TotalTimelength { get; }
    }
}
