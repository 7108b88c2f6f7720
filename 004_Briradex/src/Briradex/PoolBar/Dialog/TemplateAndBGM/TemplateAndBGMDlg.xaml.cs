// The template and music window of the old PoolBar wizard. It shows the template view while the
// template is chosen or changed and the music view while the music is, following the PoolBar
// StateManager. Closed by the user (not by its views, not by a state change) while changing the
// template or music of a movie, it cancels like the views' Cancel: back to the preview.
using System;
using System.ComponentModel;
using System.Windows;
using Briradex.PoolBar.State;
using Briradex.PoolBar.View;
using Briradex.PoolBar.View.BackgroundMusicView;
using PbCore;
using PbResource;
using StateManager = Briradex.PoolBar.State.StateManager;

namespace Briradex.PoolBar.Dialog.TemplateAndBGM
{
    public partial class TemplateAndBGMDlg : Window, IMessageBoxParent
    {
        private BaseView m_View;
        private bool m_IsCancelByUser = false;

        public TemplateAndBGMDlg()
        {
            InitializeComponent();
            Title = StringLoader.GlobalStringLoader.GetString("PB_CMMN_PROGRAM_NAME");
            StateManager.StateChange += OnStateChange;
        }

        /// <summary>
        /// Set by the views when they end the window themselves (Next, OK, Cancel).
        /// </summary>
        public bool IsCloseBySelf { get; set; }

        public Window WPFWindow
        {
            get { return this; }
        }

        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            ShowView(StateManager.CurrentState);
        }

        private void OnStateChange(object sender, StateChangeEventArgs e)
        {
            if (Application.Current.MainWindow == this)
            {
                ShowView(e.NewState);
            }
        }

        private void ShowView(AppState state)
        {
            bool isTemplate = AppState.asSelectTemplate == state || AppState.asUpdateTemplate == state;
            bool isBgm = AppState.asSelectBGM == state || AppState.asUpdateBGM == state;
            if (!isTemplate && !isBgm)
            {
                return;
            }
            if ((isTemplate && m_View is View.TemplateView.TemplateView) || (isBgm && m_View is BgmView))
            {
                return;
            }
            CloseView();
            m_View = isTemplate ? (BaseView)new View.TemplateView.TemplateView() : new BgmView();
            viewHost.Content = m_View;
            m_View.Initialize();
        }

        private void CloseView()
        {
            if (null != m_View)
            {
                m_View.Uninitialize();
                viewHost.Content = null;
                m_View = null;
            }
        }

        private void OnClosing(object sender, CancelEventArgs e)
        {
            m_IsCancelByUser = !IsCloseBySelf && !StateManager.isClosedByStateManager(this) &&
                (AppState.asUpdateTemplate == StateManager.CurrentState || AppState.asUpdateBGM == StateManager.CurrentState);
        }

        private void OnClosed(object sender, EventArgs e)
        {
            StateManager.StateChange -= OnStateChange;
            CloseView();
            if (m_IsCancelByUser)
            {
                StateManager.SetState(AppState.asPreview);
            }
        }
    }
}
