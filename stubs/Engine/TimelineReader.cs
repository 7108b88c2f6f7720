// Stand-in for the video engine's reading of a timeline: its length and the scene at a time,
// worked out from the scenes' durations.
using System.Collections.Generic;

namespace Poolbar.Timeline
{
    public static class TimelineReader
    {
        public static long GetLength(IEngineTimeline timeline)
        {
            long length = 0;
            foreach (IEngineScene scene in GetScenes(timeline))
            {
                length += scene.Duration;
            }
            return length;
        }

        /// <summary>
        /// The scene shown at a time (ms); the last scene for a time past the end, null for a
        /// timeline without scenes.
        /// </summary>
        public static IEngineScene GetSceneAt(IEngineTimeline timeline, long time)
        {
            IEngineScene found = null;
            long start = 0;
            foreach (IEngineScene scene in GetScenes(timeline))
            {
                found = scene;
                start += scene.Duration;
                if (time < start)
                {
                    break;
                }
            }
            return found;
        }

        public static IEnumerable<IEngineScene> GetScenes(IEngineTimeline timeline)
        {
            if (null == timeline || null == timeline.Scenes)
            {
                return new IEngineScene[0];
            }
            return timeline.Scenes;
        }
    }
}
