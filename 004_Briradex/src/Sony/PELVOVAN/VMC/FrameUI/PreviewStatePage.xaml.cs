/*
 * Drives the preview stage. On entry it makes the timeline if the project lacks one, or flicks
 * back to Material when it cannot, then binds the player to the main window and resumes where the
 * editor stopped. Menu events turn into stage flicks, project open and save, settings, help and
 * export. m_CurrentFrame carries the play position between this page, the editor (through
 * EditorStatePage.CurrentFrame) and rebuilt timelines, and is zeroed when leaving for any stage
 * but Edit. The full screen preview is a modal window driving this page's player, and an export
 * asked for there waits until it closes.
 */
using System;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using Briradex.Export;
using Briradex.PoolBar.App;
using Briradex.PoolBar.Area.Preview;
using Briradex.PoolBar.Dialog;
using Briradex.PoolBar.Dialog.Material;
using Briradex.PoolBar.Dialog.Preview;
using Briradex.PoolBar.FrameUI.CustomControls;
using PbApplication;
using PbControls;
using PbCore;

namespace Sony.PELVOVAN.VMC.FrameUI
{
    /// <summary>
    /// The Preview stage: the movie player (PlayerArea), its play controls and the menu area
    /// (save, edit, music, settings, help, export). Entering it makes the timeline when the
    /// project has none. The full screen preview borrows the menu and the play state of this page.
    /// </summary>
    public partial class PreviewStatePage : UserControl, StateItem, ILocation, IDisposable, UIInterCmd
    {
        /// <summary>
        /// Key under which the main window is registered with WndWaitHook on entry and unregistered
        /// in OnLeave; the player receives the same key.
        /// </summary>
        private const string WAITHOOK_KEY = "VMC_Preview";

        private FlickDirection m_Location;
        private HTMLHelpContextID m_HelpID;
        /// <summary>
        /// Play position across stage changes: taken from the editor on entry from Edit, saved from
        /// the player when its play window is released, and reset to 0 on a new timeline or when
        /// leaving for a stage other than Edit.
        /// </summary>
        private double m_CurrentFrame = 0;
        /// <summary>
        /// The open full screen window, or null; Export uses it to see that full screen must close
        /// first.
        /// </summary>
        private FullScreenMaskWindow m_FullScreen;
        // An export asked for in the full screen preview runs once it has closed.
        private ExportOptionType m_ExportAfterFullScreen = ExportOptionType.EotUnknown;

        public PreviewStatePage()
        {
            InitializeComponent();

            // The player's "hidden" event swaps in the pause button, its "visible" event the play
            // button.
            playArea.ButtonStatusChangeHidden += OnPlayStarted;
            playArea.ButtonStatusChangeVisibile += OnPlayStopped;
            playArea.PreviewStart += OnPlayerStarted;
            playArea.PlayerDoubleClick += (sender, e) => ShowFullScreen();

            // The menu flicks straight to the editor below or to any stage to the left.
            Menuer.TitleContentEdit += (sender, e) => FlickTo(StateEnum.Edit);
            Menuer.BGMChange += (sender, e) => FlickTo(StateEnum.BGM);
            Menuer.TemplateChange += (sender, e) => FlickTo(StateEnum.Template);
            Menuer.MaterialChange += (sender, e) => FlickTo(StateEnum.Material);
            Menuer.ProjectOpen += OnProjectOpen;
            Menuer.ProjectSave += OnProjectSave;
            Menuer.ProjectSaveAs += (sender, e) => SaveProjectAs();
            Menuer.ExportFile += OnExportFileClick;
            // File export and easy export both run a plain file export.
            Menuer.EasyExport += OnExportFileClick;
            // Export settings and general settings open the same options window.
            Menuer.ExportSetting += OnSettingClick;
            Menuer.Setting += OnSettingClick;
            Menuer.About += OnAboutClick;
            Menuer.Help += OnHelpClick;
            Menuer.PELVOVANUpdate += OnUpdateClick;
            Menuer.PELVOVANUpdateHomePage += (sender, e) => PbPelvovanUpdateManager.GoToHomePageByID(this.Hwnd);
            Menuer.ActualPixels += (sender, e) => PbProjectMgr.SetPreviewSize(PreviewSizeOption.ActualPixelsSize);
            Menuer.FitWindow += (sender, e) => PbProjectMgr.SetPreviewSize(PreviewSizeOption.FitWindowSize);
            // The quality is chosen in the main window's menu; an easy export cannot be stopped.
            Menuer.IsEnabledQualityItem = false;
            Menuer.IsEnabledStopEasyExportItem = false;
        }

