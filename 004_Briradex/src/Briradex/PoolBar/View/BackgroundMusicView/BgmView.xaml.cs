/*
 * Code-behind of the background-music step, used in two application states: in asSelectBGM the
 * bottom area shows Back and Next, otherwise OK and Cancel, with labels read from the string table
 * in OnLoaded. Next and OK stop playback, tell a hosting TemplateAndBGMDlg that it is closing
 * itself, write the selected music to the project with SetCurrentMusicToProject, and on success
 * flag the project as changed and switch to asMakeTimeline; OK in asUpdateBGM first asks before
 * the timeline is discarded. Back and Cancel leave without writing music. A double click in the
 * list acts as Next or OK by state, and a single click in asUpdateBGM enables OK only while
 * something has changed.
 */
using System;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using PbResource;
using Briradex.PoolBar.State;
using Briradex.PoolBar.Area.BackgroundMusic;
using Briradex.PoolBar.Dialog.TemplateAndBGM;
using Briradex.PoolBar.Area.TemplateView;
using Poolbar.EngineFacade;
using PbCore;
using Poolbar.DataSource.TemplateData;

namespace Briradex.PoolBar.View.BackgroundMusicView
{
    /// <summary>
    /// BgmView.xaml
    /// </summary>
    public partial class BgmView : BaseView
    {
        /// <summary>
        /// Key under which OnLoaded registers the window with WndWaitHook; the same key is handed
        /// to the bottom and music areas.
        /// </summary>
        private const string TMP_KEY = "M_TMP_KEY";
        /// <summary>
        /// Flipped by each OnDetailSetChanged call and cleared when the user declines to rebuild
        /// the timeline.
        /// </summary>
        private bool m_IsDetailSetChanged = false;
        public BgmView()
        {
            this.InitializeComponent();
            // LogicParent links the music area back to this view; OnUninit clears it again.
            this.musicArea.LogicParent = this;
        }

        protected override void OnInit()
        {

        }

        protected override void OnUninit()
        {
            // Playback is stopped and the music area marked closed and detached before it is
            // disposed.
            this.topArea.Dispose();
            this.bottomArea.Dispose();
            this.musicArea.StopMusic();
            this.musicArea.IsClosed = true;
            this.musicArea.LogicParent = null;
            this.musicArea.Dispose();
        }

        /// <summary>
        /// ダイアログ読み込み
        /// </summary>
        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            this.topArea.MainLabelContent = StringLoader.GlobalStringLoader.GetString("M_BGM_STR_3");

            this.topArea.HTMLHelpContextID = HTMLHelpContextID.MIDAS31;
            // Labels depend on the state: selecting music in the wizard gets Back/Next texts, any
            // other state gets OK/Cancel texts.
            if (AppState.asSelectBGM == StateManager.CurrentState)
            {
                this.topArea.SubLabelContent = StringLoader.GlobalStringLoader.GetString("M_BGM_STR_4");
                this.bottomArea.BackButtonContent = StringLoader.GlobalStringLoader.GetString("M_BGM_STR_23");
                this.bottomArea.NextButtonContent = StringLoader.GlobalStringLoader.GetString("M_BGM_STR_24");
            }
            else
            {
                this.topArea.SubLabelContent = StringLoader.GlobalStringLoader.GetString("M_BGM_STR_4_1");
                this.bottomArea.OkButtonContent = StringLoader.GlobalStringLoader.GetString("M_BGM_STR_30");
                this.bottomArea.CancelButtonContent = StringLoader.GlobalStringLoader.GetString("M_BGM_STR_31");
            }
            PbCore.WndWaitHook.RegisteWindow(Window.GetWindow(this), TMP_KEY);
            this.bottomArea.WinKey = TMP_KEY;
            this.musicArea.WinKey = TMP_KEY;
        }

        /// <summary>
        /// 「Back」ボタンクリック時の処理
        /// </summary>
        private void OnBack(object sender, BottomAreaEventArgs e)
        {
            // If the music list has not finished loading, IsLoadRecommendedMusicEnd is set before
            // leaving the view.
            if (true != this.musicArea.IsLoaded)
            {
                this.musicArea.IsLoadRecommendedMusicEnd = true;
            }
            this.musicArea.StopMusic();
            // Returns to template selection without writing the music to the project.
            StateManager.SetState(AppState.asSelectTemplate);
        }

        private void OnNext(object sender, BottomAreaEventArgs e)
        {
            this.OnNextButton();
        }

        /// <summary>
        /// 「Next」ボタンクリック時の処理
        /// </summary>
        private void OnNextButton()
        {
            if (true != this.musicArea.IsLoaded)
            {
                // A wait cursor is shown while the music list has not finished loading.
                this.Cursor = Cursors.Wait;
                this.musicArea.IsLoadRecommendedMusicEnd = true;
            }

            Window w = Window.GetWindow(this);

            var dialog = w as TemplateAndBGMDlg;
            if (dialog != null)
            {
                dialog.IsCloseBySelf = true; // No need to cancel edit mode when close window.
            }

            this.musicArea.StopMusic();
            // Only a successful write moves on; on false the view stays in the current state.
            bool result = this.musicArea.SetCurrentMusicToProject();

            if (result == true)
            {
                PbProjectMgr.IsProjectChanged = true;
                ITemplate template = PbProjectMgr.CurrentProject.TemplateObject;
                PbCommandHelpFacade helper = PbFacadeManager.CreateHelperFacde();
                // Submits a template entry event with the template's movie file before moving on
                // to timeline creation.
                helper.SubmitEventTemplateEntry(24u, template.MovieFile);
                StateManager.SetState(AppState.asMakeTimeline);
            }
        }

        private void OnOk(object sender, BottomAreaEventArgs e)
        {
            this.OnOkButton();
        }

