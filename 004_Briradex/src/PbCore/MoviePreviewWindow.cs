using System;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Poolbar.DataSource.PreviewData;
using Poolbar.Timeline;

namespace PbCore
{
    /// <summary>
    /// The preview window a player shows in, placed in the Border of a player area. It shows the
    /// picture of the scene at the position the player reports, at the size of the preview quality
    /// and the project's aspect, and passes the mouse clicks on.
    /// </summary>
    public class MoviePreviewWindow
    {
        private readonly Grid m_Surface = new Grid();
        private readonly Image m_Image = new Image();
        private Border m_Border;
        private IEngineTimeline m_Timeline;
        private string m_MovieFile;
        private PreviewHandler m_Handler;
        private string m_ShownFile;

        public MoviePreviewWindow()
        {
            m_Surface.Background = Brushes.Black;
            m_Image.Stretch = Stretch.Uniform;
            m_Surface.Children.Add(m_Image);
            m_Surface.MouseLeftButtonDown += OnSurfaceLeftButtonDown;
            m_Surface.MouseRightButtonUp += OnSurfaceRightButtonUp;
        }

        public event MouseButtonEventHandler OnMouseDoubleClick;
        public event MouseButtonEventHandler OnMouseLeftClick;
        public event MouseButtonEventHandler OnMouseRightClick;

        /// <summary>
        /// Fitted to the window, the preview may take any size; else it keeps its pixel size.
        /// </summary>
        public bool EnableWindowChange
        {
            get { return PreviewSizeOption.FitWindowSize == PbProjectMgr.GetPreviewSize(); }
        }

        public double PreviewAspect
        {
            get
            {
                AspectType aspect = null == PbProjectMgr.CurrentProject ? AspectType.Aspect16X9 : PbProjectMgr.CurrentProject.Aspect;
                switch (aspect)
                {
                    case AspectType.Aspect4X3:
                        return 4.0 / 3.0;
                    case AspectType.Aspect16X10:
                        return 16.0 / 10.0;
                    default:
                        return 16.0 / 9.0;
                }
            }
        }

        /// <summary>
        /// The pixel height of the preview: 240, 360, 540 or 720 lines by quality.
        /// </summary>
        public double WindowHeight
        {
            get
            {
                switch (PbProjectMgr.GetTimelinePreviewQuality())
                {
                    case TimelinePreviewQuality.Low:
                        return 240;
                    case TimelinePreviewQuality.Medium:
                        return 360;
                    case TimelinePreviewQuality.High:
                        return 540;
                    default:
                        return 720;
                }
            }
        }

        public double WindowWidth
        {
            get { return Math.Round(WindowHeight * PreviewAspect); }
        }

        /// <summary>
        /// Takes the window out of the Border it was placed in.
        /// </summary>
        public void ReleaseWindow()
        {
            if (null != m_Border && ReferenceEquals(m_Border.Child, m_Surface))
            {
                m_Border.Child = null;
            }
            m_Border = null;
        }

        internal void Bind(Border border)
        {
            ReleaseWindow();
            m_Border = border;
            border.Child = m_Surface;
            ApplySize();
        }

        /// <summary>
        /// Fitted to the window the picture fills it; at actual pixels it keeps the preview's size.
        /// </summary>
        internal void ApplySize()
        {
            m_Image.MaxWidth = EnableWindowChange ? double.PositiveInfinity : WindowWidth;
            m_Image.MaxHeight = EnableWindowChange ? double.PositiveInfinity : WindowHeight;
        }

        /// <summary>
        /// Follows a player of a timeline, or of a movie file (timeline null); no player: nothing.
        /// </summary>
        internal void Show(IEngineTimeline timeline, string movieFile, PreviewHandler handler)
        {
            if (null != m_Handler)
            {
                m_Handler.OnPreviewStart -= OnPreviewPosition;
                m_Handler.OnPreviewPlay -= OnPreviewPosition;
            }
            m_Timeline = timeline;
            m_MovieFile = movieFile;
            m_Handler = handler;
            m_ShownFile = null;
            m_Image.Source = null;
            if (null != handler)
            {
                handler.OnPreviewStart += OnPreviewPosition;
                handler.OnPreviewPlay += OnPreviewPosition;
            }
        }

        /// <summary>
        /// Stops following a player that is let go.
        /// </summary>
        internal void Forget(PreviewHandler handler)
        {
            if (null != handler && ReferenceEquals(handler, m_Handler))
            {
                Show(null, null, null);
            }
        }

        private void OnPreviewPosition(object sender, IPreviewEventArgs e)
        {
            if (!m_Image.Dispatcher.CheckAccess())
            {
                m_Image.Dispatcher.BeginInvoke(new EventHandler<IPreviewEventArgs>(OnPreviewPosition), sender, e);
                return;
            }
            string file = m_MovieFile;
            if (null != m_Timeline && 0 != e.PreviewFrames)
            {
                long time = (long)((double)e.CurrentFrameIndex / e.PreviewFrames * e.TotalTimelength);
                IEngineScene scene = TimelineReader.GetSceneAt(m_Timeline, time);
                file = null == scene ? null : scene.Filename;
            }
            if (file != m_ShownFile)
            {
                m_ShownFile = file;
                BitmapSource picture = PbFacadeManager.CreateFacade().GetThumbnail(file, (int)WindowWidth, (int)WindowHeight);
                m_Image.Source = picture;
            }
        }

        private void OnSurfaceLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            MouseButtonEventHandler handler = 2 == e.ClickCount ? OnMouseDoubleClick : OnMouseLeftClick;
            if (null != handler)
            {
                handler(this, e);
            }
        }

        private void OnSurfaceRightButtonUp(object sender, MouseButtonEventArgs e)
        {
            if (null != OnMouseRightClick)
            {
                OnMouseRightClick(this, e);
            }
        }
    }
}
