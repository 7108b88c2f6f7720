/*
 * Runs a two-stage job in one window. An export page runs first; when it reports success, the
 * frame moves to an upload page, and then to a finished page that shows the upload URL. Page
 * events drive the stage flags and a shared result object, which starts as canceled in OnLoaded
 * and goes to ExportFinishedEvent subscribers from OnClosed. Closing while a stage runs asks the
 * user to confirm, cancels the active page, and keeps the window open until that page reports its
 * cancel has finished. Port disconnects during export cancel it and reconnects restart it, with
 * notifications from other threads re-posted to the dispatcher.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using System.Threading;
using System.IO;
using PbResource;
using PbCore;

namespace Briradex.Export
{
    /// <summary>
    /// FileUploadProgressDlg.xaml 的交互逻辑
    /// </summary>
    public partial class FileUploadProgressDlg : Window, IMessageBoxParent, System.Windows.Forms.IWin32Window, IExportProgressWindow
    {
        /// <summary>
        /// Backing delegate for the explicit ExportFinishedEvent accessors; OnClosed invokes it.
        /// </summary>
        private ExportProgressFinishedEventHandler ExportFinishedHandler;
        /// <summary>
        /// The one result object passed to subscribers; stages overwrite its value as they succeed,
        /// fail or are canceled, and OnLoaded sets it to canceled first.
        /// </summary>
        private ExportProgressFinishedEventArgs m_EpfEventargs = new ExportProgressFinishedEventArgs();

        //work page
        private ExportProgressPage m_FileExportProgressPage = null;
        /// <summary>
        /// Created only after export succeeds, so it stays null until then; OnClosed checks
        /// m_bIsFileExportProgressSucceed before touching it.
        /// </summary>
        private FileUploadProgressPage m_FileUploadProgressPage = null;
        private FileUploadFinishedPage m_FileUploadFinishedPage = null;

        /// <summary>
        /// True while the export page is the running stage; cleared on export success, on export
        /// error, or when a cancel completes in OnClosing.
        /// </summary>
        private bool m_bIsExportProgressShow = false;
        /// <summary>
        /// True while the upload page is running; set in the same handler that creates that page.
        /// </summary>
        private bool m_bIsUploadProgressShow = false;
        /// <summary>
        /// Set once export succeeds and never cleared; it tells OnClosed that the upload page
        /// exists and its events were subscribed.
        /// </summary>
        private bool m_bIsFileExportProgressSucceed = false; 

        /// <summary>
        /// Reset at the end of OnClosing; the upload-success handler and IsStopExportingFile read
        /// it to dismiss the confirmation box that OnClosing opened.
        /// </summary>
        private bool m_IsClickCancel = false;/*point out click cancel button or click close button*/
        /// <summary>
        /// True only while OnClosing's confirmation box is open, so the error handlers dismiss that
        /// box instead of calling Close.
        /// </summary>
        private bool m_IsOnClosing = false;
        /// <summary>
        /// Never reset once set, so OnClosing goes on with the cancel even when the dismissed box
        /// did not return Yes.
        /// </summary>
        private bool m_IsErrorExit = false;/*when other errors, user cliked no on message box*/
        /// <summary>
        /// Set when the user already said Yes through IsStopExportingFile; OnClosing then skips its
        /// own box and treats the answer as Yes.
        /// </summary>
        private bool m_IsMsgShow = false;/*if user clicked busy now, message box will be show*/

        /// <summary>
        /// Static, so every instance shares these values; each constructor overwrites the path with
        /// PbExportManager.WebExportMp4FileName.
        /// </summary>
        private static string m_strFilePath = string.Empty;
        private static string m_UploadFileUrl = string.Empty;
        public static string FilePath
        {
            set { m_strFilePath = value; }
            get { return m_strFilePath; }
        }

        /// <summary>
        /// Read only when upload succeeds, to build the finished page; whatever value is set at
        /// that moment is used.
        /// </summary>
        public static string UploadFileUrl
        {
            get { return m_UploadFileUrl; }
            set { m_UploadFileUrl = value; }
        }	

        /// <summary>
        /// Captures the export file name into the shared FilePath before the XAML loads; the work
        /// itself starts in OnLoaded.
        /// </summary>
        public FileUploadProgressDlg()
        {
            m_strFilePath = PbExportManager.WebExportMp4FileName;
            InitializeComponent();
        }

        /// <summary>
        /// main entry of the dialog
        /// </summary>
        private void OnLoaded( object sender, RoutedEventArgs e )
        {
            // Port events can arrive as soon as the export below starts; On_Closed undoes the
            // registration and both subscriptions.
            PortStateManager.GetPortStateManager().RegisterWindow(this);
            PortStateManager.GetPortStateManager().PortStatusChanged += new PortStatusChangedEventHandler(m_PortStateManager_PortStatusChanged);
            PortStateManager.GetPortStateManager().ShowDisconnectMessage += new RoutedEventHandler(m_PortStateManager_ShowDisconnectMessage);

            // Greys out the system-menu close command so the title bar cannot close the window
            // until an export error enables it again.
            IntPtr hMenu = APIs.GetSystemMenu(this.Handle, 0);
            APIs.EnableMenuItem(hMenu, 0xF060, 1);//disable close button

            // While stop is disabled, OnClosing refuses every close, so the window stays up as the
            // export starts.
            this.btnStop.IsEnabled = false;//disable stop button

            Application.Current.SessionEnding += new SessionEndingCancelEventHandler(Current_SessionEnding); // so that it closes properly when the OS is shutting down

            // Publishes this dialog to PbExportManager before the export starts, so export code
            // can reach it.
            PbExportManager.ExportProgressDalog = this;
            m_FileExportProgressPage = new ExportProgressPage( this );
            //Add Progress edit UI event
            m_FileExportProgressPage.ExportSucceed += new OnExportSucceedEventHandler(FileExportProgressPage_ExportSucceed);
            m_FileExportProgressPage.ExportError += new OnExportErrorEventHandler(FileExportProgressPage_ExportError);
            this.m_bIsExportProgressShow = true;
            // The frame shows the export page first; the success handlers later swap in the upload
            // page and then the finished page.
            this.fraUpload.Navigate(m_FileExportProgressPage);
            m_FileExportProgressPage.Start();
            System.Windows.Controls.AccessText accessText = new System.Windows.Controls.AccessText();
            accessText.Text = StringLoader.GlobalStringLoader.GetString("D_PRGF_STR_11");
            this.btnStop.Content = accessText;

            // Default result: any close that passes through no success or error handler reports
            // canceled.
            m_EpfEventargs.ExportFinishedResult = ExportResult.ErCanceled;
        }


        /// <summary>
        /// Lets the dialog close properly when the OS is shutting down.
        /// </summary>
        void Current_SessionEnding(object sender, SessionEndingCancelEventArgs e)
        {
            // While a file export runs, the OS session end is refused; otherwise it is left to go
            // ahead.
            if(PbProjectMgr.IsFileExporting)
            {
                e.Cancel = true;
            }
        }

        /// <summary>
        /// Export failure enables both ways of closing so the user can dismiss the window, then
        /// records the error.
        /// </summary>
        private void FileExportProgressPage_ExportError(object sender, EventArgs e)
        {
            IntPtr hMenu = APIs.GetSystemMenu(this.Handle, 0);
            APIs.EnableMenuItem(hMenu, 0xF060, 0);//enable close button
            this.btnStop.IsEnabled = true;//enable stop button
            m_bIsExportProgressShow = false;

            //exported failed:
            m_EpfEventargs.ExportFinishedResult = ExportResult.ErError;

            // If OnClosing's confirmation box is open, the window is closing already, so the box
            // (a standard dialog class carrying the program caption) is destroyed and
            // m_IsErrorExit makes OnClosing carry on with the cancel.
            if (m_IsOnClosing)//we are still exporting file, we found some error
            {
                string strCaption = StringLoader.GlobalStringLoader.GetString("PB_CMMN_PROGRAM_NAME");
                IntPtr hHandle = APIs.FindWindow("#32770", strCaption);
                if (IntPtr.Zero != hHandle)
                {
                    APIs.DestroyWindow(hHandle);
                    m_IsErrorExit = true;
                }
            }
            else
            {
                // Otherwise the window closes itself; OnClosing finds no running stage, lets the
                // close through, and ErError is reported.
                this.Close();
            }
        }

        /// <summary>
        /// Moves from export to upload: the flags switch before the upload page starts, so a close
        /// request from now on cancels the upload.
        /// </summary>
        private void FileExportProgressPage_ExportSucceed(object sender, EventArgs e)
        {
            //edit static text
            this.m_bIsExportProgressShow = false;
            m_bIsUploadProgressShow = true;
            m_bIsFileExportProgressSucceed = true;

            // Port monitoring is suspended once export is done; the port handlers below act only
            // during export.
            PortStateManager.GetPortStateManager().SuspendMonitor(); 
            m_FileUploadProgressPage = new FileUploadProgressPage(this);
            m_FileUploadProgressPage.UploadSucceed += new OnUploadSucceedEventHandler(FileUploadProgressPage_UploadSucceed);
            m_FileUploadProgressPage.UploadError += new OnUploadErrorEventHandler( FileUploadProgressPage_UploadError );
            this.fraUpload.Navigate(m_FileUploadProgressPage);
            m_FileUploadProgressPage.Start();
        }

        /// <summary>
        /// Follows the export-error path for the upload stage: it records ErError, then dismisses
        /// an open confirmation box or closes the window.
        /// </summary>
        private void FileUploadProgressPage_UploadError( object sender, EventArgs e)
        {
            m_bIsUploadProgressShow = false;

            //upload failed:
            m_EpfEventargs.ExportFinishedResult = ExportResult.ErError;

            if (m_IsOnClosing)//we are still finalizing file, we found some error
            {
                string strCaption = StringLoader.GlobalStringLoader.GetString("PB_CMMN_PROGRAM_NAME");
                IntPtr hHandle = APIs.FindWindow("#32770", strCaption);
                if (IntPtr.Zero != hHandle)
                {
                    APIs.DestroyWindow(hHandle);
                    m_IsErrorExit = true;
                }
            }
            else
            {
                this.Close();
            }
        }

        /// <summary>
        /// On upload success it shows the finished page with UploadFileUrl, relabels the stop
        /// button and records success; the window then waits for the user to close it.
        /// </summary>
        private void FileUploadProgressPage_UploadSucceed(object sender, EventArgs e)
        {
            m_bIsUploadProgressShow = false;

            m_FileUploadFinishedPage = new FileUploadFinishedPage( UploadFileUrl);
            this.fraUpload.Navigate(m_FileUploadFinishedPage);

            System.Windows.Controls.AccessText accessText = new System.Windows.Controls.AccessText();
            accessText.Text = StringLoader.GlobalStringLoader.GetString("D_PRGF_STR_12");
            this.btnStop.Content = accessText;

            m_EpfEventargs.ExportFinishedResult = ExportResult.ErSucceeded;

            // A confirmation box from OnClosing no longer applies, so it is destroyed;
            // m_IsErrorExit is not set here, so OnClosing goes by the value the box returned.
            if (m_IsClickCancel)
            {
                string strCaption = StringLoader.GlobalStringLoader.GetString("PB_CMMN_PROGRAM_NAME");
                IntPtr hHandle = APIs.FindWindow("#32770", strCaption);
                if (IntPtr.Zero != hHandle)
                {
                    APIs.DestroyWindow(hHandle);
                }
            }
        }

        /// <summary>
        /// Controls closing: refused while stop is disabled; with a stage running, it asks and
        /// cancels that stage; with none running (after an error or success) the window closes at
        /// once.
        /// </summary>
        private void OnClosing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            if (!this.btnStop.IsEnabled)
            {
                e.Cancel = true;
                return;
            }
            if (m_bIsExportProgressShow || m_bIsUploadProgressShow)
            {
                this.m_IsClickCancel = true;
                // Outer error display is turned off during the confirmation and turned back on at
                // the end, whatever the outcome.
                PbExportManager.IsCanOuterErrorShow = false;
                
                m_IsOnClosing = true;
                MessageBoxResult boxResult = MessageBoxResult.Yes;
                // Skipped when IsStopExportingFile already got a Yes, which leaves boxResult at
                // its Yes default.
                if (!m_IsMsgShow)
                {
                    boxResult = PbMessageBox.ShowFileUploadStopInfo(this);//show message if user clicked busy 
                }
                // Cleared as soon as the box returns, because the error handlers only need to
                // dismiss it while it is shown.
                m_IsOnClosing = false;

                if (MessageBoxResult.Yes == boxResult || m_IsErrorExit)
                {
                    if (m_bIsExportProgressShow)
                    {
                        // The cancel may not finish at once; while CancelExisted is false the
                        // close is cancelled and the window stays open.
                        m_FileExportProgressPage.ExportCancel();
                        if (!m_FileExportProgressPage.CancelExisted)
                        {
                            e.Cancel = true;
                        }
                        else
                        {
                            this.m_bIsExportProgressShow = false;
                            // A cancel that met an export which had already completed still
                            // reports success instead of the canceled default.
                            if (m_FileExportProgressPage.IsSucceed)
                            {
                                m_EpfEventargs.ExportFinishedResult = ExportResult.ErSucceeded;
                            }
                        }
                    }
                    // Checked separately from the export branch; the handlers never set both flags
                    // at once, so at most one page is cancelled.
                    if (m_bIsUploadProgressShow)
                    {
                        m_FileUploadProgressPage.UploadCancel();
                        if (!m_FileUploadProgressPage.CancelExisted)
                        {
                            e.Cancel = true;
                        }
                        else
                        {
                            this.m_bIsUploadProgressShow = false;
                            if (m_FileUploadProgressPage.IsSucceed)
                            {
                                m_EpfEventargs.ExportFinishedResult = ExportResult.ErSucceeded;
                            }
                        }
                    }
                }
                else
                {
                    // Any answer other than Yes keeps the window open and the stage running.
                    e.Cancel = true;
                }

                m_IsClickCancel = false;
                PbExportManager.IsCanOuterErrorShow = true;
            }
        }
        /// <summary>
        /// Unsubscribing with new delegate objects works because delegate equality compares target
        /// and method.
        /// </summary>
        private void On_Closed(object sender, EventArgs e)
        {                      
            PortStateManager.GetPortStateManager().UnregisterWindow();
            PortStateManager.GetPortStateManager().PortStatusChanged -= new PortStatusChangedEventHandler(m_PortStateManager_PortStatusChanged);            
            PortStateManager.GetPortStateManager().ShowDisconnectMessage -= new RoutedEventHandler(m_PortStateManager_ShowDisconnectMessage);
        }
        #region port manage
        /// <summary>
        /// Port notifications may arrive on another thread; they are re-posted to the dispatcher at
        /// Send priority and handled on the UI thread.
        /// </summary>
        private void m_PortStateManager_PortStatusChanged(object sender, PortStatusChangedEventArgs e)
        { 
            if (this.Dispatcher.CheckAccess())//check for thread conflict
            {
                if (e.IsConnect)
                {
                    // A reconnect during export restarts it, but only when an output directory is
                    // set; the directory is created first if it is missing.
                    if (m_bIsExportProgressShow && !string.IsNullOrEmpty(PbExportManager.WebExportMp4FileDir))
                    {
                        CreateWebExportDir();
                        m_FileExportProgressPage.IsPortExit = false;
                        m_FileExportProgressPage.Start();
                    }
                }
                else
                {
                    // A disconnect during export flags the page and cancels it for a port error;
                    // during upload nothing happens here.
                    if (m_bIsExportProgressShow)
                    {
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
        /// <summary>
        /// Shows the disconnect info on the UI thread, re-posting itself when raised from another
        /// thread.
        /// </summary>
        private void m_PortStateManager_ShowDisconnectMessage( object sender, RoutedEventArgs e )
        {
            if (this.Dispatcher.CheckAccess())//check for thread conflict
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

        /// <summary>
        /// Creates the export directory if it is missing; any exception is swallowed, so the
        /// restart in the port handler goes ahead either way.
        /// </summary>
        private void CreateWebExportDir()
        {
            if (!string.IsNullOrEmpty(PbExportManager.WebExportMp4FileDir))
            {
                try
                {
                    if (!Directory.Exists(PbExportManager.WebExportMp4FileDir))
                    {
                        Directory.CreateDirectory(PbExportManager.WebExportMp4FileDir);
                    }
                }
                catch
                {

                }
            }
        }
        #endregion

        /// <summary>
        /// Runs once a close is allowed: it detaches the handlers, then reports the final result to
        /// ExportFinishedEvent subscribers.
        /// </summary>
        protected override void OnClosed(EventArgs e)
        {
            base.OnClosed(e);
            Application.Current.SessionEnding -= new SessionEndingCancelEventHandler(Current_SessionEnding); // so that it closes properly when the OS is shutting down

            m_FileExportProgressPage.ExportSucceed -= new OnExportSucceedEventHandler(FileExportProgressPage_ExportSucceed);
            m_FileExportProgressPage.ExportError -= new OnExportErrorEventHandler(FileExportProgressPage_ExportError);
            // The upload page exists only after export succeeds, so its handlers are removed only
            // in that case.
            if (m_bIsFileExportProgressSucceed)
            {
                m_FileUploadProgressPage.UploadSucceed -= new OnUploadSucceedEventHandler(FileUploadProgressPage_UploadSucceed);
                m_FileUploadProgressPage.UploadError -= new OnUploadErrorEventHandler(FileUploadProgressPage_UploadError);
            }

            if (null != ExportFinishedHandler)
            {
                ExportFinishedHandler(this, m_EpfEventargs);
            }            
        }

/*------------------- access usercontrol ------------------------------------*/
        #region IExportProgressWindow Members

        public event ExportProgressFinishedEventHandler ExportFinishedEvent
        {
            // The explicit accessors store subscribers in ExportFinishedHandler, which OnClosed
            // invokes.
            add { ExportFinishedHandler += value; }
            remove { ExportFinishedHandler -= value; }
        }

        /// <summary>
        /// if user clicked stop button,if doesn't export or upload will return false 
        /// </summary>
        /// <returns></returns>
        public bool IsStopExportingFile()
        {
            // Returns false without asking when stop is disabled or no stage is running.
            if (!this.btnStop.IsEnabled)
            {
                return false;
            }
            
            bool res = false; 
            if ((m_bIsExportProgressShow || m_bIsUploadProgressShow))
            {
                // If OnClosing's box is open, it is destroyed first so that only this box asks.
                if (m_IsClickCancel)
                {//delete actual caption.
                    string strCaption = StringLoader.GlobalStringLoader.GetString("PB_CMMN_PROGRAM_NAME");
                    IntPtr hHandle = APIs.FindWindow("#32770", strCaption);
                    if (IntPtr.Zero != hHandle)
                    {
                        APIs.DestroyWindow(hHandle);
                    }
                }
                MessageBoxResult boxResult = PbCore.PbMessageBox.ShowFileUploadStopInfo(this);
                if (MessageBoxResult.Yes == boxResult)
                {
                    // Remembering the Yes means a later OnClosing does not ask again and goes
                    // straight to the cancel.
                    m_IsMsgShow = true;
                    res = true;
                }
            }
            return res;
        }

        public void CloseWindow()
        {
            // Posted at SystemIdle priority, so Close runs after pending dispatcher work and can
            // be requested from any thread.
            this.Dispatcher.BeginInvoke(DispatcherPriority.SystemIdle, new ThreadStart(() =>
            {
                this.Close();
            }));
        } 
        #endregion

        #region button event handler
        private void On_Stop(object sender, RoutedEventArgs e)
        {
            // Stop goes through Close, so OnClosing's confirmation and cancel logic applies.
            this.Close();
        }
        #endregion

        #region IWin32Window Members

        public System.Windows.Forms.IWin32Window WinForm
        {
            get { return this; }
        }

        #endregion

        #region IMessageBoxParent Members

        public System.Windows.Window WPFWindow
        {
            get { return this; }
        }

        public IntPtr Handle
        {
            // Also serves as IWin32Window.Handle; GetSystemMenu uses it in OnLoaded and in the
            // export-error handler.
            get { return WindowHandleGetter.GetWindowHandle(this); }
        }
        #endregion
    }
}
