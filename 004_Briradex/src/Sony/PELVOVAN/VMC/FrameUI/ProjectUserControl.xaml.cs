using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Briradex.PoolBar.App;
using Briradex.PoolBar.FrameUI.DataModule.Project;
using PbCore;

namespace Sony.PELVOVAN.VMC.FrameUI
{
    /// <summary>
    /// The project list of the Project stage: a "new project" tile, then the projects of the
    /// project history in the order the sort box chooses. The new tile starts an empty project
    /// and goes on to Material; a project tile loads that project and goes on to Preview, or the
    /// loader moves on to the stage the project is ready for when no movie can be made.
    /// </summary>
    public partial class ProjectUserControl : UserControl
    {
        private readonly ObservableCollection<IProjectInfo> m_Projects = new ObservableCollection<IProjectInfo>();
        private readonly ProjectMgr m_ProjectManager = new ProjectMgr();

        public ProjectUserControl()
        {
            InitializeComponent();
        }

        public event FlickTo OnSelectItem;

        public ObservableCollection<IProjectInfo> Projects
        {
            get { return m_Projects; }
        }

        public ProjectMgr ProjectManager
        {
            get { return m_ProjectManager; }
        }

        /// <summary>
        /// Refills the list from the history in the order of the sort box.
        /// </summary>
        public void SortProject()
        {
            List<IProjectInfo> projects = new List<IProjectInfo>(m_ProjectManager.ProjectInfoList);
            if (GetSortMode() == SortMode.New_To_Old)
            {
                projects.Sort(new ProjectTimeComparerReverse());
            }
            else
            {
                projects.Sort(new ProjectTimeComparer());
            }

            m_Projects.Clear();
            m_Projects.Add(new ProjectItem());
            foreach (IProjectInfo project in projects)
            {
                m_Projects.Add(project);
            }
        }

        private SortMode GetSortMode()
        {
            ComboBoxItem item = SortCombo.SelectedItem as ComboBoxItem;
            return item != null ? (SortMode)item.Tag : SortMode.New_To_Old;
        }

        private void OnSortComboSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Only a list that is shown is sorted again; an empty one is filled on entering.
            if (m_Projects.Count > 0)
            {
                SortProject();
            }
        }

        private void OnClickProjectItem(object sender, MouseButtonEventArgs e)
        {
            OpenItem(((ListViewItem)sender).Content as IProjectInfo);
        }

        private void OnKeyDownProject(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Enter)
            {
                OpenItem(lvProject.SelectedItem as IProjectInfo);
                e.Handled = true;
            }
        }

        private void OpenItem(IProjectInfo project)
        {
            // A changed project is offered for saving before another takes its place.
            if (project == null || (PbProjectMgr.IsChanged && !SaveChangedProject()))
            {
                return;
            }

            if (string.IsNullOrEmpty(project.VmpPath))
            {
                PbProjectMgr.CreateProject();
                PbSourceMgr.ClearOldCollection();
                PbSourceMgr.StopAttachImage();
                PbMaterialMgr.RemoveClearMaterial();
                PbMaterialMgr.m_IsBackToProject = true;
                if (OnSelectItem != null)
                {
                    OnSelectItem(StateEnum.Material);
                }
                return;
            }

            PbProjectMgr.RestoreFileReadOnly(PbProjectMgr.CurrentProject.Filename);
            CommandInterpreter interpreter = PbApplication.AppManager.CurrentApp.CommandReceiver as CommandInterpreter;
            // With a timeline the loader keeps the current stage: the movie is shown from here.
            if (interpreter != null &&
                interpreter.SelectLoadProjectFile(Window.GetWindow(this), project.VmpPath) &&
                null != PbProjectMgr.CurrentProject.TimelineObject &&
                OnSelectItem != null)
            {
                OnSelectItem(StateEnum.Preview);
            }
        }

        /// <summary>
        /// Asks whether to save the changed project and saves it on Yes (a new one under the name
        /// the save dialog gives). False when the user cancels.
        /// </summary>
        private bool SaveChangedProject()
        {
            Window window = Window.GetWindow(this);
            IntPtr hwnd = WindowHandleGetter.GetWindowHandle(window);
            switch (PbMessageBox.ShowSaveProjectInfo(window as IMessageBoxParent))
            {
                case MessageBoxResult.Yes:
                    if (!PbProjectMgr.IsNeverSaved)
                    {
                        PbProjectMgr.SaveProject(PbProjectMgr.CurrentProject.Filename, false, hwnd);
                        return true;
                    }
                    Briradex.PoolBar.Dialog.Material.ISaveFileDialog dialog = OpenFileDialogManager.GetProjectFileSaveDialog(hwnd, PbProjectMgr.ProjectIndex);
                    return VistaFileDialogResualt.OK == dialog.Show() && PbProjectMgr.SaveProject(dialog.SaveFileName, false, hwnd);
                case MessageBoxResult.No:
                    return true;
                default:
                    return false;
            }
        }
    }
}