        #region StateItem

        public event BackgroundChanged OnSetMainFrameBackground;

        public event SetFlickable OnSetFlickable;

        public event FlickTo OnFlickTo;

        public event RaiseCommandDelegate RaiseCommandEvent;

        public FlickDirection Location
        {
            get { return m_Location; }
            set { m_Location = value; }
        }

        public HTMLHelpContextID HelpID
        {
            get { return m_HelpID; }
            set { m_HelpID = value; }
        }

        public void PrepareData()
        {
        }

        public void OnEnter(StateEnum oldState)
        {
            // EnsureTimeline may show a modal progress dialog; false means no project or no
            // timeline. The flick is queued at idle priority so it runs after this entry has
            // returned, not inside it.
            if (!EnsureTimeline())
            {
                // Without material there is no movie: back to the material stage.
                this.Dispatcher.BeginInvoke(DispatcherPriority.ApplicationIdle, new Action(() => FlickTo(StateEnum.Material)));
                // Returning here skips the wait hook and the interpreter subscriptions; removing
                // those handlers in OnLeave then does nothing.
                return;
            }

            // Coming back from the editor the player resumes where the editor stopped.
            if (oldState == StateEnum.Edit)
            {
                // EditorStatePage.CurrentFrame is shared both ways: OnLeaving writes the preview
                // position into it for the editor.
                m_CurrentFrame = EditorStatePage.CurrentFrame;
            }

            WndWaitHook.RegisteWindow(Application.Current.MainWindow, WAITHOOK_KEY);
            playArea.WinKey = WAITHOOK_KEY;
            playArea.IsPreviewMainWindow = true;
            playArea.PlayerWindowType = PlayerWindType.Preview;
            // The frame is set before InitPlay; IsEditScence is then cleared to mark this player
            // as the preview, not the editor.
            playArea.CurrentFrame = m_CurrentFrame;
            playArea.InitPlay();
            playArea.TimelineStatus.IsEditScence = false;
            btnPlay.Focus();

            // A project opened while this stage shows (command line, second start, Open) is
            // followed: the player lets the old movie go and plays the new one.
            if (Interpreter != null)
            {
                // Added on each entry and removed in OnLeave, so an entry and leave pair leaves no
                // extra subscription.
                Interpreter.BeforeMakeTimeline += OnBeforeMakeTimeline;
                Interpreter.TimelineMaked += OnTimelineMaked;
            }
        }

        public void OnAnimationEnded(StateEnum oldState)
        {
        }

        /// <summary>
        /// Never blocks leaving. With a play window it stops the preview, frees the timeline and
        /// the play handle, and stores the frame. OnBeforeMakeTimeline reuses it for the same
        /// release.
        /// </summary>
        public bool OnLeaving(StateEnum nextState)
        {
            if (playArea.HasPlayWindow)
            {
                playArea.EndPreivew();
                playArea.ReleaseTimeline();
                // Read after EndPreivew and ReleaseTimeline, before ReleasePlayHandle; the editor
                // then starts from the same frame.
                m_CurrentFrame = playArea.CurrentFrame;
                EditorStatePage.CurrentFrame = m_CurrentFrame;
                playArea.ReleasePlayHandle();
            }
            return true;
        }

