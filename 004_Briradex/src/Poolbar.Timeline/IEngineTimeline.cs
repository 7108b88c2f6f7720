using System.Collections.Generic;

namespace Poolbar.Timeline
{
    /// <summary>
    /// A timeline as the video engine reads it to preview or render: the scenes in play order and
    /// the background music. The project's timeline object (CurrentProject.TimelineObject)
    /// implements it.
    /// </summary>
    public interface IEngineTimeline
    {
        IEnumerable<IEngineScene> Scenes { get; }

        /// <summary>The music file under the movie; null or empty for none.</summary>
        string AudioFile { get; }
    }

    /// <summary>
    /// One scene: a picture or a video file shown for Duration milliseconds.
    /// </summary>
    public interface IEngineScene
    {
        string Filename { get; }
        long Duration { get; }
    }
}
