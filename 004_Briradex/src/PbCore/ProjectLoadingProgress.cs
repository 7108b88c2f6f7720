// The modal window shown while a project file (PbProjectMgr.NewProjectFilePathToLoad) is loaded.
// Once shown it loads the file, tells of materials and music the project names but that are
// missing (the rest of the project stays), and closes;
// the caller then reads how the load went. Closing it before the load has run cancels the load.
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using PbResource;

namespace PbCore
{
    public class ProjectLoadingProgress : Window, IMessageBoxParent
    {
        private bool m_IsLoadStarted = false;

        public ProjectLoadingProgress()
        {
            SetBusyContent(this, "Loading the project...");
            ShowInTaskbar = false;
            ContentRendered += OnContentRendered;
            Closing += OnClosing;
        }

        public bool LoadProjectSucess { get; private set; }
        public bool LoadProjectErrorOccur { get; private set; }
        public bool LoadProjectCancel { get; private set; }
        public bool LoadProjectMsgShowed { get; private set; }
        public bool IsEmptyProject { get; private set; }
        public bool IsLoadProjectMaterialNoEmpty { get; private set; }

        public Window WPFWindow
        {
            get { return this; }
        }

        private void OnContentRendered(object sender, EventArgs e)
        {
            // Loaded after the window has drawn itself, so the progress shows while it runs.
            Dispatcher.BeginInvoke(DispatcherPriority.Background, new Action(LoadProject));
        }

        private void OnClosing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            if (!m_IsLoadStarted)
            {
                m_IsLoadStarted = true;
                LoadProjectCancel = true;
                PbProjectMgr.RestoreFileReadOnly(PbProjectMgr.NewProjectFilePathToLoad);
            }
        }

        protected override void OnClosed(EventArgs e)
        {
            base.OnClosed(e);
            // Once closed it no longer holds off a quit command.
            if (this == PbApplication.AppManager.CurrentApp.WindowWithProgressBar)
            {
                PbApplication.AppManager.CurrentApp.WindowWithProgressBar = null;
            }
        }

        private void LoadProject()
        {
            if (m_IsLoadStarted)
            {
                return;
            }
            m_IsLoadStarted = true;
            LoadProjectSucess = PbProjectMgr.LoadProject(PbProjectMgr.NewProjectFilePathToLoad);
            LoadProjectErrorOccur = !LoadProjectSucess;
            int materialNum = LoadProjectSucess ? PbMaterialMgr.GetMaterialNum() : 0;
            IsLoadProjectMaterialNoEmpty = 0 < materialNum;
            IsEmptyProject = 0 == materialNum;
            if (LoadProjectSucess && PbProjectMgr.IsLoadMissMaterialMusic)
            {
                PbMessageBox.ShowMaterialMissing(this);
                LoadProjectMsgShowed = true;
            }
            if (LoadProjectSucess && PbProjectMgr.IsLoadProjectMissAudio)
            {
                PbMessageBox.ShowBackMusicMissing(this);
                LoadProjectMsgShowed = true;
            }
            Close();
        }

        /// <summary>
        /// The look of a modal wait window: the program's name, a line of text and a running bar.
        /// </summary>
        public static void SetBusyContent(Window window, string message)
        {
            window.Title = StringLoader.GlobalStringLoader.GetString("PB_CMMN_PROGRAM_NAME");
            window.SizeToContent = SizeToContent.WidthAndHeight;
            window.ResizeMode = ResizeMode.NoResize;
            StackPanel panel = new StackPanel();
            panel.Margin = new Thickness(20);
            TextBlock text = new TextBlock();
            text.Text = message;
            text.Margin = new Thickness(0, 0, 0, 10);
            ProgressBar bar = new ProgressBar();
            bar.IsIndeterminate = true;
            bar.Width = 300;
            bar.Height = 16;
            panel.Children.Add(text);
            panel.Children.Add(bar);
            window.Content = panel;
        }
}
}
