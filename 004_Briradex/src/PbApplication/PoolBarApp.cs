using System;
using System.IO;
using System.Windows;
using PbCore;
using PbResource;

namespace PbApplication
{
    /// <summary>
    /// The program. Start order: the settings (PBEnvironment), the single-instance check (a second
    /// start hands its arguments to the running one and ends), the start-up checkers, then the
    /// command line handed to its receiver.
    /// </summary>
    public class PoolBarApp : Application
    {
        /// <summary>
        /// How long a second start waits for the running one to take its arguments.
        /// </summary>
        private const int HAND_OVER_TIMEOUT = 10000;

        /// <summary>
        /// AllowSetForegroundWindow: any process may set the foreground window.
        /// </summary>
        private const int ASFW_ANY = -1;

        private readonly CommandLineMgr m_commandLineMgr = new CommandLineMgr(null);
        private readonly PbProcessSharer m_processSharer = new PbProcessSharer();

        public PbCore.DownloadType DownLoadState { get; set; }

        /// <summary>
        /// The export or upload progress window while it is shown.
        /// </summary>
        public Briradex.Export.IExportProgressWindow ExportProgressWindow { get; set; }

        /// <summary>
        /// The modal progress window (project loading, timeline making, MP4 export) while it is
        /// shown; readers test its kind with "as".
        /// </summary>
        public object WindowWithProgressBar { get; set; }

        /// <summary>
        /// Set once the start-up checks passed; commands are taken from then on.
        /// </summary>
        public bool IsStartUp { get; private set; }

        /// <summary>
        /// Set once the updater's menu items were read from the settings.
        /// </summary>
        public bool IsMenuCheck { get; private set; }
        public bool UpdateEnable { get; private set; }
        public string PelvovanUpdateContent { get; private set; }
        public bool HomePageEnable { get; private set; }
        public string HomePageContent { get; private set; }

        [STAThread]
        public static int Main(string[] args)
        {
            PBEnvironment.Load();

            if (PbProcessSharer.IsAnotherInstanceRunning())
            {
                // The running program brings itself to the front, which Windows allows it only
                // when this start gives it the right, and takes the arguments.
                APIs.AllowSetForegroundWindow(ASFW_ANY);
                PbProcessSharer.SendData(CommandLineMgr.ToFullPaths(args), HAND_OVER_TIMEOUT);
                return (int)PELVOVANOriginalResault.Cancel;
            }

            PoolBarApp app = new PoolBarApp();
            AppManager.CurrentApp = app;
            return app.Run();
        }

        protected override void OnStartup(StartupEventArgs e)
        {
            base.OnStartup(e);
            // The data beside the program (..\PbApplication\PbResource) is read relative to the
            // working folder: once its arguments are full paths, the program works from its own.
            string[] args = CommandLineMgr.ToFullPaths(e.Args);
            Directory.SetCurrentDirectory(AppDomain.CurrentDomain.BaseDirectory);
            // The program ends when the main window closes (its state manager shuts it down); the
            // progress windows of a project loaded at start come before it and must not end it.
            ShutdownMode = ShutdownMode.OnExplicitShutdown;

            PoolBarCheckerMgr checkerMgr = new PoolBarCheckerMgr();
            PELVOVANOriginalResault result = checkerMgr.Check();
            if (PELVOVANOriginalResault.Success != result)
            {
                ShowStartFailure(checkerMgr.FailedChecker);
                Shutdown((int)result);
                return;
            }

            ReadUpdateMenu();

            m_commandLineMgr.Receiver = new Briradex.PoolBar.App.CommandInterpreter();
            m_processSharer.DataReceived += OnDataReceived;
            m_processSharer.StartListening();

            IsStartUp = true;
            m_commandLineMgr.Start(args);

            // Materials and projects on the command line open the main window at their stage;
            // otherwise it opens at the project list.
            if (null == MainWindow && !PbProjectMgr.IsExecuteQuitCommand)
            {
                Briradex.PoolBar.State.StateManager.SetState(Briradex.PoolBar.State.AppState.asLoadProject);
            }
            else if (null == MainWindow)
            {
                // A quit on the first start's own command line: there is no window to close.
                Shutdown();
            }
        }

        /// <summary>
        /// The CommandInterpreter that takes the command lines.
        /// </summary>
        public ICommandReceiver CommandReceiver
        {
            get { return m_commandLineMgr.Receiver; }
        }

        protected override void OnExit(ExitEventArgs e)
        {
            m_processSharer.StopListening();
            try
            {
                PBEnvironment.Save();
            }
            catch (IOException)
            {
            }
            catch (UnauthorizedAccessException)
            {
            }
            base.OnExit(e);
        }

        /// <summary>
        /// A second start's arguments, handled on the UI thread.
        /// </summary>
        private void OnDataReceived(object sender, DataReceivedEventArgs e)
        {
            Dispatcher.BeginInvoke(new Action(() => m_commandLineMgr.Receive(e.Arguments)));
        }

        private void ReadUpdateMenu()
        {
            PelvovanUpdateContent = PBEnvironment.UpdateMenuCaption;
            UpdateEnable = !string.IsNullOrEmpty(PelvovanUpdateContent);
            HomePageContent = PBEnvironment.HomePageMenuCaption;
            HomePageEnable = !string.IsNullOrEmpty(HomePageContent);
            IsMenuCheck = true;
        }

        /// <summary>
        /// Tells the user which check stopped the start (text key PB_STARTUP_&lt;CheckerType&gt;).
        /// </summary>
        private static void ShowStartFailure(CheckerType failedChecker)
        {
            StringLoader loader = StringLoader.GlobalStringLoader;
            string text = loader.GetString("PB_STARTUP_" + failedChecker);
            if (string.IsNullOrEmpty(text))
            {
                text = failedChecker.ToString();
            }
            MessageBox.Show(text, loader.GetString("PB_CMMN_PROGRAM_NAME"), MessageBoxButton.OK, MessageBoxImage.Error);
        }
    }
}