        public void OnLeave(StateEnum newState)
        {
            WndWaitHook.UnRegisteWindow(WAITHOOK_KEY);
            if (Interpreter != null)
            {
                Interpreter.BeforeMakeTimeline -= OnBeforeMakeTimeline;
                Interpreter.TimelineMaked -= OnTimelineMaked;
            }
            // Only the editor resumes from this position. Example: leaving at frame 120 for Edit
            // keeps 120; leaving for the music stage resets it to 0.
            if (newState != StateEnum.Edit)
            {
                m_CurrentFrame = 0;
            }
        }

        /// <summary>
        /// Handles only SetFullScreenMode; every command, handled or not, reports true.
        /// </summary>
        public bool HandleCommand(UIInterCmdArgs args)
        {
            if (args != null && args.CmdType == CommandType.SetFullScreenMode)
            {
                ShowFullScreen();
            }
            return true;
        }

        public void Dispose()
        {
            SimpleLog.LogNormal("Preview");
        }

        #endregion

        #region Used by the full screen preview

        /// <summary>
        /// The play-control grid, reused by the full screen window.
        /// </summary>
        public Grid GetPlayCtrlArea
        {
            get { return playCtrlGrid; }
        }

        /// <summary>
        /// GetPlayerArea and Player return the same PlayerArea.
        /// </summary>
        public PlayerArea GetPlayerArea
        {
            get { return playArea; }
        }

        public PlayerArea Player
        {
            get { return playArea; }
        }

        /// <summary>
        /// These wrappers let the full screen window drive the same player as this page's buttons.
        /// </summary>
        public void PlayPreview()
        {
            playArea.PlayPreview();
        }

        public void PausePreview()
        {
            playArea.PausePreview();
        }

        public void ForwardPreview()
        {
            playArea.ForwardPreview();
        }

        public void BackwardPreview()
        {
            playArea.BackwardPreview();
        }

        public void FDSlowPreview()
        {
            playArea.FDSlowPreview();
        }

        public void BWSlowPreview()
        {
            playArea.BWSlowPreview();
        }

        #endregion

        /// <summary>
        /// Win32 handle of the main window, the parent for the save dialog, project saving and the
        /// update calls.
        /// </summary>
        private IntPtr Hwnd
        {
            get { return WindowHandleGetter.GetWindowHandle(Application.Current.MainWindow); }
        }

        /// <summary>
        /// The app's command receiver when it is a CommandInterpreter, else null; each use here
        /// checks for null.
        /// </summary>
        private CommandInterpreter Interpreter
        {
            get { return AppManager.CurrentApp.CommandReceiver as CommandInterpreter; }
        }

        /// <summary>
        /// Raises OnFlickTo only when something listens; otherwise the request is dropped.
        /// </summary>
        private void FlickTo(StateEnum state)
        {
            if (OnFlickTo != null)
            {
                OnFlickTo(state);
            }
        }

