/*
 * Context menu for the movie preview that sets the preview size and the timeline preview quality
 * through PbProjectMgr, and mirrors the current quality in three checkable items. Quality clicks
 * are queued on the dispatcher. The click handlers set no check state themselves; the check marks
 * change only through the quality-changed callback registered in the constructor.
 */
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using PbControls;
using PbCore;
using PbResource;

namespace PbAreas
{
    public partial class MoviePreviewContextMenu : ContextMenu
    {
        /// <summary>
		/// 构造函数
		/// </summary>
		public MoviePreviewContextMenu()
        {
            PbProjectMgr.RegisteTimelinePreviewQualityChanged(OnTimelinePreviewQualityChanged);
            InitializeComponent();
        }

        /// <summary>
        /// Sets exactly one of the three quality items checked so they act like a radio group; a
        /// quality outside these three leaves all check marks unchanged.
        /// </summary>
        public void OnTimelinePreviewQualityChanged(TimelinePreviewQualityChangedEventArgs e)
        {
            switch (e.Quality)
            {
                case TimelinePreviewQuality.Lower:
                    QualityLower.IsChecked = true;
                    QualityUpper.IsChecked = false;
                    ExtraQualityUpper.IsChecked = false;
                    break;
                case TimelinePreviewQuality.Upper:
                    QualityLower.IsChecked = false;
                    QualityUpper.IsChecked = true;
                    ExtraQualityUpper.IsChecked = false;
                    break;
                case TimelinePreviewQuality.ExtraUpper:
                    QualityLower.IsChecked = false;
                    QualityUpper.IsChecked = false;
                    ExtraQualityUpper.IsChecked = true;
                    break;
                default:
                    break;
            }
        }

        private void OnhundredPercentClick(object sender, System.Windows.RoutedEventArgs e)
        {
            // Size changes are applied directly, unlike quality changes, which go through the
            // dispatcher.
            PbProjectMgr.SetPreviewSize(PreviewSizeOption.Percent100);
        }

        private void OnFitWindowClick(object sender, System.Windows.RoutedEventArgs e)
        {
            PbProjectMgr.SetPreviewSize(PreviewSizeOption.FitWindow);
        }

        private void OnQualityLowerClick(object sender, RoutedEventArgs e)
        {
            // Skipping the change when this quality is already active avoids re-applying the
            // current quality.
            if (PbProjectMgr.GetTimelinePreviewQuality() != TimelinePreviewQuality.Lower)
            {
                // BeginInvoke returns at once and runs the change later on the UI thread at Normal
                // priority, after this click handler and the menu's own click processing have
                // finished.
                this.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Normal,
                    new ThreadStart(
                    delegate()
                    {
                        PbProjectMgr.ChangeQuality(TimelinePreviewQuality.Lower, true);
                    }
                    )
                );
            }
        }

        private void OnQualityUpperClick(object sender, RoutedEventArgs e)
        {
            if (PbProjectMgr.GetTimelinePreviewQuality() != TimelinePreviewQuality.Upper)
            {
                this.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Normal,
                    new ThreadStart(
                    delegate()
                    {
                        PbProjectMgr.ChangeQuality(TimelinePreviewQuality.Upper, true);
                    }
                    )
                );
            }
        }

        private void OnExtraQualityUpperClick(object sender, RoutedEventArgs e)
        {
            if (PbProjectMgr.GetTimelinePreviewQuality() != TimelinePreviewQuality.ExtraUpper)
            {
                this.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Normal,
                    new ThreadStart(
                    delegate()
                    {
                        PbProjectMgr.ChangeQuality(TimelinePreviewQuality.ExtraUpper, true);
                    }
                    )
                );
            }
        }

        /// <summary>
        /// Write-only, so it enables or disables the qualityItem element; with no getter, callers
        /// cannot read the state back through this property.
        /// </summary>
        public bool IsEnabledQualityItem
        {
            set
            {
                qualityItem.IsEnabled = value;
            }
        }
    }
}