        /// <summary>
        /// 「OK」ボタンクリック時の処理
        /// </summary>
        private void OnOkButton()
        {
            if (true != this.musicArea.IsLoaded)
            {
                this.Cursor = Cursors.Wait;
                this.musicArea.IsLoadRecommendedMusicEnd = true;
            }

            Window w = Window.GetWindow(this);

            var dialog = w as TemplateAndBGMDlg;
            if (dialog != null)
            {
                dialog.IsCloseBySelf = true; // No need to cancel edit mode when close window.
            }

            this.musicArea.StopMusic();
            // OK applies changes only when the music or the bottom area's detail settings changed;
            // otherwise it just leaves the view.
            bool musicChanged = this.musicArea.CheckMusicChanged();
            if (musicChanged || this.bottomArea.IsDetailSettingChanged())
            {
                if (AppState.asUpdateBGM == StateManager.CurrentState)
                {
                    bool cancelDelTimeline = true;
                    // When music is being updated for an existing project, the user is asked
                    // whether the current timeline may be discarded; only Yes writes the music.
                    MessageBoxResult r = PbMessageBox.ShowIsOrNotDestroyTimeLine((IMessageBoxParent)Window.GetWindow(this),
                                                                                 out cancelDelTimeline);
                    if (MessageBoxResult.Yes == r)
                    {
                        bool result = this.musicArea.SetCurrentMusicToProject();
                        if (result == true)
                        {
                            PbProjectMgr.IsProjectChanged = true;
                            StateManager.SetState(AppState.asMakeTimeline);
                        }
                    }
                    else
                    {
                        // On any answer other than Yes the flag is cleared and the dialog is told
                        // the close is not its own, and the music is not written.
                        this.m_IsDetailSetChanged = false;
                        if (dialog != null)
                        {
                            dialog.IsCloseBySelf = false; // Cannel edit mode when close window.
                        }
                    }
                }
                else
                {
                    // In states other than asUpdateBGM the music is written without asking.
                    bool result = this.musicArea.SetCurrentMusicToProject();
                    if (result == true)
                    {
                        PbProjectMgr.IsProjectChanged = true;
                        StateManager.SetState(AppState.asMakeTimeline);
                    }
                }
            }
            else
            {
                // Nothing changed: an unloaded list has its empty item removed, then the app goes
                // to preview if a timeline can be made, otherwise an error is shown over the main
                // window.
                if (!musicArea.IsLoaded)
                {
                    musicArea.RemoveEmptyItem();
                }
                if (PbProjectMgr.IsMakeTimelineOK)
                {
                    StateManager.SetState(AppState.asPreview);
                }
                else
                {
                    ErrorCase.ShowErrorMessage(ErrorId.PB_E_GENERATE_TIMELINE_NO_FILE
                                               , Application.Current.MainWindow as IMessageBoxParent);
                }
            }
        }

        private void OnCancel(object sender, BottomAreaEventArgs e)
        {
            // Cancel drops the selection through SelectedMusicCanceled and returns to preview; the
            // project's music is not written.
            if (true != this.musicArea.IsLoaded)
            {
                this.musicArea.IsLoadRecommendedMusicEnd = true;
                this.musicArea.RemoveEmptyItem();
            }

            Window w = Window.GetWindow(this);

            var dialog = w as TemplateAndBGMDlg;
            if (dialog != null)
            {
                dialog.IsCloseBySelf = true; // No need to cancel edit mode when close window.
            }

            this.musicArea.StopMusic();
            this.musicArea.SelectedMusicCanceled();
            StateManager.SetState(AppState.asPreview);
        }

        private void OnDetailSetting(object sender, BottomAreaEventArgs e)
        {
            // Opening detail settings stops any music preview.
            this.musicArea.StopMusic();
        }

        void OnVolumeChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            this.musicArea.SetMusicPlayerVolume(e.NewValue);
        }

        public void OnDetailSetChanged(object sender, BottomAreaEventArgs args)
        {
            // Toggles the flag on each call: false becomes true, and true becomes false with an
            // early return.
            if (this.m_IsDetailSetChanged == true)
            {
                this.m_IsDetailSetChanged = false;
                return;
            }
            this.m_IsDetailSetChanged = true;
        }

        private void musicArea_BgmListAreaDoubleClick(object sender, EventArgs e)
        {
            // A double click acts as the state's confirming button, OK when updating and Next when
            // selecting; in other states it does nothing.
            if (AppState.asUpdateBGM == StateManager.CurrentState)
            {
                OnOkButton();
                return;
            }
            if (AppState.asSelectBGM == StateManager.CurrentState)
            {
                OnNextButton();
                return;
            }
        }

        private void musicArea_BgmListAreaSingleClick(object sender, EventArgs e)
        {
            // Only in asUpdateBGM with the OK button visible is OK re-evaluated: enabled when the
            // chosen music differs from the current one or detail settings changed, disabled
            // otherwise; IsTemplateOrBGMChanged mirrors only the music change.
            if (AppState.asUpdateBGM == StateManager.CurrentState)
            {
                bool musicChanged = this.musicArea.CheckMusicChanged();
                if (this.bottomArea.OKButton.Visibility == Visibility.Visible)
                {
                    
                    if (musicChanged)
                    {
                        this.bottomArea.IsTemplateOrBGMChanged = true;
                        this.bottomArea.OKButton.IsEnabled = true;
                    }
                    else
                    {
                        this.bottomArea.IsTemplateOrBGMChanged = false;
                        if (this.bottomArea.IsDetailSettingsChanged)
                        {
                            this.bottomArea.OKButton.IsEnabled = true;
                        }
                        else
                        {
                            this.bottomArea.OKButton.IsEnabled = false;
                        }
                    }
                }
            }
        }
    }
}