        /// <summary>
        /// Makes the timeline when the project has none (the music or template stage destroys
        /// it), as the old wizard did on its way to the preview. False when no movie can be made.
        /// </summary>
        private bool EnsureTimeline()
        {
            if (PbProjectMgr.CurrentProject == null)
            {
                return false;
            }
            // An existing timeline is used as it is; the build below runs only when it is missing.
            if (PbProjectMgr.CurrentProject.TimelineObject != null)
            {
                return true;
            }

            // Before the build the project is marked as loaded without a timeline, material
            // priorities are saved, the template is applied and the audio is added, in that order.
            PbProjectMgr.IsLoadingProjectHasTimeline = false;
            PbMaterialMgr.SaveAllPriority();
            PbProjectMgr.SetTemplate();
            PbProjectMgr.AddAudio(false);
            // A set BadShot flag is overwritten with the subtitle skill check result; a clear flag
            // is left alone.
            if (PbProjectMgr.CurrentProject.BadShot)
            {
                PbProjectMgr.CurrentProject.BadShot = SamuraiSkillChecker.CheckSkill(SamuraiElementEnum.SkSubtitle);
            }

            // IsMakeTimelineOK is checked twice: false right after construction means the dialog
            // is never shown, false after it closes means no timeline was made.
            MakeTimelineProgress progress = new MakeTimelineProgress();
            if (!progress.IsMakeTimelineOK)
            {
                return false;
            }
            progress.Owner = Application.Current.MainWindow;
            progress.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            progress.ShowDialog();
            if (!progress.IsMakeTimelineOK)
            {
                return false;
            }

            // Only after a successful build: the setting-complete behaviour event is sent, the
            // project is marked changed and playback starts at frame 0.
            PbFacadeManager.CreateHelperFacde().SubmitEventEntry((uint)PbUserBehavior.BehaviorIdCheckUtil.BehaviorEventId.VMCEvent.SettingComplete);
            PbProjectMgr.SetProjectChanged(this.Hwnd);
            m_CurrentFrame = 0;
            return true;
        }

        /// <summary>
        /// Does nothing without a play window or while the shared status already says full screen,
        /// so a second double click or command cannot open another window.
        /// </summary>
        private void ShowFullScreen()
        {
            if (!playArea.HasPlayWindow || PbProjectMgr.PLAY_STATUS_STOCK.isFullScreen)
            {
                return;
            }

            PbProjectMgr.PLAY_STATUS_STOCK.isFullScreen = true;
            playArea.SetFullScreenMode(true);
            FullScreenMaskWindow fullScreen = new FullScreenMaskWindow(this, playArea.screenArea, menuGrid);
            fullScreen.Owner = Application.Current.MainWindow;
            // The preview window shows in the full screen window while it is open.
            Border fullScreenBorder = new Border();
            // Inserted at index 0 so the video border lies beneath the window's other children.
            fullScreen.rootGrid.Children.Insert(0, fullScreenBorder);
            PbProjectMgr.BindPlayWindow(fullScreenBorder);
            m_FullScreen = fullScreen;
            m_ExportAfterFullScreen = ExportOptionType.EotUnknown;
            // ShowDialog blocks until the full screen window closes; everything below runs after
            // that.
            fullScreen.ShowDialog();
            m_FullScreen = null;
            // The player goes back to this page's border only if it still has a play window.
            if (playArea.HasPlayWindow)
            {
                PbProjectMgr.BindPlayWindow(playArea.playBorder);
            }
            playArea.SetFullScreenMode(false);

            // An export comes either from the window's IsExportMovie flag (a file export) or from
            // Export called while it was open, which stored its type; the flag wins when both are
            // set.
            if (fullScreen.IsExportMovie)
            {
                m_ExportAfterFullScreen = ExportOptionType.EotExportFile;
            }
            if (ExportOptionType.EotUnknown != m_ExportAfterFullScreen)
            {
                Export(m_ExportAfterFullScreen);
            }
        }

        /// <summary>
        /// Exports the movie to a file, the web (after the service is chosen) or a disc, with the
        /// export settings (the settings dialog). In full screen the preview closes first.
        /// </summary>
        private void Export(ExportOptionType type)
        {
            // In full screen the type is stored and the window closed; ShowFullScreen then calls
            // Export again once m_FullScreen is null.
            if (null != m_FullScreen)
            {
                m_ExportAfterFullScreen = type;
                m_FullScreen.Close();
                return;
            }
            playArea.PausePreview();
            // A web upload first needs a chosen service; false from the chooser ends the export.
            if (ExportOptionType.EotWebUpload == type && !ServiceChooser.Choose(Application.Current.MainWindow))
            {
                return;
            }
            // The manager gets the type, then is initialised; for a file export the path check
            // follows.
            PbExportManager.CurrentExportType = type;
            PbExportManager.Initialize();
            // A taken export file name gets the first free "name(n)"; an unusable one stops here.
            if (ExportOptionType.EotExportFile == type && !PbExportManager.IsFilePathValid(PbExportManager.FilePath))
            {
                return;
            }
            PbExportManager.Export(Application.Current.MainWindow);
            // A quit command that stopped the export ends the program once the export is over.
            if (PbProjectMgr.IsExecuteQuitCommand)
            {
                Application.Current.MainWindow.Close();
            }
        }

