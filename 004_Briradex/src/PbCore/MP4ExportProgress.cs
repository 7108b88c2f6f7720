using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Navigation;
using Briradex.Export;
using PbResource;

namespace PbCore
{
    /// <summary>
    /// A progress window that renders the current timeline into an MP4 file with the web settings
    /// (PbExportManager.WebMP4AVCQuality, video mode, aspect, out point) through ExportProgressPage.
    /// While it is shown it is the program's WindowWithProgressBar, so a quit command can stop it;
    /// closing it during the render cancels the render.
    /// </summary>
    public class MP4ExportProgress : Window, IMessageBoxParent
    {
        private Frame m_Frame = new Frame();
        private ExportProgressPage m_Page;
        private bool m_bRendering = false;
        private bool m_bSucceed = false;

        public MP4ExportProgress(string fileName)
        {
            // ExportProgressPage renders into the path FileUploadProgressDlg holds.
            FileUploadProgressDlg.FilePath = fileName;
            Title = StringLoader.GlobalStringLoader.GetString("PB_CMMN_PROGRAM_NAME");
            SizeToContent = SizeToContent.WidthAndHeight;
            ResizeMode = ResizeMode.NoResize;
            m_Frame.NavigationUIVisibility = NavigationUIVisibility.Hidden;
            Button btnStop = new Button();
            btnStop.Content = StringLoader.GlobalStringLoader.GetString("D_PRGF_STR_11");
            btnStop.HorizontalAlignment = HorizontalAlignment.Right;
            btnStop.Click += delegate { Close(); };
            DockPanel panel = new DockPanel();
            DockPanel.SetDock(btnStop, Dock.Bottom);
            panel.Children.Add(btnStop);
            panel.Children.Add(m_Frame);
            Content = panel;
            Loaded += OnLoaded;
            Closing += OnClosing;
        }

        public bool IsSucceed
        {
            get { return m_bSucceed; }
        }

        public Window WPFWindow
        {
            get { return this; }
        }

        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            PbApplication.AppManager.CurrentApp.WindowWithProgressBar = this;
            m_Page = new ExportProgressPage(this);
            m_Page.ExportSucceed += delegate { m_bRendering = false; m_bSucceed = true; Close(); };
            m_Page.ExportError += delegate { m_bRendering = false; Close(); };
            m_Frame.Navigate(m_Page);
            m_bRendering = true;
            m_Page.Start();
        }

        private void OnClosing(object sender, CancelEventArgs e)
        {
            if (m_bRendering && !m_Page.CancelExisted)
            {
                m_Page.ExportCancel();
            }
        }

        protected override void OnClosed(EventArgs e)
        {
            base.OnClosed(e);
            if (this == PbApplication.AppManager.CurrentApp.WindowWithProgressBar)
            {
                PbApplication.AppManager.CurrentApp.WindowWithProgressBar = null;
            }
        }

        /// <summary>
        /// True when nothing renders any more or the render was asked to stop.
        /// </summary>
        public bool IsStopExportingFile()
        {
            if (!m_bRendering || m_Page.CancelExisted)
            {
                return true;
            }
            return m_Page.ExportCancel();
        }
    }
}
