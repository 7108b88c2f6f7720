using System;
using System.Windows.Controls;
using System.Windows.Media.Imaging;
using Poolbar.DataSource.PreviewData;
using Poolbar.Timeline;

namespace PbCore
{
    /// <summary>
    /// The preview side of the project: the one player of the project's timeline, movie players,
    /// the preview window, preview quality and size, the picture at a time and the 2D/3D switch.
    /// </summary>
    public partial class PbProjectMgr
    {
        private const int IMAGE_WIDTH = 640;
        private const int IMAGE_HEIGHT = 360;

        private static readonly PlayStatusStock s_PlayStatusStock = new PlayStatusStock();
        private static MoviePreviewWindow s_PreviewWindow;
        private static object s_PlayedTimeline;
        private static PreviewCommand s_ProjectCommand;
        private static PreviewHandler s_ProjectHandler;
        private static TimelinePreviewQuality s_Quality = TimelinePreviewQuality.Medium;
        private static PreviewSizeOption s_SizeOption = PreviewSizeOption.FitWindowSize;
        private static TimelinePreviewQualityChangedEventHandler s_QualityChanging;
        private static TimelinePreviewQualityChangedEventHandler s_QualityChanged;
        private static PreviewSizeOptionChangedEventHandler s_SizeOptionChanged;

        public static event Action Preview2D3DModeChanged;
        public static event Action Preview2D3DModeChanging;

        public static MoviePreviewWindow MoviePreviewWindow
        {
            get { return s_PreviewWindow; }
        }

        public static PlayStatusStock PLAY_STATUS_STOCK
        {
            get { return s_PlayStatusStock; }
        }

        /// <summary>
        /// Position and lengths of the project's player; null while there is none.
        /// </summary>
        public static IPreviewEventArgs PreviewArgs
        {
            get { return PreviewMgr.GetState(s_ProjectCommand); }
        }

        public static bool IsCurrent3DPlay { get; set; }

        public static bool IsPreview2D3DModeChanging { get; set; }

        /// <summary>
        /// A 3D template makes a 3D movie, which the 3D player can play on a connected 3D display
        /// (without one the full screen preview plays in 2D, with its play controls).
        /// </summary>
        public static bool IsCan3DPlayer
        {
            get { return IsCurrent3DTemplate && Is3DDeviceReadyForUse; }
        }

        public static void BindPlayWindow(Border border)
        {
            if (null == s_PreviewWindow)
            {
                s_PreviewWindow = new MoviePreviewWindow();
            }
            s_PreviewWindow.Bind(border);
        }

        /// <summary>
        /// The player of the current project's timeline, made on first use and kept until it is
        /// released or the timeline is replaced. NullOrError when there is no timeline to play.
        /// </summary>
        public static BindingType GetCurrentProjectPlay(PlayerWindType windType, out PreviewCommand command, out PreviewHandler handler)
        {
            object timeline = null == CurrentProject ? null : CurrentProject.TimelineObject;
            IEngineTimeline engineTimeline = timeline as IEngineTimeline;
            if (null != s_ProjectCommand && !ReferenceEquals(s_PlayedTimeline, timeline))
            {
                ReleasePlayWindow(s_ProjectCommand, s_ProjectHandler);
            }
            if (null == s_ProjectCommand && null != engineTimeline
                && PreviewMgr.CreateTimelinePlayer(engineTimeline, out s_ProjectCommand, out s_ProjectHandler))
            {
                s_PlayedTimeline = timeline;
            }
            command = s_ProjectCommand;
            handler = s_ProjectHandler;
            if (null == command)
            {
                return BindingType.NullOrError;
            }
            if (null != s_PreviewWindow)
            {
                s_PreviewWindow.Show(engineTimeline, null, handler);
            }
            return BindingType.Developer;
        }

        /// <summary>
        /// A player of a movie file; command and handler stay null when the file can't be played.
        /// </summary>
        public static void GetMp4Play(string file, out PreviewCommand command, out PreviewHandler handler)
        {
            if (PreviewMgr.CreateMoviePlayer(file, out command, out handler) && null != s_PreviewWindow)
            {
                s_PreviewWindow.Show(null, file, handler);
            }
        }

        public static void ReleasePlayWindow(PreviewCommand command, PreviewHandler handler)
        {
            PreviewMgr.Release(command);
            if (ReferenceEquals(command, s_ProjectCommand))
            {
                s_ProjectCommand = null;
                s_ProjectHandler = null;
                s_PlayedTimeline = null;
            }
            if (null != s_PreviewWindow)
            {
                s_PreviewWindow.Forget(handler);
            }
        }

