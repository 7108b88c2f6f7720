/*
 * Runs a file export in a window that shows a progress page and, after success, a finished page.
 * On_Loaded builds the progress page, wires its success and error events, and starts it. Those
 * events update the shared result arguments and the stop button. The progress-page flag tells the
 * close, stop and port handlers whether a render is still active. When the window closes, OnClosed
 * reports the last stored result through ExportFinishedEvent.
 */
using System;
using System.ComponentModel;
using System.Text;
using System.Windows;
using System.Windows.Controls;

using PbCore;
using PbResource;
using System.Windows.Threading;


using System.Threading;
using System.Windows.Forms;
using Briradex.Export;


namespace Sony.PELVOVAN.VMC.FrameUI.State.Export
{
    /// <summary>
    /// FileExportProgressDlg.xaml 的交互逻辑
    /// </summary>
    public partial class FileExportProgressDlg : Window, IMessageBoxParent, System.Windows.Forms.IWin32Window, IExportProgressWindow
    {
        private bool m_bIs_ExportEnd = false;
        private ExportProgressPage m_FileExportProgressPage;

        private FileExportFinishedPage m_FileExportFinishedPage;

        /// <summary>
        /// One instance is kept for the window's whole life and its result is overwritten as the
        /// export advances, so OnClosed sends whatever was stored last.
        /// </summary>
        private ExportProgressFinishedEventArgs m_EpfEventargs = new ExportProgressFinishedEventArgs();

        /// <summary>
        /// Indicates that the progress page is shown
        /// </summary>
        private bool m_bIsProgressPageShow = false;
        public FileExportProgressDlg()
        {
            InitializeComponent();
        }

        private void On_Loaded(object sender, RoutedEventArgs e)
        {
            m_FileExportProgressPage = new ExportProgressPage(this);
            m_FileExportProgressPage.ExportError += On_ExportError;
            m_FileExportProgressPage.ExportSucceed += On_ExportSucceed;
            // Set before Start so the stop, close and port handlers treat the render as running.
            m_bIsProgressPageShow = true;
            this.fraExport.Navigate(m_FileExportProgressPage);

            this.btnStop.Content = StringLoader.GlobalStringLoader.GetString("D_PRGF_STR_11");
            this.btnStop.IsDefault = false;

            // Default result: if the window closes before ExportSucceed or ExportError fires,
            // listeners receive ErCanceled.
            m_EpfEventargs.ExportFinishedResult = ExportResult.ErCanceled;
            // The render runs on the engine's side; the page reports its end through ExportSucceed
            // or ExportError, and the stop button or a quit command cancels it.
            System.Windows.Application.Current.SessionEnding += Current_SessionEnding;
            m_FileExportProgressPage.Start();
        }

        /// <summary>
        /// current user logoff or windows shut down
        /// </summary>
        private void Current_SessionEnding(object sender, SessionEndingCancelEventArgs e)
        {
            // Refusing logoff or shutdown while a file export runs keeps the session alive; once
            // the flag clears, the session may end normally.
            if (PbProjectMgr.IsFileExporting)
            {
                e.Cancel = true;
            }
        }

        private void On_ExportSucceed(object sender, EventArgs e)
        {
            // Switches to the finished page; the button becomes the default close action.
            m_bIsProgressPageShow = false;
            m_FileExportFinishedPage = new FileExportFinishedPage();
            fraExport.Navigate(m_FileExportFinishedPage);

            this.btnStop.Content = StringLoader.GlobalStringLoader.GetString("D_PRGF_STR_12");
            this.btnStop.IsDefault = true;

            m_EpfEventargs.ExportFinishedResult = ExportResult.ErSucceeded;
        }

        private void On_ExportError(object sender, EventArgs e)
        {
            // The page has shown the error message; the dialog closes with the error result.
            m_bIsProgressPageShow = false;
            m_EpfEventargs.ExportFinishedResult = ExportResult.ErError;
            Close();
        }

        private void On_Closing(object sender, CancelEventArgs e)
        {
            // Closing while the movie renders stops the render; the result stays ErCanceled.
            if (m_bIsProgressPageShow && !m_FileExportProgressPage.CancelExisted)
            {
                // CancelExisted prevents a second cancel request when the page already has one
                // under way.
                m_FileExportProgressPage.ExportCancel();
            }
        }