        /// <summary>
        /// Save As: the project file, a hidden thumbnail of the current frame beside the projects,
        /// and the project history entry.
        /// </summary>
        private void SaveProjectAs()
        {
            // Seeded with the project index; anything but Ok ends Save As with nothing written.
            ISaveFileDialog fileDialog = OpenFileDialogManager.GetProjectFileSaveDialog(this.Hwnd, PbProjectMgr.ProjectIndex);
            if (VistaFileDialogResualt.Ok != fileDialog.Show())
            {
                return;
            }

            string thumbnailPath = string.Empty;
            BitmapSource image = null;
            // The thumbnail is the frame at the player's current time; with no image the project
            // is saved with an empty thumbnail path.
            PbProjectMgr.GetImageByTime(playArea.CurrentTime, out image);
            if (image != null)
            {
                // Creating an existing folder does nothing, so this only makes sure the folder is
                // there.
                Directory.CreateDirectory(PBEnvironment.ProjectFolder);
                // "VMC" plus the random name from Path.GetRandomFileName without its extension,
                // then ".JPG", for example VMCxx5jkq2c.JPG.
                thumbnailPath = Path.Combine(PBEnvironment.ProjectFolder, "VMC" + Path.GetFileNameWithoutExtension(Path.GetRandomFileName()) + ".JPG");
                JpegBitmapEncoder encoder = new JpegBitmapEncoder();
                encoder.Frames.Add(BitmapFrame.Create(image));
                using (FileStream stream = File.Create(thumbnailPath))
                {
                    encoder.Save(stream);
                }
                File.SetAttributes(thumbnailPath, FileAttributes.Hidden);
            }
            PbExportManager.SaveProject(fileDialog.SaveFileName, thumbnailPath, string.Empty);
        }

        #region Handlers

        private void OnPlayStarted(object sender, EventArgs e)
        {
            btnPlay.Visibility = Visibility.Hidden;
            btnPause.Visibility = Visibility.Visible;
        }

        private void OnPlayStopped(object sender, EventArgs e)
        {
            btnPause.Visibility = Visibility.Hidden;
            btnPlay.Visibility = Visibility.Visible;
        }

        /// <summary>
        /// A (re)bound player starts in the status it had: the buttons follow it.
        /// </summary>
        private void OnPlayerStarted(object sender, PlayEventArgs e)
        {
            if (PlayStatus.Play == playArea.PlayStatus)
            {
                OnPlayStarted(sender, e);
            }
            else
            {
                OnPlayStopped(sender, e);
            }
        }

        /// <summary>
        /// Before the interpreter builds a new timeline the player is released as when leaving,
        /// which also writes the old frame for the editor; the new movie then starts at 0.
        /// </summary>
        private void OnBeforeMakeTimeline(object sender, EventArgs e)
        {
            OnLeaving(StateEnum.Preview);
            m_CurrentFrame = 0;
        }

        /// <summary>
        /// Binds the player to the new timeline from m_CurrentFrame, 0 after OnBeforeMakeTimeline,
        /// as the end of OnEnter does.
        /// </summary>
        private void OnTimelineMaked(object sender, EventArgs e)
        {
            playArea.CurrentFrame = m_CurrentFrame;
            playArea.InitPlay();
            playArea.TimelineStatus.IsEditScence = false;
        }

        /// <summary>
        /// Button handlers; each calls the public method the full screen window also uses.
        /// </summary>
        private void OnPlayClick(object sender, RoutedEventArgs e)
        {
            PlayPreview();
        }

