namespace Poolbar.DataSource.ProjectData
{
    /// <summary>
    /// A stretch of frames: where it begins and how many frames it lasts.
    /// </summary>
    public interface IRange
    {
        ulong FrameBegin { get; }
        ulong FrameDuration { get; }
    }
}