        private void On_Closed(object sender, EventArgs e)
        {
            // SessionEnding belongs to the application object, which outlives this dialog;
            // unsubscribing stops later session events from reaching a closed window.
            System.Windows.Application.Current.SessionEnding -= Current_SessionEnding;
        }

        private void m_PortStateManager_PortStatusChanged(object sender, PortStatusChangedEventArgs e)
        {
            // Port events may arrive on another thread. Off the UI thread, the call is re-posted
            // to this window's dispatcher at Send, the highest priority, and the same method then
            // runs on the UI thread.
            if (this.Dispatcher.CheckAccess())
            {
                if (e.IsConnect)//当设备连接处理
                {
                    if (m_bIsProgressPageShow)
                    {
                        // A reconnect during the render clears the port-exit flag and starts the
                        // page again.
                        m_FileExportProgressPage.IsPortExit = false;
                        m_FileExportProgressPage.Start();
                    }
                }
                else//设备没连接处理
                {
                    if (m_bIsProgressPageShow)
                    {
                        // A disconnect marks the port as gone before cancelling through the
                        // port-error path.
                        m_FileExportProgressPage.IsPortExit = true;
                        m_FileExportProgressPage.ExportCancelForPortError();
                    }
                }
            }
            else
            {
                this.Dispatcher.BeginInvoke(DispatcherPriority.Send, new PortStatusChangedEventHandler(m_PortStateManager_PortStatusChanged), sender, e);
            }
        }

        private void m_PortStateManager_ShowDisconnectMessage(object sender, RoutedEventArgs e)
        {
            // Uses the same thread marshalling as the port status handler; on the UI thread it
            // shows the disconnect information.
            if (this.Dispatcher.CheckAccess())
            {
                PortStateManager.GetPortStateManager().ShowDisconnectInfo();

                if (PortStateManager.GetPortStateManager().IsExit)
                {
                    return;
                }
            }
            else
            {
                this.Dispatcher.BeginInvoke(DispatcherPriority.Send, new RoutedEventHandler(m_PortStateManager_ShowDisconnectMessage), sender, e);
            }
        }

        #region IExportProgressWindow 成员
        protected override void OnClosed(EventArgs e)
        {
            // Listeners get the result only after the window has closed, so it is final:
            // ErSucceeded, ErError or the ErCanceled default.
            base.OnClosed(e);
            if (null != ExportFinishedEvent)
            {
                ExportFinishedEvent(this, m_EpfEventargs);
            }
        }

        private void On_Stop(object sender, RoutedEventArgs e)
        {
            // While the progress page is shown this button stops the render (On_Closing cancels
            // it); afterwards it closes the finished dialog.
            Close();
        }

        public bool IsStopExportingFile()
        {
            // A disabled stop button means stopping is not allowed now, so the caller is told the
            // export was not stopped.
            if (this.btnStop.IsEnabled == false)
            {
                return false;
            }

            bool bRes = true;
            if (m_bIsProgressPageShow)
            {
                // With no progress page shown there is nothing to cancel and true is returned;
                // otherwise the page's ExportCancel decides.
                bRes = m_FileExportProgressPage.ExportCancel();
            }
            return bRes;
        }

        public void CloseWindow()
        {
            // Posting at SystemIdle lets a caller on any thread request the close, and the close
            // runs only after higher-priority dispatcher work. While the render is shown, the UI
            // thread waits in WaitForExportFinished before closing.
            this.Dispatcher.BeginInvoke(DispatcherPriority.SystemIdle, new ThreadStart
                (
                    delegate
                    {
                        if (m_bIsProgressPageShow)
                        {
                            m_FileExportProgressPage.WaitForExportFinished();
                        }

                        Close();
                    }
                )
            );
        }

        public System.Windows.Window WPFWindow
        {
            get
            {
                return this;
            }
        }

        public System.Windows.Forms.IWin32Window WinForm
        {
            get
            {
                return this;
            }
        }

        /// <summary>
        /// This IWin32Window member lets WinForms code that takes an owner window use this WPF
        /// window's native handle.
        /// </summary>
        public IntPtr Handle
        {
            get
            {
                return WindowHandleGetter.GetWindowHandle(this);
            }
        }

        #endregion

        /// <summary>
        /// Raised from OnClosed with the shared result arguments.
        /// </summary>
        public event ExportProgressFinishedEventHandler ExportFinishedEvent;
    }
}
