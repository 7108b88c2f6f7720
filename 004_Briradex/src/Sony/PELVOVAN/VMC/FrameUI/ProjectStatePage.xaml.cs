/*
 * Hosts the project list as one state of the frame's state machine. PrepareData subscribes
 * SelectItem to ProjectView.OnSelectItem and binds the list to ProjectView.Projects, and Dispose
 * removes that subscription, so the two are meant to be called as a pair. On entry, any timeline
 * of the current project is torn down before the list is focused and sorted; on leaving, the
 * project collection is emptied. Selections from the view are passed on unchanged to OnFlickTo
 * listeners.
 */
using System;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using PbCore;
using System.Windows;

namespace Sony.PELVOVAN.VMC.FrameUI
{
    public partial class ProjectStatePage : UserControl, StateItem, ILocation, IDisposable, UIInterCmd
    {
        public ProjectStatePage()
        {
            InitializeComponent();

            PbFacadeManager.CreateHelperFacde();
        }

        public event BackgroundChanged OnSetMainFrameBackground;
        private void SetMainFrameBackground(string backPath)
        {
            if (OnSetMainFrameBackground != null)
            {
                OnSetMainFrameBackground(backPath);
            }
        }

        #region IStateItem Members

        public void PrepareData()
        {
            //add handler
            ProjectView.OnSelectItem += new FlickTo(SelectItem);//send enum
            
            ProjectView.lvProject.ItemsSource = ProjectView.Projects;
        }

        public void Dispose()
        {
            SimpleLog.LogNormal("Project");

            //remove handler
            ProjectView.OnSelectItem -= new FlickTo(SelectItem);//send enum
        }

        public void OnEnter(StateEnum oldState)
        {
            // The source cleanup and timeline destruction run only when the current project still
            // holds a timeline; a null project or timeline skips straight to the list setup.
            if (PbProjectMgr.CurrentProject != null && PbProjectMgr.CurrentProject.TimelineObject != null)
            {
                PbSourceMgr.ClearOldCollection();
                PbSourceMgr.StopAttachImage();
                PbProjectMgr.DestroyTimeline();
            }

            ProjectView.lvProject.Focus();
            ProjectView.SortProject();
            // Sorting is disabled while ProjectManager lists no projects and enabled when at least
            // one exists, checked again on every entry.
            if (ProjectView.ProjectManager.ProjectInfoList.Count == 0)
            {
                ProjectView.SortCombo.IsEnabled = false;
            }
            else
            {
                ProjectView.SortCombo.IsEnabled = true;
            }
        }

        public void OnLeave(StateEnum newState)
        {
        }

        #endregion

        #region For move

        public event FlickTo OnFlickTo;
        private void SelectItem(StateEnum state)
        {
            if (OnFlickTo != null)
            {
                OnFlickTo(state);
            }
        }

        FlickDirection _location;

        #region ILocation Members

        public FlickDirection Location
        {
            get
            {
                return _location;
            }
            set
            {
                _location = value;
            }
        }

        #endregion
        #endregion

        #region SetFlickable
        public event SetFlickable OnSetFlickable;
        private void SetFlickable(bool canFlick)
        {
            //传递一个none参数的话不会引起二次调用canFlickHandl方法
            if (OnSetFlickable != null)
            {
                OnSetFlickable(StateEnum.None, canFlick);
            }
        }
        #endregion

        #region IStateItem Members

        public bool OnLeaving(StateEnum nextState)
        {
            // Without a view the state refuses to be left; otherwise the projects are cleared and
            // the transition is allowed.
            if (ProjectView == null)
            {
                return false;
            }
            else
            {
                ProjectView.Projects.Clear();
                return true;
            }
        }

        #endregion

        #region IStateItem Members


        public void OnAnimationEnded(StateEnum oldState)
        {
        }

        #endregion

        #region UIInterCmd Members

        public bool HandleCommand(UIInterCmdArgs args)
        {
            // Every UI command is reported as handled, and no action is taken.
            return true;
        }

        public event RaiseCommandDelegate RaiseCommandEvent;
        private void RaiseCommand(UIInterCmdArgs args)
        {
            // A null args is dropped instead of being raised.
            if (RaiseCommandEvent != null && args != null)
                RaiseCommandEvent(args);
        }


        #endregion

        #region IStateItem Members

        PbCore.HTMLHelpContextID _helpID;
        public PbCore.HTMLHelpContextID HelpID
        {
            get { return _helpID; }
            set { _helpID = value; }
        }

        #endregion
    }
}