        private void OnPauseClick(object sender, RoutedEventArgs e)
        {
            PausePreview();
        }

        private void OnRewClick(object sender, RoutedEventArgs e)
        {
            BackwardPreview();
        }

        private void OnFFClick(object sender, RoutedEventArgs e)
        {
            ForwardPreview();
        }

        private void OnSlowRewClick(object sender, RoutedEventArgs e)
        {
            BWSlowPreview();
        }

        private void OnSlowFFClick(object sender, RoutedEventArgs e)
        {
            FDSlowPreview();
        }

        private void OnFullScreenClick(object sender, RoutedEventArgs e)
        {
            ShowFullScreen();
        }

        /// <summary>
        /// Also attached to the ExportFile and EasyExport menu items in the constructor.
        /// </summary>
        private void OnExportFileClick(object sender, RoutedEventArgs e)
        {
            Export(ExportOptionType.EotExportFile);
        }

        private void OnUploadClick(object sender, RoutedEventArgs e)
        {
            Export(ExportOptionType.EotWebUpload);
        }

        private void OnExportToDiscClick(object sender, RoutedEventArgs e)
        {
            Export(ExportOptionType.EotExportToDisc);
        }

        /// <summary>
        /// Upload and disc items are enabled only when their exporter is available, checked each
        /// time the menu opens.
        /// </summary>
        private void OnExportMenuOpened(object sender, RoutedEventArgs e)
        {
            menuUpload.IsEnabled = PbExportManager.ExporterAvailable(ExportOptionType.EotWebUpload);
            menuExportToDisc.IsEnabled = PbExportManager.ExporterAvailable(ExportOptionType.EotExportToDisc);
        }

        /// <summary>
        /// Does nothing when the command receiver is not a CommandInterpreter.
        /// </summary>
        private void OnProjectOpen(object sender, RoutedEventArgs e)
        {
            if (Interpreter != null)
            {
                Interpreter.SelectAndLoadProjectFile(Application.Current.MainWindow);
            }
        }

        /// <summary>
        /// A project that was never saved goes through Save As with its thumbnail; otherwise it is
        /// saved in place under its file name.
        /// </summary>
        private void OnProjectSave(object sender, RoutedEventArgs e)
        {
            if (PbProjectMgr.IsNeverSaved)
            {
                SaveProjectAs();
            }
            else
            {
                PbProjectMgr.SaveProject(PbProjectMgr.CurrentProject.Filename, false, this.Hwnd);
            }
        }

        /// <summary>
        /// Used by both the Setting and ExportSetting menu items; modal over the main window.
        /// </summary>
        private void OnSettingClick(object sender, RoutedEventArgs e)
        {
            new OptionWindow { Owner = Application.Current.MainWindow, WindowStartupLocation = WindowStartupLocation.CenterOwner }.ShowDialog();
        }

        private void OnAboutClick(object sender, RoutedEventArgs e)
        {
            new PbAbout { Owner = Application.Current.MainWindow, WindowStartupLocation = WindowStartupLocation.CenterOwner }.ShowDialog();
        }

        /// <summary>
        /// Help goes through the main window's state manager; nothing happens when the main window
        /// is not a MainFrame or has none.
        /// </summary>
        private void OnHelpClick(object sender, RoutedEventArgs e)
        {
            MainFrame mainFrame = Application.Current.MainWindow as MainFrame;
            if (mainFrame != null && mainFrame.StateMgr != null)
            {
                mainFrame.StateMgr.ShowHelp();
            }
        }

        private void OnUpdateClick(object sender, RoutedEventArgs e)
        {
            // The app is marked as downloading before the update call starts.
            AppManager.CurrentApp.DownLoadState = DownloadType.downloading;
            PbPelvovanUpdateManager.UpdateSoftWareByID(this.Hwnd);
        }

        #endregion
    }
}
