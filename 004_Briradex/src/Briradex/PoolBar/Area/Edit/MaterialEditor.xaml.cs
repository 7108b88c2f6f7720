// The scene adjust window of the Edit stage: for the current video scene it moves which part of
// the video the scene shows (the start of its active range), keeping the scene's length. Pictures
// and titles have nothing to adjust. On OK a moved start is written into the scene, after
// ScenceChanged has let the owner release the preview of the old timeline.
using System;
using System.IO;
using System.Windows;
using PbCore;

namespace Briradex.PoolBar.Area.Edit
{
    public partial class MaterialEditor : Window
    {
        private readonly SourceAdvance m_Source;
        private readonly ulong m_TimeBegin;

        public event EventHandler ScenceChanged;

        public MaterialEditor(object frameBegin, object timeBegin, Window parent = null)
        {
            InitializeComponent();
            if (null != parent)
            {
                Owner = parent;
            }
            m_Source = PbSourceMgr.GetCurrentSource();
            m_TimeBegin = null == timeBegin ? MovieTimeline.FrameToMsec(Convert.ToUInt64(frameBegin)) : Convert.ToUInt64(timeBegin);
            ulong maxStart = 0;
            if (null != m_Source)
            {
                fileText.Text = Path.GetFileName(Convert.ToString(m_Source.Material));
                ulong mediaLength = VideoLength(Convert.ToString(m_Source.Material));
                ulong duration = m_Source.ActiveRange.TimeDuration;
                if (SourceType.Video == m_Source.Type && mediaLength > duration)
                {
                    maxStart = mediaLength - duration;
                }
                infoText.Text = string.Format("Scene length {0}, video length {1}", FormatTime(duration), FormatTime(mediaLength));
            }
            if (0 == maxStart)
            {
                infoText.Text = "This scene cannot be adjusted.";
            }
            startSlider.Maximum = maxStart;
            startSlider.Value = Math.Min(m_TimeBegin, maxStart);
            startSlider.IsEnabled = 0 < maxStart;
            okButton.IsEnabled = 0 < maxStart;
            startText.Text = FormatTime((ulong)startSlider.Value);
        }

        /// <summary>
        /// Whether OK moved the scene's start.
        /// </summary>
        public bool IsScenceMoved { get; private set; }

        /// <summary>
        /// The length (ms) of the video as the tray knows it, else as the engine reads the file
        /// (the video may have left the tray); 0 when unknown.
        /// </summary>
        private static ulong VideoLength(string file)
        {
            foreach (IMaterialAdvanceBase material in PbMaterialMgr.GetMaterialCollection())
            {
                Animation video = material as Animation;
                if (null != video && string.Equals(video.Filename, file, StringComparison.OrdinalIgnoreCase))
                {
                    return video.MediaLength;
                }
            }
            long length = PbFacadeManager.CreateFacade().GetMediaLength(file);
            return 0 < length ? (ulong)length : 0;
        }

        private static string FormatTime(ulong msec)
        {
            TimeSpan time = TimeSpan.FromMilliseconds(msec);
            return string.Format("{0}:{1:00}.{2}", (int)time.TotalMinutes, time.Seconds, time.Milliseconds / 100);
        }

        private void OnStartChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            if (null != startText)
            {
                startText.Text = FormatTime((ulong)e.NewValue);
            }
        }

        private void OnOkClick(object sender, RoutedEventArgs e)
        {
            ulong start = (ulong)startSlider.Value;
            if (null != m_Source && start != m_Source.ActiveRange.TimeBegin)
            {
                if (null != ScenceChanged)
                {
                    ScenceChanged(this, EventArgs.Empty);
                }
                m_Source.Source.ActiveRange = new SourceRange(start, m_Source.ActiveRange.TimeDuration);
                IsScenceMoved = true;
                PbProjectMgr.SetProjectChanged(WindowHandleGetter.GetWindowHandle(this));
            }
            Close();
        }
    }
}
