using System;
using System.IO;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;

using PbCore;
using PbResource;
using PbControls;

namespace Briradex.Export
{
	/// <summary>
	/// FileExportProgress.xaml の相互作用ロジック
	/// </summary>
    public partial class ExportProgressPage : Page, INotifyPropertyChanged
	{
        #region Const values
        private const long USETIMER_BOUNDARIES              = 15000;
        private const double TIMER_INTERVAL_SECONDS         = 1.0;
        #endregion Const values

        private string m_strFilePath = string.Empty;
        public string FilePath
        {
            get { return m_strFilePath; }
        }

        /// <summary>
        /// -1 means no estimate yet. Start resets it, and it is replaced only once PassedTime
        /// reaches 1000.
        /// </summary>
        private long m_LeftTime = -1;
        public long LeftTime
        {
            get { return m_LeftTime; }
            set { m_LeftTime = value; OnPropertyChanged("LeftTime"); }
        }

        private string m_strTotalPersent = string.Empty;
        public string TotalPercent
        {
            get { return m_strTotalPersent;}
            set { m_strTotalPersent = value; OnPropertyChanged("TotalPercent"); }
        }

        /// <summary>
        /// Used as the maximum until the render start event supplies the real length. It is also
        /// the divisor for the percentage, so it must stay non-zero.
        /// </summary>
        private long m_TotalTime = 10 * 1000;
        public long TotalTime
        {
            get { return m_TotalTime; }
            set 
            {
                m_TotalTime = value;
                OnPropertyChanged("TotalTime"); 
            }
        }

        private long m_PassedTime;
        public long PassedTime
        {
            get { return m_PassedTime; }
            set 
            { 
                m_PassedTime = value;
                OnPropertyChanged("PassedTime");
                // Taskbar progress follows every PassedTime change. Both values are cast to int.
                // m_Taskbar and the handle are assigned in Start, so this setter must not run
                // before Start.
                m_Taskbar.SetProgressValue(taskbarWindowHandle, (int)PassedTime, (int)TotalTime);
            }
        }

        private long m_leftTimeTemp = -1;

        private bool m_bSucceed = false;
        public bool IsSucceed
        {
            get { return m_bSucceed; }
        }

        private bool m_IsCancelExited = false;
        public bool CancelExisted
        {
            get { return m_IsCancelExited; }
            set { m_IsCancelExited = value; }
        }

        private bool m_IsErrorExisted = false;
        private bool m_IsCanceled = false;

        private bool m_IsPortExit = false;
        /// <summary>
        /// Whether the port has been delete when computing
        /// </summary>
        public bool IsPortExit
        {
            get { return m_IsPortExit; }
            set 
            {
                this.m_IsPortExit = value;
            }
        }

        private IMessageBoxParent m_Parent;
        private PbControls.Taskbar m_Taskbar;
        private IntPtr taskbarWindowHandle = IntPtr.Zero;

        public ExportProgressPage(IMessageBoxParent parent)
        {
            // The path is read once at construction; later changes on FileUploadProgressDlg do not
            // affect this export. A file export (FileExportProgressDlg) renders the export file.
            m_strFilePath = (parent is Sony.PELVOVAN.VMC.FrameUI.State.Export.FileExportProgressDlg) ? PbExportManager.FilePath : FileUploadProgressDlg.FilePath;
            m_Parent = parent;
            InitializeComponent();
            export_in_progress.Text = StringLoader.GlobalStringLoader.GetString("D_PRGF_STR_1");
        }

