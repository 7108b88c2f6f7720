using System.Windows.Media.Imaging;
using Poolbar.DataSource.RenderData;
using Poolbar.EngineFacade;
using Poolbar.Timeline;

namespace Qualeno.EngineFacade
{
    /// <summary>
    /// The program's way into the video engine for renders and media facts (PbProjectMgr plays
    /// previews through the engine's PreviewMgr). It keeps no state, so any instance will do.
    /// </summary>
    public class EngineFacade
    {
        private const int THUMBNAIL_WIDTH = 160;
        private const int THUMBNAIL_HEIGHT = 120;

        /// <summary>
        /// A render of the timeline (an IEngineTimeline); settings are set on it before it starts.
        /// </summary>
        public IRenderOperator CreateRender(object timeline)
        {
            IEngineTimeline engineTimeline = timeline as IEngineTimeline;
            if (null == engineTimeline)
            {
                throw new FacadeException(ErrorId.PB_E_GENERATE_TIMELINE_NO_FILE, "There is no timeline to render.");
            }
            return new TimelineRender(engineTimeline);
        }

        /// <summary>
        /// The play length of a video or audio file in milliseconds; -1 when it can't be read.
        /// </summary>
        public long GetMediaLength(string path)
        {
            return MediaInfo.GetLength(path);
        }

        /// <summary>
        /// The picture of a picture or video file at the given width; a black picture of width x
        /// height when the engine can't decode the file.
        /// </summary>
        public BitmapSource GetThumbnail(string path, int width, int height)
        {
            return MediaInfo.GetThumbnail(path, width, height);
        }

        /// <summary>
        /// The picture of the timeline at a time (ms): the scene shown then; null for a timeline
        /// without scenes.
        /// </summary>
        public BitmapSource GetImageByTime(IEngineTimeline timeline, long time, int width, int height)
        {
            IEngineScene scene = TimelineReader.GetSceneAt(timeline, time);
            return null == scene ? null : MediaInfo.GetThumbnail(scene.Filename, width, height);
        }

        /// <summary>
        /// Reads the picture of an engine material (a tray's material) and shows it with the
        /// material (its ImageSource). frame is the movie frame wanted; a still has only one.
        /// </summary>
        public void ObtainImage(object material, int frame)
        {
            PbCore.MaterialAdvanceBase engineMaterial = material as PbCore.MaterialAdvanceBase;
            if (null != engineMaterial)
            {
                engineMaterial.ImageSource = MediaInfo.GetThumbnail(engineMaterial.Filename, THUMBNAIL_WIDTH, THUMBNAIL_HEIGHT);
            }
        }
    }
}
