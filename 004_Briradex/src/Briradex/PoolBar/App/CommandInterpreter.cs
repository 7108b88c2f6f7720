/*
 * Turns command-line requests and user actions into project loads, material imports, save prompts
 * and application shutdown. ReceiveCommand routes each command option to a handler. Project,
 * temp-project and delete-project loads go through ShowProjectLoading, which shows a modal loading
 * window and then judges the result in IsLoadProjectSucceeded. TimeLinePreview or
 * TimeLinePreviewEx then builds a timeline and moves the application to the Preview, Select-BGM or
 * Material state. The class shares state with PbProjectMgr flags such as IsExecuteQuitCommand,
 * IsProjectFileReadOnly and IsLoadingProjectHasTimeline, and every load path checks
 * IsExecuteQuitCommand after loading so that a quit requested mid-load still shuts down.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.IO;
using System.Threading;
using System.Windows;
using System.Windows.Forms;
using PbApplication;
using PbCore;
using PbResource;
using Briradex.PoolBar.Dialog;
using Briradex.PoolBar.Dialog.Material;
using Briradex.PoolBar.Dialog.Preview;
using Briradex.PoolBar.State;
using PbControls;
using Poolbar.DataSource.TemplateData;
using Sony.PELVOVAN.VMC.FrameUI;

using Application = System.Windows.Application;
using StateManager = Briradex.PoolBar.State.StateManager;

namespace Briradex.PoolBar.App
{
    /// <summary>
    /// Receives command-line requests through ICommandReceiver and drives the load, save and
    /// state-change flow for the main window.
    /// </summary>
    public class CommandInterpreter : ICommandReceiver
    {
        /// <summary>
        /// Raised with null event args by PrepareLoading when the current project already has a
        /// timeline. When it has any subscriber, TimeLinePreview and TimeLinePreviewEx also clear
        /// the old source collection before building a timeline.
        /// </summary>
        public EventHandler BeforeMakeTimeline;

        /// <summary>
        /// Raised with null event args from ChangeToStateWithTimeline after the template and audio
        /// have been applied, just before the audio type is reclassified and the state moves to
        /// Preview.
        /// </summary>
        public EventHandler TimelineMaked;

        /// <summary>
        /// Created and started in the constructor, and stopped when the application exits. Each
        /// DataReceived from it only brings this process's window to the front.
        /// </summary>
        private PbProcessSharer m_processSharer = null;

        /// <summary>
        /// Stores the option the program first started with. It defaults to UnKnown and is only
        /// read and written through FirstStarstOption.
        /// </summary>
        private CommandOption m_FirstStarstOption = CommandOption.UnKnown;

        /// <summary>
        /// When true, ShowAnotherUsingInfo brings a standard dialog box titled with the program
        /// name to the front instead of the main window.
        /// </summary>
        bool m_IsShownUserMessage = false;

        /// <summary>
        /// Holds the loading window only while a load is in progress. ShowProjectLoading refuses to
        /// start a new load while it is non-null, and IsLoadProjectSucceeded sets it back to null.
        /// </summary>
        ProjectLoadingProgress m_projectLoadWin;

        /// <summary>
        /// Static, so it is shared by every instance. It is true while SaveProject's prompt is
        /// open, and ClosingWindowHandler uses it to cancel a second close request instead of
        /// stacking prompts.
        /// </summary>
        static bool m_IsSaveProjectMessageShowing = false;

        /// <summary>
        /// Needs Application.Current to exist, because the Exit handler is attached to it.
        /// Listening starts before the project events are registered, so data can arrive as soon as
        /// construction begins.
        /// </summary>
        public CommandInterpreter()
        {
            m_processSharer = new PbProcessSharer();
            // Subscribed before StartListening so that no incoming data is missed.
            m_processSharer.DataReceived += new DataReceivedEventHandler(SharerDataReceivedHandler);
            m_processSharer.StartListening();

            // Only the load-end handler does any work; the begin and create handlers are empty.
            PbProjectMgr.RegisteProjectLoadBeginEvent(new LoadProjectBeginEventHandler(OnLoadProjectBegin));
            PbProjectMgr.RegisteProjectLoadEndEvent(new LoadProjectEndEventHandler(OnLoadProjectEnd));
            PbProjectMgr.RegistProjectCreateEvent(new CreateProjectEventHandler(OnProjectCreateEvent));

            //Register the application exit function
            Application.Current.Exit += new ExitEventHandler(OnApplicationExit);
        }

        

        /// <summary>
        /// Select a project file and load it
        /// </summary>
        /// <param name="parentWindow">Main window</param>
        public void SelectAndLoadProjectFile(Window parentWindow)
        {
            // Shows the open dialog, and may also show a save prompt when in preview. Returns
            // false if either is cancelled or the load fails.
            bool loaded = LoadNewProjectFile(parentWindow);
            // Checked before the result because a Quit command can arrive while the loading window
            // is modal. ReceiveCommand only sets this flag during a load, so the shutdown happens
            // here.
            if (PbProjectMgr.IsExecuteQuitCommand)
            {
                ShutdownApplication();
                return;
            }
            if (loaded)
            {
                // A timeline is built only when there is something to build it from: loaded
                // materials, or a project file that already held a timeline.
                if (0 < PbMaterialMgr.GetMaterialNum() ||
                    PbProjectMgr.IsLoadingProjectHasTimeline)
                {
                    TimeLinePreview(parentWindow);
                }
            }
        }

        /// <summary>
        /// Load the given project file
        /// </summary>
        /// <param name="parentWindow">Main window</param>
        public bool SelectLoadProjectFile(Window parentWindow, string projectFileName)
        {
            // Unlike SelectAndLoadProjectFile, this shows neither an open dialog nor a save
            // prompt.
            bool loaded = LoadNewProjectFile(parentWindow, projectFileName);
            if (PbProjectMgr.IsExecuteQuitCommand)
            {
                ShutdownApplication();
                return loaded;
            }
            if (loaded)
            {
                if (0 < PbMaterialMgr.GetMaterialNum() ||
                    PbProjectMgr.IsLoadingProjectHasTimeline)
                {
                    // Uses the Ex variant, which leaves the application state unchanged when a
                    // timeline already exists.
                    TimeLinePreviewEx(parentWindow);
                }
            }
            return loaded;
        }

        /// <summary>
        /// Called while the main window is closing. Setting e.Cancel keeps the window open. The
        /// result is None unless the save prompt ran or a prompt is already showing, in which case
        /// it is Cancel.
        /// </summary>
        public MessageBoxResult ClosingWindowHandler(CancelEventArgs e)
        {
            MessageBoxResult result = MessageBoxResult.None;

            // During a file export the close goes ahead with no checks and no prompt.
            if (PbProjectMgr.IsFileExporting) return result;

            Window mainWindow = Application.Current.MainWindow;

            IMessageBoxParent msgParent = mainWindow as IMessageBoxParent;
            if (null == msgParent)
            {
                return result;
            }
            
            // When the application has to exit because of an error, no save prompt is shown.
            if (ErrorCase.AppMustExitedWithError)
            {
                return result;
            }
            
            IntPtr mainParent = WindowHandleGetter.GetWindowHandle(mainWindow);
            // The main window is brought to the front first so that any child window or prompt is
            // visible to the user.
            ForegroundSetter.ActiveForeWindow(mainWindow);
            // A close request while a child window is open is refused rather than closing over it.
            if (PbProjectMgr.isHasChildWindowShowing(mainParent))
            {
                e.Cancel = true;
                return result;
            }

            // A second close while the save prompt is already up is cancelled and reported as
            // Cancel.
            if (m_IsSaveProjectMessageShowing)
            {
                e.Cancel = true;
                result = MessageBoxResult.Cancel;
                return result;
            }

            try
            {
                // PrepareLoading clears the read-only attribute of a read-only project file so it
                // can be loaded. This puts the attribute back before the application may exit. Any
                // file error is ignored.
                if (null != PbProjectMgr.CurrentProject &&
                    PbProjectMgr.IsProjectFileReadOnly &&
                    File.Exists(PbProjectMgr.CurrentProject.Filename))
                {
                    FileInfo projectFileInfo = new FileInfo( PbProjectMgr.CurrentProject.Filename);
                    projectFileInfo.IsReadOnly = true;
                }
            }
            catch { }

            // A prompt appears only for a changed project that has a timeline. A project made only
            // of materials closes without asking.
            if (PbProjectMgr.IsChanged &&
                null != PbProjectMgr.CurrentProject &&
                null != PbProjectMgr.CurrentProject.TimelineObject)
            {
                // SaveProject returns false when the user cancels the prompt, or chooses Yes and
                // then cancels the save-as dialog. Either way the window stays open.
                if (!SaveProject(mainWindow, true, out result))
                {
                    e.Cancel = true;
                }
            }
            
            return result;
        }

        /// <summary>
        /// Ignored until start-up has finished. After whichever handler runs, the whole collection
        /// is cleared, so commands are never replayed on a later call.
        /// </summary>
        public void ReceiveCommand(CommandLineMgr commandLineMgr, Collection<ICommandLineCmd> commandCollection)
        {
            if (AppManager.CurrentApp.IsStartUp == false || null == commandLineMgr)
            {
                return;
            }
            switch (commandLineMgr.CurrentCommandOption)
            {
                case CommandOption.Project:
                    {
                        CommandProjectHandle(commandCollection);
                        break;
                    }
                case CommandOption.Material:
                    {
                        CommandMaterialHandle(commandCollection);
                        break;
                    }
                case CommandOption.Input:
                    {
                        CommandInputHandle(commandCollection);
                        // This submission is made only after input-folder commands.
                        PbFacadeManager.CreateHelperFacde().SubmitEventEntry(2u);
                        break;
                    }
                case CommandOption.TempProject:
                    {
                        CommandTempProjectHandle(commandCollection);
                        break;
                    }
                case CommandOption.DeleteProject:
                    {
                        CommandDeleteProjectHandle(commandCollection);
                        break;
                    }
                case CommandOption.Quit:
                    {
                        // isQuitOK turns false only when a running export window declines to stop.
                        bool isQuitOK = true;
                        if (null != AppManager.CurrentApp.ExportProgressWindow)
                        {
                            isQuitOK = AppManager.CurrentApp.ExportProgressWindow.IsStopExportingFile();
                            if (isQuitOK)
                            {
                                // With an export window, the flag is set and only that window is
                                // closed. The break skips the shutdown below.
                                PbProjectMgr.IsExecuteQuitCommand = true;
                                AppManager.CurrentApp.ExportProgressWindow.CloseWindow();
                                break;
                            }
                        }
                        else if (null != AppManager.CurrentApp.WindowWithProgressBar as MP4ExportProgress)
                        {
                            
                            // The MP4 export window is closed, and then the code falls through to
                            // the normal quit handling.
                            isQuitOK = (AppManager.CurrentApp.WindowWithProgressBar as MP4ExportProgress).IsStopExportingFile();
                            if (isQuitOK)
                            {
                                (AppManager.CurrentApp.WindowWithProgressBar as MP4ExportProgress).Close();
                            }
                        }
                        if (isQuitOK)
                        {
                            PbProjectMgr.IsExecuteQuitCommand = true;
                            // While a project is loading, only the flag is set. The load path sees
                            // IsExecuteQuitCommand once the modal loading window returns, and then
                            // calls ShutdownApplication.
                            if (null == AppManager.CurrentApp.WindowWithProgressBar as ProjectLoadingProgress)
                            {
                                ShutdownApplication();
                            }

                        }
                        break;
                    }
                case CommandOption.ShopDemo:
                    {
                        CommandShopDemoHandle(commandCollection);
                        break;
                    }
                default: break;
            }
            // Handlers such as CommandMaterialHandle may already have emptied the collection.
            // Clearing it again has no effect in that case.
            commandCollection.Clear();
        }

        /// <summary>
        /// Always true, so commands are accepted in any state. ReceiveCommand does its own start-up
        /// check.
        /// </summary>
        public bool CanReceiveCommand
        {
            get { return true; }
        }

        public CommandOption FirstStarstOption 
        {
            get { return m_FirstStarstOption; }
            set { m_FirstStarstOption = value; }
        }

        /// <summary>
        /// Loads the first Project-option command in the collection. If the user cancels the save
        /// prompt, nothing is loaded.
        /// </summary>
        private void CommandProjectHandle(Collection<ICommandLineCmd> commandCollection)
        {
            bool IsCurrentProjectChanged = CommandHandleProjectIsChanged();

            if (IsCurrentProjectChanged)
            {
                PbProjectMgr.IsTempProject = false;

                bool isProjOK = false;
                foreach (ICommandLineCmd cmdLine in commandCollection)
                {
                    if (CommandOption.Project == cmdLine.CommandOption)
                    {
                        // This is the frame-level StateManager, not the aliased one. While it is
                        // in the BGM, Template, Material or Edit stage the loop stops without
                        // loading, so isProjOK stays false.
                        if (Sony.PELVOVAN.VMC.FrameUI.StateManager.CurrentState == StateEnum.BGM || Sony.PELVOVAN.VMC.FrameUI.StateManager.CurrentState == StateEnum.Template || Sony.PELVOVAN.VMC.FrameUI.StateManager.CurrentState == StateEnum.Material || Sony.PELVOVAN.VMC.FrameUI.StateManager.CurrentState == StateEnum.Edit)
                            break;

                        // Only the first matching command is loaded; the break ignores any others.
                        isProjOK = ShowProjectLoading(cmdLine.Parameter.CommandValue.ToString(), PbProjectMgr.CreateProjectTrack(), AppManager.CurrentApp.MainWindow);

                        break;
                    }
                }
                
                if (PbProjectMgr.IsExecuteQuitCommand)
                {
                    ShutdownApplication();
                    return;
                }
                if (isProjOK)
                {
                    TimeLinePreview(AppManager.CurrentApp.MainWindow);
                }
            }
        }

        /// <summary>
        /// Returns false only when the user picks Cancel in the save prompt. It returns true when
        /// there is no main window, when the state is not Update-Template, Update-BGM or Preview,
        /// or when no prompt is needed.
        /// </summary>
        private bool CommandHandleProjectIsChanged()
        {
            bool isOpened = true;
            
            if (null == AppManager.CurrentApp.MainWindow)
            {
                return isOpened;
            }

            // The aliased Briradex StateManager is used here. Only these three states ask to save
            // before another project replaces the current one.
            if (AppState.asUpdateTemplate == StateManager.CurrentState ||
                AppState.asUpdateBGM == StateManager.CurrentState ||
                AppState.asPreview == StateManager.CurrentState)
            {
                if (PbProjectMgr.CurrentProject != null)
                {
                    try
                    {
                        // Puts back the read-only attribute that PrepareLoading cleared, before a
                        // new load can change CurrentProject. Any file error is ignored.
                        if (PbProjectMgr.IsProjectFileReadOnly && File.Exists(PbProjectMgr.CurrentProject.Filename))
                        {
                            FileInfo projectFileInfo = new FileInfo(PbProjectMgr.CurrentProject.Filename);
                            projectFileInfo.IsReadOnly = true;
                        }
                    }
                    catch
                    {
                    }

                    MessageBoxResult result;
                    if (PbProjectMgr.IsChanged &&
                        null != PbProjectMgr.CurrentProject &&
                        null != PbProjectMgr.CurrentProject.TimelineObject)
                    {
                        IMessageBoxParent msgParent = AppManager.CurrentApp.MainWindow as IMessageBoxParent;
                        if (null != msgParent)
                        {
                            result = PbMessageBox.ShowSaveProjectInfo(msgParent);
                            switch (result)
                            {
                                case MessageBoxResult.Yes:
                                    if (PbProjectMgr.IsNeverSaved)
                                    {
                                        // A project that was never saved needs a file name first.
                                        // Cancelling this dialog only skips the save; isOpened
                                        // stays true.
                                        ISaveFileDialog saveFileDialog = OpenFileDialogManager.GetProjectFileSaveDialog(WindowHandleGetter.GetWindowHandle(AppManager.CurrentApp.MainWindow), PbProjectMgr.ProjectIndex);
                                        if (VistaFileDialogResualt.OK != saveFileDialog.Show())
                                        {
                                            break;
                                        }
                                        PbProjectMgr.SaveProject(saveFileDialog.SaveFileName, false, WindowHandleGetter.GetWindowHandle(AppManager.CurrentApp.MainWindow));
                                    }
                                    else
                                        PbProjectMgr.SaveProject(PbProjectMgr.CurrentProject.Filename, false, WindowHandleGetter.GetWindowHandle(AppManager.CurrentApp.MainWindow));
                                    break;
                                case MessageBoxResult.No:
                                    break;
                                case MessageBoxResult.Cancel:
                                    isOpened = false;
                                    break;
                                default:
                                    break;
                            }
                        }
                    }
                }
            }
            return isOpened;
        }

        /// <summary>
        /// Each command value is an ArrayList of paths. Each path is read as a playlist and the
        /// file is then deleted. The files listed in the playlists are added as materials in the
        /// Material state.
        /// </summary>
        private void CommandInputHandle(Collection<ICommandLineCmd> commandCollection)
        {
            // Input is accepted only in the Material or Unknown state. In any other state the main
            // window is just brought forward and the paths are neither read nor deleted.
            if (AppState.asMaterial != StateManager.CurrentState &&
                AppState.asUnknown != StateManager.CurrentState)
            {
                if (null != AppManager.CurrentApp.MainWindow)
                    ForegroundSetter.ActiveForeWindow(AppManager.CurrentApp.MainWindow);
                return;
            }

            MaterialArrayList materials = new MaterialArrayList();
            PlayListBuilder plBuilder = null;
            IPlayList plFiles = null;

            for (int i = 0; i < commandCollection.Count; i++)
            {
                System.Collections.ArrayList folderList = commandCollection[i].Parameter.CommandValue as System.Collections.ArrayList; 
                for (int j = 0; j < folderList.Count; j++)
                {
                    //プレイリストファイルか判定
                    try
                    {
                        //一時フォルダから指定されるmplファイルは、PBXよりkmpからリネームして作成される。
                        //よってPBXが利用し終わったらmplファイルは削除する。
                        if (null == plBuilder)
                        {
                            // One builder is created and then Reset for each later path, so it is
                            // reused across all the entries.
                            plBuilder = new PlayListBuilder((string)folderList[j]);
                        }
                        else
                        {
                            plBuilder.Reset((string)folderList[j]);
                        }

                        plFiles = plBuilder.Build();
                        if (null != plFiles) // はい、プレイリストファイルでした
                        { 
                            materials.AddRange(plFiles.ReadFiles());
                        }
                        //プレイリストファイルは削除する。
                        if (File.Exists((string)folderList[j]))
                        {
                            FileInfo playlistFile = new FileInfo((string)folderList[j]);
                            // The read-only bit is cleared first, because FileInfo.Delete throws
                            // on a read-only file.
                            if (FileAttributes.ReadOnly == (playlistFile.Attributes & FileAttributes.ReadOnly))
                            {
                                playlistFile.Attributes = FileAttributes.Normal;
                            }
                            // The file is deleted whether or not Build recognised it as a
                            // playlist.
                            playlistFile.Delete();
                        }
                    }
                    catch
                    {
                        //クラッシュ防止
                    }



                }
            }

            // The Unknown state is switched to Material here. The half-second pause runs only when
            // a main window exists but has not loaded yet.
            if (StateManager.CurrentState != AppState.asMaterial)
            {
                StateManager.SetState(AppState.asMaterial);
                if (null != AppManager.CurrentApp.MainWindow && !AppManager.CurrentApp.MainWindow.IsLoaded)
                {
                    Thread.Sleep(500);
                }
            }
            if (0 < materials.Count)
            {
                MainFrame mf = Application.Current.MainWindow as MainFrame;
                // The main frame's material stage adds them (a frame made just now adds them
                // once it has loaded).
                if (mf != null && mf.StateMgr != null)
                {
                    mf.StateMgr.RaiseAddMaterialCommand(materials);
                }
                else if (mf != null && mf.StartState == StateEnum.Material)
                {
                    // The handler is deferred until the frame has loaded. If the frame has no
                    // StateMgr and did not start in Material, these materials are not added.
                    mf.Loaded += delegate { mf.StateMgr.RaiseAddMaterialCommand(materials); };
                }
            }
        }

        /// <summary>
        /// Takes commands off the front of the collection until it is empty. Single paths come from
        /// Unknown, Material or Project commands, and folder contents come from Directory commands.
        /// Other options are dropped.
        /// </summary>
        private void CommandMaterialHandle(Collection<ICommandLineCmd> commandCollection)
        {
            // Same state gate as CommandInputHandle. When refused, the commands are left for
            // ReceiveCommand to clear.
            if (AppState.asMaterial != StateManager.CurrentState &&
                AppState.asUnknown != StateManager.CurrentState)
            {
                if (null != AppManager.CurrentApp.MainWindow)
                    ForegroundSetter.ActiveForeWindow(AppManager.CurrentApp.MainWindow);
                return;
            }
            MaterialArrayList materials = new MaterialArrayList();
            do
            {
                // The break here leaves the do-while directly, so a null or empty collection never
                // reaches the while condition.
                if (commandCollection == null ||
                    commandCollection.Count == 0) break;
                ICommandLineCmd cmdLine = commandCollection[0];
                switch (cmdLine.CommandOption)
                {
                    case CommandOption.UnKnown:
                    case CommandOption.Material:
                    case CommandOption.Project:
                        materials.Add(cmdLine.Parameter.CommandValue.ToString());
                        break;
                    case CommandOption.Directory:
                        System.Collections.ArrayList arrlist = (System.Collections.ArrayList)cmdLine.Parameter.CommandValue;
                        for (int i = 0; i < arrlist.Count; i++)
                        {
                            materials.Add(arrlist[i].ToString());
                        }
                        break;
                    default: break;
                }
                // Removing index 0 on each pass is what ends the loop. For example, three commands
                // take three passes.
                commandCollection.RemoveAt(0);
            }
            while (commandCollection.Count != 0);

            if (StateManager.CurrentState != AppState.asMaterial)
            {
                StateManager.SetState(AppState.asMaterial);
                if (null != AppManager.CurrentApp.MainWindow && !AppManager.CurrentApp.MainWindow.IsLoaded)
                {
                    Thread.Sleep(500);
                }
            }
            if (0 < materials.Count)
            {
                MaterialDlg dlg = null;
                // The older MaterialDlg main window shows its own progress for the add. The
                // MainFrame path hands the list to its state manager instead.
                if (null != AppManager.CurrentApp.MainWindow)
                    dlg = AppManager.CurrentApp.MainWindow as MaterialDlg;
                if (null != dlg)
                {
                    dlg.MaterialAreaPart.ShowAddMaterialProgress(materials);
                }
                else if (Application.Current.MainWindow is MainFrame)
                {
                    // The main frame's material stage adds them, once the frame has loaded.
                    MainFrame mf = (MainFrame)Application.Current.MainWindow;
                    if (null != mf.StateMgr)
                        mf.StateMgr.RaiseAddMaterialCommand(materials);
                    else
                        mf.Loaded += delegate { mf.StateMgr.RaiseAddMaterialCommand(materials); };
                }
            }
        }

        /// <summary>
        /// Loads a temporary project and marks it as changed, so it is treated as unsaved. The file
        /// can then be deleted.
        /// </summary>
        private void CommandTempProjectHandle(Collection<ICommandLineCmd> commandCollection)
        {
            bool IsCurrentProjectChanged = CommandHandleProjectIsChanged();

            if (IsCurrentProjectChanged)
            {
                PbProjectMgr.IsTempProject = true;
                ICommandLineCmd cmdLine = null;
                // Prefers the first TempProject command and falls back to the first command. The
                // cast below needs that command's value to be a TempProjectParameterArgs.
                foreach (ICommandLineCmd line in commandCollection)
                {
                    if (CommandOption.TempProject == line.CommandOption)
                    {
                        cmdLine = line;
                        break;
                    }
                }

                if (cmdLine == null)
                {
                    cmdLine = commandCollection[0];
                }

                TempProjectParameterArgs tempProjParam = (TempProjectParameterArgs)cmdLine.Parameter.CommandValue;

                bool isLoadOK = ShowProjectLoading(tempProjParam.FileName, PbProjectMgr.CreateProjectTrack(), AppManager.CurrentApp.MainWindow);

                // Returning here on quit also skips the file deletion below.
                if (PbProjectMgr.IsExecuteQuitCommand)
                {
                    ShutdownApplication();
                    return;
                }

                if (isLoadOK)
                {
                    TimeLinePreview(AppManager.CurrentApp.MainWindow);
                    // Marks the project as changed so that closing or loading another project
                    // later asks to save it.
                    if (!PbProjectMgr.IsChanged)
                    {
                        PbProjectMgr.SetProjectChanged(WindowHandleGetter.GetWindowHandle(AppManager.CurrentApp.MainWindow));
                    }

                }
                else if (null == AppManager.CurrentApp.MainWindow)
                {
                    PbMaterialMgr.RemoveClearMaterial();
                    StateManager.SetState(AppState.asMaterial);
                }

                // The file is deleted after the load has read it, whether or not the load
                // succeeded. Deletion errors are ignored.
                if (tempProjParam.IsDeleteProject && File.Exists(tempProjParam.FileName))
                {
                    try
                    {
                        File.Delete(tempProjParam.FileName);
                    }
                    catch
                    {
                    }
                }
            }
        }

        /// <summary>
        /// Loads the project named by the first command, then deletes that file. The deletion is
        /// skipped when the user cancels the save prompt, or when a quit arrives during loading.
        /// </summary>
        private void CommandDeleteProjectHandle(Collection<ICommandLineCmd> commandCollection)
        {
            bool IsCurrentProjectChanged = CommandHandleProjectIsChanged();

            if (IsCurrentProjectChanged)
            {
                PbProjectMgr.IsTempProject = false;
                ICommandLineCmd cmdLine = commandCollection[0];

                bool isProjOK = ShowProjectLoading(cmdLine.Parameter.CommandValue.ToString(), PbProjectMgr.CreateProjectTrack(), AppManager.CurrentApp.MainWindow);
                if (PbProjectMgr.IsExecuteQuitCommand)
                {
                    ShutdownApplication();
                    return;
                }

                if (isProjOK)
                {
                    TimeLinePreview(AppManager.CurrentApp.MainWindow);
                }
                else if (null == AppManager.CurrentApp.MainWindow)
                {
                    PbMaterialMgr.RemoveClearMaterial();
                    StateManager.SetState(AppState.asMaterial);
                }

                // The deletion runs whether or not the load succeeded. Any error is swallowed.
                if (File.Exists(cmdLine.Parameter.CommandValue.ToString()))
                {
                    try
                    {
                        File.Delete(cmdLine.Parameter.CommandValue.ToString());
                    }
                    catch
                    {
                    }
                }
            }
        }

        /// <summary>
        /// do nothing
        /// </summary>
        private void CommandShopDemoHandle(Collection<ICommandLineCmd> commandCollection)
        {
        }

        /// <summary>
        /// Execute the application exit handler
        /// </summary>
        private void OnApplicationExit(object sender, ExitEventArgs e)
        {
            // Stops the listener that the constructor started.
            m_processSharer.StopListening();
        }

        /// <summary>
        /// The received data itself is not used; any message only brings this window forward. Calls
        /// from other threads are re-posted to the UI dispatcher at SystemIdle priority, and the
        /// handler then runs again on the UI thread.
        /// </summary>
        private void SharerDataReceivedHandler(object sender, DataReceivedEventArgs e)
        {
            if (Application.Current.Dispatcher.CheckAccess())
            {
                ShowAnotherUsingInfo(Application.Current.MainWindow as IMessageBoxParent);
            }
            else
            {
                // The BeginInvoke overload takes the first argument separately and the rest in an
                // array, so the handler is called again as (sender, e).
                Application.Current.Dispatcher.BeginInvoke(
                    System.Windows.Threading.DispatcherPriority.SystemIdle,
                    new DataReceivedEventHandler(SharerDataReceivedHandler),
                    sender, new object[] { e });
            }
        }

        /// <summary>
        /// Restores a minimized main window, then activates either the main window or an open
        /// message box.
        /// </summary>
        private void ShowAnotherUsingInfo(IMessageBoxParent parent)
        {
            if (null == parent)
            {
                return;
            }
            if (null != parent.WPFWindow && WindowState.Minimized == parent.WPFWindow.WindowState)
            {
                parent.WPFWindow.WindowState = WindowState.Normal;
            }

            if (m_IsShownUserMessage)
            {
                string msgTitle = StringLoader.GlobalStringLoader.GetString("PB_CMMN_PROGRAM_NAME");
                // "#32770" is the Win32 class of standard dialog boxes. The lookup matches a
                // dialog whose title is the program name, and nothing is done if none is open.
                IntPtr msgWndHandle = APIs.FindWindow("#32770", msgTitle);
                if (IntPtr.Zero != msgWndHandle)
                {
                    ForegroundSetter.ActiveForeWindow(msgWndHandle);
                }
            }
            else
            {
                ForegroundSetter.ActiveForeWindow(parent.WPFWindow);
            }
            return;
        }

        /// <summary>
        /// Shutdown the application
        /// </summary>
        private void ShutdownApplication()
        {
            if (AppManager.CurrentApp.MainWindow != null)
            {
                foreach (Window win in AppManager.CurrentApp.MainWindow.OwnedWindows)
                {
                    win.Close();
                }
                AppManager.CurrentApp.MainWindow.Close();
            }
        }

        /// <summary>
        /// Create Project Event Handler
        /// </summary>
        private void OnProjectCreateEvent(CreateProjectEventArgs e)
        {
        }

        /// <summary>
        /// Begin to load project event handler
        /// </summary>
        private void OnLoadProjectBegin(PbCore.LoadProjectBeginEventArgs e)
        {
        }

        /// <summary>
        /// End of load project event handler
        /// </summary>
        private void OnLoadProjectEnd(PbCore.LoadProjectEndEventArgs e)
        {
            // On a successful load, the project's saved template UUID is matched against the
            // template list so that its channel and music become current.
            if (e.Success)
            {//読込Projct固有でInfo,Material BGM,検品制御追加
                PbProjectMgr.IsNewProjectForLoadBGM = true;

                //読み込んだPROJECTファイルからテンプレートUUIDを取得し、テンプレートを選択 start
                if (PbProjectMgr.CurrentProject != null && PbProjectMgr.CurrentProject.TemplateObject != null)
                {
                    string id = PbProjectMgr.CurrentProject.TemplateObject.Uuid;
                    if (!string.IsNullOrEmpty(id))
                    {
                        TemplateAdvanceCollection list = PbTemplateMgr.GetTemplateCollection();
                        // Separator entries are skipped. There is no break, so if several
                        // templates share the UUID, each is applied in turn and the last one stays
                        // current.
                        foreach (TemplateAdvance templatePlugin in list)
                        {
                            if (!templatePlugin.IsSplittor &&
                                id == templatePlugin.Uuid)
                            {
                                PbChannelMgr.ChangeCurrentChannelEx(templatePlugin);
                                PbChannelMgr.FillChannelExMusic(templatePlugin);
                            }
                                                       
                        }
                    }
                }
                //end
            }
        }

        /// <summary>
        /// Returns true only when a load actually ran and IsLoadProjectSucceeded accepted it. It
        /// returns false if the preview player is waiting, a load window already exists, or a
        /// load-begin subscriber cancels.
        /// </summary>
        private bool ShowProjectLoading(string projectName, ErrorMessager track, Window parent)
        {
            bool ret = false;
            if (IsPreviewDlgWaiting())
            {
                return ret;
            }
            if (null == m_projectLoadWin)
            {
                // A true return means a subscriber cancelled. The loading window is then never
                // created.
                bool isCancel = PbProjectMgr.RaiseProjectLoadedBegin();
                if (!isCancel)
                {
                    PrepareLoading(projectName);

                    //変更があってもなくても普通にロード画面を出す
                    m_projectLoadWin = new ProjectLoadingProgress();
                    AppManager.CurrentApp.WindowWithProgressBar = m_projectLoadWin;
                    // Without a parent there is no owner to centre on, so the state switches to
                    // LoadProject and the window is centred on the screen.
                    if (null == parent)
                    {
                        StateManager.CurrentState = AppState.asLoadProject;
                        m_projectLoadWin.WindowStartupLocation = WindowStartupLocation.CenterScreen;
                    }
                    else
                    {
                        m_projectLoadWin.Owner = parent;
                    }

                    // Blocks until the loading window closes. Only after that can the outcome be
                    // read from it.
                    m_projectLoadWin.ShowDialog();

                    ret = IsLoadProjectSucceeded(parent);

                }
                else
                {
                    m_projectLoadWin = null;
                    ret = false;
                }
            }
            return ret;
        }

        /// <summary>
        /// True only in the Preview state when the main window is a PreviewDlg whose player wait
        /// hook is always waiting. A load is refused in that case.
        /// </summary>
        private bool IsPreviewDlgWaiting()
        {
            bool ret = false;
            if (AppState.asPreview == StateManager.CurrentState)
            {
                PreviewDlg previewDlg = AppManager.CurrentApp.MainWindow as PreviewDlg;
                if (null != previewDlg)
                {
                    IWndWaitHook wait = WndWaitHook.GetWaitHook(previewDlg.Player.WinKey);
                    if (wait.IsAwaysWait)
                    {
                        ret = true;
                    }
                }
            }
            return ret;
        }

        /// <summary>
        /// Records read-only and has-timeline facts about the file before loading. Clearing the
        /// read-only attribute lets the file be loaded, and later handlers set it back when
        /// IsProjectFileReadOnly is true.
        /// </summary>
        private void PrepareLoading(string projectName)
        {
            if (File.Exists(projectName))
            {
                SimpleLog.LogNormal(String.Format("{0} File.Exists", projectName));

                FileInfo projectFile = new FileInfo(projectName);
                if (FileAttributes.ReadOnly == (projectFile.Attributes & FileAttributes.ReadOnly))
                {
                    PbProjectMgr.IsProjectFileReadOnly = true;
                    projectFile.Attributes = FileAttributes.Normal;
                }
                else
                {
                    PbProjectMgr.IsProjectFileReadOnly = false;
                }

            }

            // The result is kept in IsLoadingProjectHasTimeline. It later decides whether
            // MakeTimeline builds a timeline and which state ChangeToStateWithNoTimeline picks.
            if (PbProjectMgr.CheckHasTimeline(projectName))
            {
                PbProjectMgr.IsLoadingProjectHasTimeline = true;
            }
            else
            {
                PbProjectMgr.IsLoadingProjectHasTimeline = false;
            }

            PbProjectMgr.NewProjectFilePathToLoad = projectName;

            if (null != PbProjectMgr.CurrentProject)
            {
                // A current project without a timeline has its sources and materials cleared now,
                // and BeforeMakeTimeline is not raised.
                if (null == PbProjectMgr.CurrentProject.TimelineObject)
                {
                    PbSourceMgr.ClearOldCollection();
                    PbSourceMgr.StopAttachImage();
                    PbMaterialMgr.RemoveClearMaterial();
                    return;
                }
                if (null != BeforeMakeTimeline)
                {
                    BeforeMakeTimeline(this, null);
                }
            }
        }

        /// <summary>
        /// Reads the outcome from the closed loading window. On any failure the application goes
        /// back to a new, empty project and false is returned. m_projectLoadWin is always cleared,
        /// so the next load can start.
        /// </summary>
        private bool IsLoadProjectSucceeded(Window parent)
        {
            bool ret = false;
            if (null != m_projectLoadWin)
            {
                ret = m_projectLoadWin.LoadProjectSucess;
                PbMaterialMgr.GetMaterialCollection();
                Thread.Sleep(500); // ありえないBGMを選んだ際はプロジェクトの読み込みが防止しているが、
                                    // その場合プロジェクトの読み込みは CPU / HD断されており、音楽ファイルも読まれていないので
                                    // エラーで抜けた時には本来例外が発生するはずだがしていないように見える。ポーリングさせる為にsleep入れている
                bool showErrMsg = (!m_projectLoadWin.LoadProjectMsgShowed) &&
                                 m_projectLoadWin.IsEmptyProject &&
                                ! PbProjectMgr.IsLoadingProjectHasTimeline;
                bool isQuit = m_projectLoadWin.LoadProjectCancel ||
                              m_projectLoadWin.LoadProjectErrorOccur;

                // Failure covers an error box needed, a cancel, a load error, or the window not
                // reporting success. Each of these resets to a new project with sources, timeline
                // and materials cleared.
                if (showErrMsg || isQuit || !ret)
                {
                    if (showErrMsg)
                    {
                        PbMessageBox.ShowProjectFileReadErrorInfo(parent as IMessageBoxParent); 
                    }
                    ret = false;
                    PbProjectMgr.CreateProject();
                    PbSourceMgr.ClearOldCollection();
                    PbSourceMgr.StopAttachImage();
                    if (null != PbProjectMgr.CurrentProject && null != PbProjectMgr.CurrentProject.TimelineObject)
                    {
                        PbProjectMgr.DestroyTimeline();
                    }
                    PbMaterialMgr.RemoveClearMaterial();
                    m_projectLoadWin = null;
                }
                else
                {
                    if (ret)
                    {
                        // Reaching this branch means ret is true, so load-end subscribers are told
                        // of success.
                        PbProjectMgr.RaiseProjectLoadedEnd(ret);
                    }
                    else
                    {
                        //projectファイルがない場合、新規プロジェクト作成
                        PbProjectMgr.CreateProject();
                    }
                    // A successful load with no timeline and IsLoadProjectMaterialNoEmpty false is
                    // also reset to an empty project in the Material state. It is then reported as
                    // false so that no preview is built.
                    if (ret &&
                        !PbProjectMgr.IsLoadingProjectHasTimeline &&
                        !m_projectLoadWin.IsLoadProjectMaterialNoEmpty)
                    {
                        PbProjectMgr.CreateProject();
                        PbSourceMgr.ClearOldCollection();
                        PbSourceMgr.StopAttachImage();
                        if (null != PbProjectMgr.CurrentProject && null != PbProjectMgr.CurrentProject.TimelineObject)
                        {
                            PbProjectMgr.DestroyTimeline();
                        }
                        PbMaterialMgr.RemoveClearMaterial();
                        StateManager.SetState(AppState.asMaterial);
                        ret = false;
                    }

                }
                m_projectLoadWin = null;
            }
            return ret;
        }

        /// <summary>
        /// Shows the save prompt with the static flag set while it is open. Yes saves (asking for a
        /// file name if the project was never saved), No saves nothing, and any other answer
        /// returns false with result Cancel.
        /// </summary>
        private bool SaveProject(Window parentWindow, bool isClosingWin, out MessageBoxResult result)
        {
            bool ret = true;
            IntPtr parentWndHandle = WindowHandleGetter.GetWindowHandle(parentWindow);
            m_IsSaveProjectMessageShowing = true;
            result = PbMessageBox.ShowSaveProjectInfo(parentWindow as IMessageBoxParent);
            switch (result)
            {
                case MessageBoxResult.Yes:
                    if (PbProjectMgr.IsNeverSaved)
                    {
                        ISaveFileDialog saveFileDialog = OpenFileDialogManager.GetProjectFileSaveDialog(parentWndHandle, PbProjectMgr.ProjectIndex);
                        // For example, when the window is closing and the user picks Yes and then
                        // cancels this dialog, ret is false and result is Yes, so the close is
                        // refused. When not closing, ret stays true and the caller goes on.
                        if (VistaFileDialogResualt.OK == saveFileDialog.Show())
                        {
                            PbProjectMgr.SaveProject(saveFileDialog.SaveFileName, false, parentWndHandle);
                        }
                        else if (isClosingWin)
                        {
                            //Cancel
                            ret = false;
                        }
                    }
                    else
                    {
                        PbProjectMgr.SaveProject(PbProjectMgr.CurrentProject.Filename, false, parentWndHandle);
                    }
                    // Reports Yes even if the save-as dialog was cancelled. Callers must use the
                    // return value to tell the two apart.
                    result = MessageBoxResult.Yes;
                    break;
                case MessageBoxResult.No:
                    result = MessageBoxResult.No;
                    break;
                default:
                    m_IsSaveProjectMessageShowing = false;

                    ret = false;
                    result = MessageBoxResult.Cancel;
                    break;
            }
            m_IsSaveProjectMessageShowing = false;

            return ret;
        }

        /// <summary>
        /// Builds a timeline only when there is a current project and either it lacks a timeline or
        /// the loaded file had none. It is skipped when parentWindow is itself a
        /// MakeTimelineProgress.
        /// </summary>
        private void MakeTimeline(Window parentWindow)
        {
            MakeTimelineProgress objMakeTimelineProgress = parentWindow as MakeTimelineProgress;
            if (null != PbProjectMgr.CurrentProject)
            {
                if ((null == PbProjectMgr.CurrentProject.TimelineObject) || (!PbProjectMgr.IsLoadingProjectHasTimeline))
                {
                    if (null == objMakeTimelineProgress)
                    {
                        MakeTimelineProgress mtProgress = new MakeTimelineProgress();
                        // If the progress window cannot make a timeline it is closed without being
                        // shown, and the project keeps whatever timeline it had.
                        if (mtProgress.IsMakeTimelineOK)
                        {
                            if (null != parentWindow)
                            {
                                if (!PbProjectMgr.IsChanged)
                                {
                                    // The project is marked as changed before the modal build.
                                    // Without a parent window no handle is available, so only
                                    // IsProjectChanged is set.
                                    PbProjectMgr.SetProjectChanged(WindowHandleGetter.GetWindowHandle(parentWindow));
                                }
                                mtProgress.Owner = parentWindow;
                            }
                            AppManager.CurrentApp.WindowWithProgressBar = mtProgress;
                            PbProjectMgr.IsProjectChanged = true;
                            mtProgress.ShowDialog();
                        }
                        else
                        {
                            mtProgress.Close();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// with timeline
        /// </summary>
        private void ChangeToStateWithTimeline()
        {
            // The flag is reset so that a later MakeTimeline call will not treat this project as
            // one that still needs its loaded timeline rebuilt.
            PbProjectMgr.IsLoadingProjectHasTimeline = false;
            PbMaterialMgr.SaveAllPriority();
            PbProjectMgr.SetTemplate();
            PbProjectMgr.AddAudio(false);

            // Only a project already flagged BadShot is re-checked. A clear flag is left as it is.
            if (PbProjectMgr.CurrentProject.BadShot)
            {
                PbProjectMgr.CurrentProject.BadShot = SamuraiSkillChecker.CheckSkill(SamuraiElementEnum.CHECK_ELE09_E);
            }

            if (TimelineMaked != null)
            {
                TimelineMaked(this, null);
            }

            if (PbProjectMgr.CurrentProject != null && PbProjectMgr.CurrentProject.TemplateObject != null)
            {
                // Failures while restoring the old template index are ignored, so the state change
                // still happens.
                try
                {
                    PbTemplateMgr.SetOldProjectTemplateIndex();
                }
                catch { }
            }

            // Reclassifies project audio that differs from the current template's music. For
            // example, a project using "a.mp3" while the template uses "b.mp3" becomes CHANNEL if
            // the current channel lists "a.mp3", and PC if it does not.
            if (PbProjectMgr.CurrentProject.AudioType == UserAudioType.PROJECT)
            {
                string sCurTemplateMusicFileName = PbProjectMgr.CurrentProject.AudioFile;
                if (!string.IsNullOrEmpty(sCurTemplateMusicFileName))
                {
                    if (!PbTemplateMgr.GetCurrentTemplate().AudioFile.Equals(sCurTemplateMusicFileName))
                    {
                        bool isBGMFind = false;
                        if (PbChannelMgr.CurrentChannelEx != null && PbChannelMgr.CurrentChannelEx.MusicCollection != null)
                        {
                            foreach (Poolbar.DataSource.MusicData.IMusicData musicData in PbChannelMgr.CurrentChannelEx.MusicCollection)
                            {
                                if (sCurTemplateMusicFileName.Equals(musicData.Filename))
                                {
                                    isBGMFind = true;
                                    PbProjectMgr.CurrentProject.AudioType = UserAudioType.CHANNEL;
                                    break;
                                }
                            }
                        }
                        if (!isBGMFind)
                        {
                            PbProjectMgr.CurrentProject.AudioType = UserAudioType.PC;
                        }
                    }
                }
            }
            
            StateManager.SetState(AppState.asPreview);
        }

        /// <summary>
        /// with no timeline
        /// </summary>
        private void ChangeToStateWithNoTimeline()
        {
            // With no materials and no timeline there is nothing to edit, so the project is reset
            // and the state moves to Material.
            if (PbMaterialMgr.GetMaterialNum() == 0 && !PbProjectMgr.IsLoadingProjectHasTimeline)
            {
                PbProjectMgr.CreateProject();
                PbSourceMgr.ClearOldCollection();
                PbSourceMgr.StopAttachImage();
                PbMaterialMgr.RemoveClearMaterial();
                StateManager.SetState(AppState.asMaterial);
                return;
            }
            else if (PbMaterialMgr.GetMaterialNum() == 0)
            {
                string file = System.AppDomain.CurrentDomain.BaseDirectory + @"alt_pic.png";
                Poolbar.EngineFacade.FacadeException outException;

                MaterialAdvanceBase altMaterial = PbMaterialMgr.AddMaterial(file, out outException);
                SetDateTimeFromPMB(altMaterial);
                PbMaterialMgr.GetMaterialCollection().Add(altMaterial);
                PbProjectMgr.IsLoadMissMaterialMusic = true;
            }
            StateManager.SetState(AppState.asSelectBGM);
        }

        /// <summary>
        /// load new project
        /// </summary>
        private bool LoadNewProjectFile(Window parentWindow)
        {
            // Nothing is loaded without a parent window or a current project. The dialog is then
            // never shown.
            bool loaded = false;
            if (parentWindow == null ||
                PbProjectMgr.CurrentProject == null)
                return loaded;

            try
            {
                // Puts back the read-only attribute that PrepareLoading cleared before the open
                // dialog can replace the project. Any file error is ignored.
                if (PbProjectMgr.IsProjectFileReadOnly && File.Exists(PbProjectMgr.CurrentProject.Filename))
                {
                    FileInfo projectFileInfo = new FileInfo(PbProjectMgr.CurrentProject.Filename);
                    projectFileInfo.IsReadOnly = true;
                }
            }
            catch
            {
            }
            // Only the preview (the old preview window or the Preview stage) asks to save before
            // the open dialog. Elsewhere, unsaved changes are replaced without a prompt.
            bool isPreview = (parentWindow is PreviewDlg) || AppState.asPreview == StateManager.CurrentState;
            if (isPreview && PbProjectMgr.IsChanged)
            {
                MessageBoxResult result = MessageBoxResult.Yes;
                // A cancelled save prompt stops the load before the open dialog is shown.
                if (!SaveProject(parentWindow, false, out result))
                {
                    return loaded;
                }
            }
            MaterialDlg dlg = parentWindow as MaterialDlg;
            // Material dragging is turned off while the open dialog is up and turned back on
            // afterwards, whatever the dialog returns.
            if (dlg != null)
                dlg.SetMaterialDragFlag(false);
            IntPtr windHandle = WindowHandleGetter.GetWindowHandle(parentWindow);

            IOpenFileDialog openProjectDialog = OpenFileDialogManager.GetProjectFileSelectDialog(windHandle);
            if (VistaFileDialogResualt.OK == openProjectDialog.Show())
            {
                // Only the first selected file is loaded.
                loaded = ShowProjectLoading((string)openProjectDialog.FileNames[0], PbProjectMgr.CreateProjectTrack(), parentWindow);
            }
            if (dlg != null)
                dlg.SetMaterialDragFlag(true);

            return loaded;
        }

        /// <summary>
        /// load new project
        /// </summary>
        private bool LoadNewProjectFile(Window parentWindow, string projectFileName)
        {
            bool loaded = false;
            if (parentWindow == null ||
                PbProjectMgr.CurrentProject == null)
                return loaded;

            loaded = ShowProjectLoading(projectFileName, PbProjectMgr.CreateProjectTrack(), parentWindow);

            return loaded;
        }

        /// <summary>
        /// Copies the date from the PMB info of the material's file when that info exists and has a
        /// non-empty date. Otherwise the material keeps its own date.
        /// </summary>
        private void SetDateTimeFromPMB(Poolbar.DataSource.ProjectData.IMaterial material)
        {
            string filePath = material.Filename;
            Poolbar.HelperFacade.IHelperFacade hf = Poolbar.HelperFacade.HelperFacade.CreateInstance();
            Poolbar.DataSource.PMBData.IPMBInfo tmpPMBInfo = hf.GetInfoFromPMB(filePath);
            if (null != tmpPMBInfo && !string.IsNullOrEmpty(tmpPMBInfo.DateTime))
            {
                material.DateTime = tmpPMBInfo.DateTime;
            }
        }

        /// <summary>
        /// done the timeline job
        /// </summary>
        /// <param name="parentWindow"></param>
        private void TimeLinePreview(Window parentWindow)
        {
            // The old sources are cleared only when something subscribes to BeforeMakeTimeline.
            if (null != BeforeMakeTimeline)
            {
                //project not loaded, do this
                //clear the collection
                //to avoid the legacy data is null when building new gltl                
                PbSourceMgr.ClearOldCollection();
                PbSourceMgr.StopAttachImage();
            }

            MakeTimeline(parentWindow);

            // The state after the build depends on whether a timeline now exists: Preview if it
            // does, otherwise Select-BGM or Material.
            if (null != PbProjectMgr.CurrentProject && null != PbProjectMgr.CurrentProject.TimelineObject)
            {
                ChangeToStateWithTimeline();
            }
            else
            {
                ChangeToStateWithNoTimeline();
            }
        }

        /// <summary>
        /// Same as TimeLinePreview, except that when a timeline exists the state is left unchanged.
        /// The caller decides where to go next.
        /// </summary>
        private void TimeLinePreviewEx(Window parentWindow)
        {
            if (null != BeforeMakeTimeline)
            {
                //project not loaded, do this
                //clear the collection
                //to avoid the legacy data is null when building new gltl                
                PbSourceMgr.ClearOldCollection();
                PbSourceMgr.StopAttachImage();
            }

            MakeTimeline(parentWindow);

            if (null != PbProjectMgr.CurrentProject && null != PbProjectMgr.CurrentProject.TimelineObject)
            {
                return;
            }
            ChangeToStateWithNoTimeline();
        }
    }
}