        #region Events
        public event PropertyChangedEventHandler PropertyChanged;
        private void OnPropertyChanged(string propertyName)
        {
            if (null != this.PropertyChanged)
            {
                this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        public event OnExportErrorEventHandler ExportError;
        public event OnExportSucceedEventHandler ExportSucceed;
        #endregion Events

        #region Function contorler
        /// <summary>
        /// root for engine export service.
        /// </summary>
        Poolbar.DataSource.RenderData.RenderCommand   m_renderCommand;
        Poolbar.DataSource.RenderData.RenderHandler   m_renderHandler;

        Poolbar.DataSource.IProcessControl m_ProcessControl;
        private long m_startTime;


        DispatcherTimer m_progressTimer;     // Use for UI refreshing

        // Set by Release; WaitForExportFinished runs its frame until then.
        private bool m_bReleased = false;
        private DispatcherFrame m_WaitFrame;
        /// <summary>
        /// Release the handler and timer.
        /// </summary>
        private void Release()
        {
            m_bReleased = true;
            if (null != m_WaitFrame)
            {
                m_WaitFrame.Continue = false;
            }
            if(!this.m_IsPortExit)
            {
                m_Taskbar.SetProgressState(taskbarWindowHandle, PbControls.TaskbarButtonProgressState.None);
            }        

            // Restore the screen saver and sleep mode
            PbProjectMgr.IsFileExporting = false;

            //Restore the lock key
            PbFacadeManager.CreateHelperFacde().EnableScreenProtect(true);
            // These calls reverse the ones at the end of Start; keep the two lists matched.
            PbFacadeManager.CreateHelperFacde().EnableSleep(true);
            PbFacadeManager.CreateHelperFacde().AttachHandle(WindowHandleGetter.GetWindowHandle(m_Parent.WPFWindow.Owner));
            PbFacadeManager.CreateHelperFacde().EnableShutDown(true, string.Empty);

            // Reset the PowerMangeWindow, in case user reset it in Export window. 
            if (PbProjectMgr.IsChanged || PbProjectMgr.IsNeverSaved)
            {
                PbProjectMgr.SetPowerManageWindow(WindowHandleGetter.GetWindowHandle(m_Parent.WPFWindow.Owner));
            }

            // Release the rendering event handler.
            m_renderHandler.OnRenderStart -= new Poolbar.DataSource.RenderData.RenderEventHandler(RenderHandler_OnRenderStart);
            // Each handler is removed with a new delegate of the same method and target, which
            // equals the one added in Start. After this the page gets no further render events.
            m_renderHandler.OnRenderring -= new Poolbar.DataSource.RenderData.RenderEventHandler(RenderHandler_OnRenderring);                                
            m_renderHandler.OnRenderError -= new Poolbar.DataSource.RenderData.RenderEventHandler(RenderHandler_OnRenderError);

            m_renderHandler.OnRenderEnd -= new Poolbar.DataSource.RenderData.RenderEventHandler(RenderHandler_OnRenderEnd);                                
            m_renderHandler.OnRenderCanceled-=new Poolbar.DataSource.RenderData.RenderEventHandler(RenderHandler_OnRenderCancel);


            if (null != m_progressTimer)
            {
                m_progressTimer.Stop();
                m_progressTimer = null;
            }

            // If succeed, call with event.
            if (m_bSucceed && ExportSucceed != null)
            {
                // Raised only after handlers are removed and the timer stopped. From
                // RenderEndCallBack only one of success or error is ever set, so only one of the
                // two events fires there.
                ExportSucceed(this, EventArgs.Empty); 
            }

            // If error exist, call with event.
            if (m_IsErrorExisted && ExportError != null)
            {
                ExportError(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Handled with the canceled event.
        /// </summary>
        /// <param name="Sender"></param>
        /// <param name="Param"></param>
        void RenderHandler_OnRenderCancel(object Sender, Poolbar.DataSource.RenderData.IRenderEventArgs Param)    
        {
            if (this.Dispatcher.CheckAccess())
            {
                // Release the handler and timer.
                Release();
                try
                {
                    //Delete the folder in the project path folder
                    if (System.IO.Directory.Exists(PbExportManager.WebExportMp4FileDir))
                    {
                        // Without the recursive flag, Directory.Delete only removes an empty
                        // folder. A folder that still holds files throws, and the empty catch
                        // leaves it in place.
                        System.IO.Directory.Delete(PbExportManager.WebExportMp4FileDir);
                    }
                }
                catch
                { }
            }
            else
            {
                // Engine events may arrive on another thread. Invoke at Send priority reruns the
                // handler on the UI thread and holds the calling thread until it returns.
                this.Dispatcher.Invoke(DispatcherPriority.Send, new Poolbar.DataSource.RenderData.RenderEventHandler(RenderHandler_OnRenderCancel), Sender, new object[] { Param });
            }
        }

        /// <summary>
        /// Finishes the export after the rendering ended.
        /// </summary>
        /// <param name="Sender"></param>
        /// <param name="Param"></param>
        private void RenderEndCallBack(object Sender, Poolbar.DataSource.RenderData.IRenderEventArgs Param)
        {            
            // To make sure the progress bar is during 100%.
            System.Threading.Thread.Sleep(200);

            if (m_IsErrorExisted == true)
            {                
                // Release the handler and timer.
                Release();
            }
            else
            {
                // The only place IsSucceed becomes true, and only when no render error was
                // recorded first.
                m_bSucceed = true;
                Release();
            }
        }
        /// <summary>
        /// Handled with the rendering ended.
        /// </summary>
        /// <param name="Sender"></param>
        /// <param name="Param"></param>
        void RenderHandler_OnRenderEnd(object Sender, Poolbar.DataSource.RenderData.IRenderEventArgs Param)
        {
            if (this.Dispatcher.CheckAccess())
            {
                PbFacadeManager.CreateHelperFacde().SubmitEventEntry(70);

                PassedTime = TotalTime;
                string Format = StringLoader.GlobalStringLoader.GetString("D_PRGF_STR_9");
                TotalPercent = string.Format(Format, 100);
                // Queued at SystemIdle so the 100% values set above are rendered before
                // RenderEndCallBack releases the page and raises ExportSucceed.
                this.Dispatcher.BeginInvoke(DispatcherPriority.SystemIdle, new Poolbar.DataSource.RenderData.RenderEventHandler(RenderEndCallBack), Sender, new object[] { Param });
            }
            else
            {
                this.Dispatcher.Invoke(DispatcherPriority.Send, new Poolbar.DataSource.RenderData.RenderEventHandler(RenderHandler_OnRenderEnd), Sender, new object[] { Param });
            }
        }

        /// <summary>
        /// Handled with the rendering exception.
        /// </summary>
        /// <param name="Sender"></param>
        /// <param name="Param"></param>
        void RenderHandler_OnRenderError(object Sender, Poolbar.DataSource.RenderData.IRenderEventArgs Param)
        {
            if (this.Dispatcher.CheckAccess())
            {
                // Enum.Parse of a numeric string also accepts values not declared in ErrorId, so
                // unrecognised codes fall through to the unknown-error message.
                Poolbar.EngineFacade.ErrorId errId = (Poolbar.EngineFacade.ErrorId)Enum.Parse(typeof(Poolbar.EngineFacade.ErrorId), Param.ErrorCode.ToString());
                if (Poolbar.EngineFacade.ErrorId.RENDER_SPACE_NOT_ENOUGH == errId)
                {
                    PbMessageBox.ShowWebMP4ExportSpaceNotEnoughInfo(m_Parent);
                }
                else
                {
                    PbMessageBox.ShowUnKnownErrorInfo(m_Parent);
                }
                        
                // Mark the error finding pointer.
                m_IsErrorExisted = true;

                // Release the handler and timer.
                Release();
            }
            else
            {
                this.Dispatcher.Invoke(DispatcherPriority.Send, new Poolbar.DataSource.RenderData.RenderEventHandler(RenderHandler_OnRenderError), Sender, new object[] { Param });
            }
        }
   
        /// <summary>
        /// Handled with the progress changes.
        /// </summary>
        /// <param name="Sender"></param>
        /// <param name="Param"></param>
        void RenderHandler_OnRenderring(object Sender, Poolbar.DataSource.RenderData.IRenderEventArgs Param)
        {
            if (this.Dispatcher.CheckAccess())
            {
                if (null == m_ProcessControl)
                {
                    m_ProcessControl = Param.ProcessControl;                  
                }

                PassedTime = Param.Process;
                string Format = StringLoader.GlobalStringLoader.GetString("D_PRGF_STR_9");
                // Integer arithmetic truncates, so 2500 of 10000 shows 25. TotalTime comes from
                // the render start event and must be non-zero here.
                TotalPercent = string.Format(Format, PassedTime * 100 / TotalTime);
                DateTime sysTime = DateTime.Now;
                // Milliseconds of wall time per unit of progress. For example, 4000 ms elapsed at
                // PassedTime 2000 gives 2.0. At PassedTime 0 the result is infinite, but that
                // never reaches LeftTime because the estimate is only used once PassedTime reaches
                // 1000.
                double speed = (sysTime.Ticks - this.m_startTime) / 10000.0 / PassedTime;


                //For the video length <= 4s, The remainder time computed from speed is 
                //TOO small at the beginning. So, do ajustment
                if (5000 >= PassedTime)
                {
                    // Inflates early estimates by a factor that shrinks as progress grows. At 2000
                    // the factor is 1.8 × 0.8 = 1.44, so a speed of 2.0 becomes 2.88. With
                    // TotalTime 10000, the remaining 8000 then gives 23040.
                    speed *= 1.8 * (1 - PassedTime / 10000.0);
                }
                //Start with newly elapsed time  
                if (1000 <= PassedTime)
                {
                    // Short movies update LeftTime on every progress event. Longer ones store the
                    // estimate in m_leftTimeTemp, and the one-second timer copies it to LeftTime
                    // at a steady pace.
                    if(PbProjectMgr.CurrentMovieLength <= USETIMER_BOUNDARIES)
                        LeftTime = (long)(speed * (TotalTime - PassedTime));
                    else
                        m_leftTimeTemp = (long)(speed * (TotalTime - PassedTime));
                }
            }
            else
            {
                // The cancel flag is written onto Param on the calling thread, before the
                // synchronous hand-off to the UI thread.
                Param.IsCancel = m_IsCanceled;
                this.Dispatcher.Invoke(DispatcherPriority.Send, new Poolbar.DataSource.RenderData.RenderEventHandler(RenderHandler_OnRenderring), Sender, new object[] { Param });
            }
        }   

        /// <summary>
        /// Handled with the start event.
        /// </summary>
        /// <param name="Sender"></param>
        /// <param name="Param"></param>
        void RenderHandler_OnRenderStart(object Sender, Poolbar.DataSource.RenderData.IRenderEventArgs Param)
        {
            if (this.Dispatcher.CheckAccess())
            {
                PbFacadeManager.CreateHelperFacde().SubmitEventEntry(68);
                
                // Enable the close item of the window's system menu
                IntPtr hMenu = APIs.GetSystemMenu(WindowHandleGetter.GetWindowHandle(m_Parent.WPFWindow), 0);
                APIs.EnableMenuItem(hMenu, 0xF060, 0x00000000);

                //PropagateChanges: Set the FileExportWindow 's button to enable after RendorStart
                FileUploadProgressDlg uploadDlg = m_Parent as FileUploadProgressDlg;
                if (uploadDlg != null)
                {
                    // The stop button is enabled only once rendering has started, and only when
                    // the parent is a FileUploadProgressDlg.
                    uploadDlg.btnStop.IsEnabled = true;
                }
               // Create the progress control handler.
                if (null == m_ProcessControl)
                {
                    m_ProcessControl = Param.ProcessControl;
                }
               // Set the progress bar maxmum.
                TotalTime = Param.TotalLength;
            }
            else
            {
                Param.IsCancel = m_IsCanceled;
                this.Dispatcher.Invoke(DispatcherPriority.Send, new Poolbar.DataSource.RenderData.RenderEventHandler(RenderHandler_OnRenderStart), Sender, new object[] { Param });
            }
        }     

        /// <summary>
        /// Export MP4 with Web
        /// </summary>
        /// <param name="fileName"></param>
        /// <param name="renderCommand"></param>
        /// <param name="renderHandler"></param>
        private void ExportMP4(string fileName, out Poolbar.DataSource.RenderData.RenderCommand renderCommand, out Poolbar.DataSource.RenderData.RenderHandler renderHandler)
        {
            Poolbar.DataSource.RenderData.IRenderOperator renderoperator = PbProjectMgr.MgrInstance.EngineFacade.CreateRender(PbProjectMgr.CurrentProject.TimelineObject);
            if (PbExportManager.ExportMode)
            {
                renderoperator.Rendermode = 1u;
            }
            else
            {
                renderoperator.Rendermode = 0u;
            }
            renderoperator.ExportFilename = fileName;
            renderoperator.ExportType = Poolbar.DataSource.RenderData.ExportMediaType.MEDIATYPE_PICTURE | Poolbar.DataSource.RenderData.ExportMediaType.MEDIATYPE_SOUND | Poolbar.DataSource.RenderData.ExportMediaType.MEDIATYPE_VIDEO;
            
            renderCommand = renderoperator.Operate;           
            renderHandler = renderoperator.EventHandler;

            // For WEB
            renderoperator.Mp4AvcQuality = PbExportManager.WebMP4AVCQuality;
            renderoperator.StandarType = PbExportManager.VideoMode;
            renderoperator.AspectType = PbExportManager.VideoAspectType;
            renderoperator.ExportOutPoint = PbExportManager.WebExportMp4OutPoint;
            renderoperator.VoiceChoice = PbProjectMgr.CurrentProject.VoiceChoice;
            renderoperator.MixRate = PbProjectMgr.CurrentProject.MixRate;
            // Cleared once handed to the operator, so a later export does not reuse this out
            // point.
            PbExportManager.WebExportMp4OutPoint = -1;
        }
        #endregion Function contorler

        /// <summary>
        /// Start a async export command
        /// </summary>
        public void Start()
        {
            this.m_Taskbar = PbControls.Taskbar.Instance;
            //Find main window handle
            Window window = this.m_Parent.WPFWindow;
            // Taskbar progress is set on the outermost owner window rather than on this dialog.
            while(window.Owner != null)
            {
                window = window.Owner;
            }
            this.taskbarWindowHandle = new System.Windows.Interop.WindowInteropHelper(window).Handle;

            //Set the taskbar progress state
            this.m_Taskbar.SetProgressState(taskbarWindowHandle, PbControls.TaskbarButtonProgressState.Normal);
            
            LeftTime = -1;
            TotalPercent = string.Empty;
            m_leftTimeTemp = -1;
             

            // The flag for customer restraining.
            PbProjectMgr.IsFileExporting = true;
            m_bReleased = false;

            m_WaitFrame = null;
            if (m_Parent is Sony.PELVOVAN.VMC.FrameUI.State.Export.FileExportProgressDlg)
            {
                Poolbar.DataSource.RenderData.IRenderOperator renderoperator = ExportRender.CreateFileRender(this.FilePath);
                m_renderCommand = renderoperator.Operate;
                m_renderHandler = renderoperator.EventHandler;
            }
            else
            {
                ExportMP4(this.FilePath, out m_renderCommand, out m_renderHandler);
            }

            // Register the event handler while rendering.
            m_renderHandler.OnRenderStart += new Poolbar.DataSource.RenderData.RenderEventHandler(RenderHandler_OnRenderStart);
            m_renderHandler.OnRenderring += new Poolbar.DataSource.RenderData.RenderEventHandler(RenderHandler_OnRenderring);                                
            m_renderHandler.OnRenderError += new Poolbar.DataSource.RenderData.RenderEventHandler(RenderHandler_OnRenderError);
            m_renderHandler.OnRenderEnd += new Poolbar.DataSource.RenderData.RenderEventHandler(RenderHandler_OnRenderEnd);                                
            m_renderHandler.OnRenderCanceled += new Poolbar.DataSource.RenderData.RenderEventHandler(RenderHandler_OnRenderCancel);
            try
            {
                // The timer exists only for movies longer than USETIMER_BOUNDARIES. Shorter ones
                // update LeftTime directly from progress events.
                if (PbProjectMgr.CurrentMovieLength > USETIMER_BOUNDARIES)
                {
                    // Create the timer
                    m_progressTimer = new DispatcherTimer(DispatcherPriority.Normal, Dispatcher.CurrentDispatcher);
                    m_progressTimer.Interval = TimeSpan.FromSeconds(TIMER_INTERVAL_SECONDS);
                    m_progressTimer.Tick += new EventHandler(m_progressTimer_Tick);
                }
                
                // Execute the render procedure.
                m_renderCommand.Id = Poolbar.DataSource.RenderData.RenderCommandID.RENDER_START;
                m_renderCommand.raise_OnCommandChange(null);

                if ((null != m_progressTimer) && (PbProjectMgr.CurrentMovieLength > USETIMER_BOUNDARIES))
                {
                    m_progressTimer.Start();
                }
            }
            catch
            {
                // Peek the error promption message box.
                PbMessageBox.ShowUnKnownErrorInfo(m_Parent);

                // Mark the error finding pointer.
                m_IsErrorExisted = true;

                // Release the flags, timer, and handlers.
                Release();
                return;
            }

            // Taken after the render command is raised; the speed estimate in the progress handler
            // measures from this point.
            m_startTime = System.DateTime.Now.Ticks;

            // Turn off the screen saver and sleep mode.
            PbFacadeManager.CreateHelperFacde().EnableScreenProtect(false);
            PbFacadeManager.CreateHelperFacde().EnableSleep(false);
            // Do not access subwindow. Therefore, transmit a parent handle.
            PbFacadeManager.CreateHelperFacde().AttachHandle(WindowHandleGetter.GetWindowHandle(m_Parent.WPFWindow.Owner));
            // Shutdown is blocked with a shown reason while exporting; Release re-enables it with
            // an empty reason.
            PbFacadeManager.CreateHelperFacde().EnableShutDown(false, StringLoader.GlobalStringLoader.GetString("PB_SHUTDOWNBLOCK_MSG_OUTPUT"));
        }
        void m_progressTimer_Tick(object sender, EventArgs e)
        {
            // Show the new elapsed time 
            LeftTime = m_leftTimeTemp;
        }

        #region Control functions
        /// <summary>
        /// Cancel when executing.
        /// </summary>
        public bool ExportCancel()
        {
            try
            {
                m_IsCancelExited = true;

                PbFacadeManager.CreateHelperFacde().SubmitEventEntry(69);

                // m_ProcessControl is captured from the first start or progress event, so a cancel
                // before then does not reach the engine.
                if (null != m_ProcessControl)
                {
                    // Cancel the operation at once. Handling to the win32 is NULL,
                    // so don't use abort.
                    m_ProcessControl.Cancel();
                }
                return true;
            }
            catch
            {
                // Peek the error promption message box.
                PbMessageBox.ShowUnKnownErrorInfo(m_Parent);

                // Mark the error finding pointer.
                m_IsErrorExisted = true;

                // Release the handler and timer.
                Release();
                return false;
            }
        }

        /// <summary>
        /// Returns once the render has ended, failed or been canceled (Release ran). The
        /// dispatcher keeps running meanwhile, since the render events are handed to it.
        /// </summary>
        public void WaitForExportFinished()
        {
            if (null != m_renderHandler && !m_bReleased)
            {
                m_WaitFrame = new DispatcherFrame();
                Dispatcher.PushFrame(m_WaitFrame);
            }
        }
        /// <summary>
        /// Cancel when port has been removed
        /// </summary>
        public void ExportCancelForPortError()
        {
            try
            {
                // Unlike ExportCancel, this path shows no message and flags no error. Release runs
                // here only if Cancel throws; otherwise it comes through the cancel event.
                if (null != m_ProcessControl)
                {
                    // Cancel the operation at once. Handling to the win32 is NULL,
                    // so don't use abort.
                    m_ProcessControl.Cancel();
                }
            }
            catch 
            {
                // Release the handler and timer.
                Release();
            }
        }
        #endregion Control functions
	}
}
