using System;
using System.Windows;

namespace Sony.PELVOVAN.VMC.FrameUI
{
    /// <summary>
    /// Base of the main window: a window without system frame that draws its own caption
    /// buttons. Of the two restore buttons, "btnMax" shows while the window is normal and
    /// "btnNormal" while it is maximized.
    /// </summary>
    public class VMCMainWindow : Window
    {
        public VMCMainWindow()
        {
            this.WindowStyle = WindowStyle.None;
            this.ResizeMode = ResizeMode.CanResizeWithGrip;
            this.WindowStartupLocation = WindowStartupLocation.CenterScreen;
            this.MinWidth = 1024;
            this.MinHeight = 600;
            this.Loaded += (sender, e) => this.UpdateCaptionButtons();
        }

        protected override void OnStateChanged(EventArgs e)
        {
            base.OnStateChanged(e);
            this.UpdateCaptionButtons();
        }

        private void UpdateCaptionButtons()
        {
            UIElement btnMax = this.FindName("btnMax") as UIElement;
            UIElement btnNormal = this.FindName("btnNormal") as UIElement;
            if (btnMax == null || btnNormal == null)
            {
                return;
            }

            bool isMaximized = this.WindowState == WindowState.Maximized;
            btnMax.Visibility = isMaximized ? Visibility.Collapsed : Visibility.Visible;
            btnNormal.Visibility = isMaximized ? Visibility.Visible : Visibility.Collapsed;
        }
    }
}
