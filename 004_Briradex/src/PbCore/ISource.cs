using Poolbar.DataSource.ProjectData;

namespace PbCore
{
    /// <summary>
    /// A scene of the timeline: where it sits, its title and, for a video scene, the video file.
    /// </summary>
    public interface ISource
    {
        IRange TimelineRange { get; }
        ITitle Title { get; }
        string VedioFile { get; }
    }
}