        /// <summary>
        /// Before the preview window is taken away: the project's player stops where it is.
        /// </summary>
        public static void SetPreviewPostion()
        {
            PbPreviewMgr.RaisePreviewCommand(PreviewCommandID.Pause, s_ProjectCommand);
        }

        /// <summary>
        /// The picture at the project player's position (the start when there is no player).
        /// </summary>
        public static void GetImageByTime(out BitmapSource image)
        {
            IPreviewEventArgs state = PreviewArgs;
            ulong time = 0;
            if (null != state && 0 != state.PreviewFrames)
            {
                time = (ulong)((double)state.CurrentFrameIndex / state.PreviewFrames * state.TotalTimelength);
            }
            GetImageByTime(time, out image);
        }

        /// <summary>
        /// The picture of the project's timeline at a time (ms); null without a timeline.
        /// </summary>
        public static void GetImageByTime(ulong time, out BitmapSource image)
        {
            IEngineTimeline timeline = null == CurrentProject ? null : CurrentProject.TimelineObject as IEngineTimeline;
            image = null == timeline ? null : PbFacadeManager.CreateFacade().GetImageByTime(timeline, (long)time, IMAGE_WIDTH, IMAGE_HEIGHT);
        }

        /// <summary>
        /// Sets the preview quality. With isRaiseChangingEvent the changing event comes first
        /// (players let go of the preview), then the changed event (they bind again).
        /// </summary>
        public static void ChangeQuality(TimelinePreviewQuality quality, bool isRaiseChangingEvent)
        {
            TimelinePreviewQualityChangedEventArgs args = new TimelinePreviewQualityChangedEventArgs(quality, isRaiseChangingEvent);
            if (isRaiseChangingEvent && null != s_QualityChanging)
            {
                s_QualityChanging(args);
            }
            s_Quality = quality;
            if (null != s_QualityChanged)
            {
                s_QualityChanged(args);
            }
        }

        public static TimelinePreviewQuality GetTimelinePreviewQuality()
        {
            return s_Quality;
        }

        public static void RegisteTimelinePreviewQualityChanging(TimelinePreviewQualityChangedEventHandler handler)
        {
            s_QualityChanging += handler;
        }

        public static void UnRegisteTimelinePreviewQualityChanging(TimelinePreviewQualityChangedEventHandler handler)
        {
            s_QualityChanging -= handler;
        }

        public static void RegisteTimelinePreviewQualityChanged(TimelinePreviewQualityChangedEventHandler handler)
        {
            s_QualityChanged += handler;
        }

        public static void UnRegisteTimelinePreviewQualityChanged(TimelinePreviewQualityChangedEventHandler handler)
        {
            s_QualityChanged -= handler;
        }

        public static void SetPreviewSize(PreviewSizeOption option)
        {
            s_SizeOption = option;
            if (null != s_PreviewWindow)
            {
                s_PreviewWindow.ApplySize();
            }
            if (null != s_SizeOptionChanged)
            {
                s_SizeOptionChanged(new PreviewSizeOptionChangedEventArgs(option));
            }
        }

        public static PreviewSizeOption GetPreviewSize()
        {
            return s_SizeOption;
        }

        public static void RegisteMoviePreviewSizeOptionChanged(PreviewSizeOptionChangedEventHandler handler)
        {
            s_SizeOptionChanged += handler;
        }

        public static void UnRegisteMoviePreviewSizeOptionChanged(PreviewSizeOptionChangedEventHandler handler)
        {
            s_SizeOptionChanged -= handler;
        }

        /// <summary>
        /// Switches the preview between 2D and 3D (3D plays into the full-screen window hwnd).
        /// A FacadeException with FAILED_TO_CHANGE_2D_TO_3D tells the switch to 3D failed; the mode
        /// is then unchanged.
        /// </summary>
        public static void ChangePreview2D3DMode(bool is3D, IntPtr hwnd)
        {
            PreviewMgr.ChangeDisplayMode(is3D);
            if (null != Preview2D3DModeChanging)
            {
                Preview2D3DModeChanging();
            }
            IsCurrent3DPlay = is3D;
            if (null != Preview2D3DModeChanged)
            {
                Preview2D3DModeChanged();
            }
        }
    }
}
