/*
 * Code-behind for the template selection page. The category, list and bottom areas raise events
 * that are handled here. The Next, OK and double-click paths check that a template is listed and
 * its file exists, apply it through templateListArea.SetSelectedTemplate and
 * PbProjectMgr.SetTemplate, and record in BackGroundMusicListCollection.IsTemplateChaged whether
 * something changed. The view keeps the project aspect in m_MovieAspect. This lets a 3D category
 * switch the project to ThreeBySixRatio and later restore the earlier aspect. Every
 * StateManager.SetState call here is preceded by StopTemplateAreaWorking, and OnUninit disposes
 * all areas.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;


using Briradex.PoolBar.Area.BackgroundMusic;
using Briradex.PoolBar.Area.TemplateView;
using Briradex.PoolBar.Dialog.TemplateAndBGM;
using Briradex.PoolBar.State;
using StateManager = Briradex.PoolBar.State.StateManager;

using PbControls;
using PbCore;
using PbResource;
using Poolbar.DataSource.TemplateData;
using Sony.PELVOVAN.VMC.FrameUI;

namespace Briradex.PoolBar.View.TemplateView
{
    /// <summary>
    /// Interaction logic for TemplateView.xaml
    /// </summary>
    public partial class TemplateView : BaseView
    {
        /// <summary>
        /// This key selects the wait-cursor hook used by the Next path. Loaded also gives it to the
        /// bottom area as WinKey, so both use the same hook.
        /// </summary>
        private const string TMP_KEY = "M_TMP_KEY";
        private const double DEFAULT_VOLUME_VALUE = 0.5;

        /// <summary>
        /// This is the aspect restored when the user leaves a 3D category. It is taken from the
        /// project in the constructor and again in OnDetailRefresh.
        /// </summary>
        private AspectType m_MovieAspect = AspectType.FourByThreeRatio;
        
        /// <summary>
        /// Each OnDetailSetChanged call flips this flag, so two notifications in a row cancel out.
        /// The declined-OK branch resets it to false.
        /// </summary>
        private bool m_IsDetailSetChanged;

        /// <summary>
        /// Created by OnNextButton and set back to null by StopWaitCursor, so it is non-null only
        /// while a wait cursor is pending.
        /// </summary>
        private DispatcherTimer NextSetTimer = null;

        public TemplateView()
        {
            InitializeComponent();

            // The aspect is captured before any category handler can switch the project to
            // ThreeBySixRatio, so it holds the aspect the user chose.
            m_MovieAspect = PbProjectMgr.CurrentProject.Aspect;
            // set template view for Bottom area
            bottomArea.SetTemplateView(this);
        }

        #region TemplateCategoryArea

        /// <summary>
        /// @brief Category change event handling
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="args"></param>
        public void OnCategoryChange(object sender, TemplateCategoryAreaEventArgs args)
        {
            // The list area is refreshed first, so the OK-button state computed at the end
            // reflects the new category's items.
            templateListArea.TemplateCategoryChanged(args.SelectedCategoryIndex,args.Is3DTemplate);

            // If the captured aspect is already ThreeBySixRatio, the project aspect is never
            // switched. Example: with FourByThree captured, a 3D category sets the project to
            // ThreeBySix, and a later 2D category restores FourByThree.
            if (m_MovieAspect != AspectType.ThreeBySixRatio)
            {
                UpdateLabelInfo(args);
            }

            // The bottom area keeps its own copy of the 3D flag, which is updated on every
            // category change.
            if (args.Is3DTemplate)
            {
                bottomArea.IsCurrent3DTemplate = true;
            }
            else
            {
                bottomArea.IsCurrent3DTemplate = false;
            }
            ChangOKButtonEnableState();
        }

        public TemplateListItem GetCurrentSelectTemplate()
        {
            // This relies on the list area keeping TemplatePreviewListIndex valid for
            // TemplateDataCollection. It does no check of its own.
            return this.templateListArea.TemplateDataCollection[this.templateListArea.TemplatePreviewListIndex];
        }



        private void UpdateLabelInfo(TemplateCategoryAreaEventArgs args)
        {
            if (args.Is3DTemplate)
            {
                // The label is refreshed only when the aspect actually changes, so picking the
                // same kind of category again leaves it as it is.
                if (PbProjectMgr.CurrentProject.Aspect != AspectType.ThreeBySixRatio)
                {
                    PbProjectMgr.CurrentProject.Aspect = AspectType.ThreeBySixRatio;
                    UpdateLabelContent();
                }
            }
            else
            {
                if (AspectType.ThreeBySixRatio == PbProjectMgr.CurrentProject.Aspect)
                {
                    // Restores the aspect that was in force before the 3D switch.
                    PbProjectMgr.CurrentProject.Aspect = m_MovieAspect;
                    UpdateLabelContent();
                }
            }
        }

        #endregion

        #region bottomArea event

        public void OnNext(object sender, BottomAreaEventArgs args)
        {
            OnNextButton();
        }

        #endregion

        #region event handlings

        /// <summary>
        /// @brief Next button event handling
        /// </summary>
        private void OnNextButton()
        {
            // IsAwaysWait keeps the wait cursor showing until StopWaitCursor clears it.
            PbCore.WndWaitHook.GetWaitHook(TMP_KEY).IsAwaysWait = true;
            PbCore.WndWaitHook.GetWaitHook(TMP_KEY).ChangeWaitCursor(true);

            // The timer runs at ApplicationIdle priority, so its one tick comes no sooner than 500
            // ms later and only once the dispatcher is idle. As a result, the cursor stays on
            // through this handler and the work queued by the state change.
            NextSetTimer = new DispatcherTimer(DispatcherPriority.ApplicationIdle, this.Dispatcher);
            NextSetTimer.Interval = TimeSpan.FromMilliseconds(500);
            NextSetTimer.Tick += new EventHandler(StopWaitCursor);
            NextSetTimer.Start();

            bool isListValid = false;
            bool isFileExisted = false;
            isListValid = this.templateListArea.CheckTemplateListContainItem();
            isFileExisted = this.templateListArea.CheckTemplateFile();

            // Both checks must pass: the list must contain an item and the template file must
            // exist. Otherwise the unknown-error box is shown and the state does not change.
            if (isListValid && isFileExisted != false)
            {
                bool isTemplateChanged = this.templateListArea.CheckTemplateChanged();

                

                // The flag is set before moving on, so the background music step can tell whether
                // the template or detail settings differ from the current ones.
                if (isTemplateChanged || bottomArea.IsDetailSettingChanged())
                {
                    BackGroundMusicListCollection.IsTemplateChaged = true;
                }
                else
                {
                    BackGroundMusicListCollection.IsTemplateChaged = false;
                }
                this.templateListArea.SetSelectedTemplate();


                // If SetTemplate returns false, the view stays on this page. The timer still
                // clears the wait cursor.
                bool isTemplated = PbProjectMgr.SetTemplate();
                if (isTemplated)
                {
                    this.templateListArea.StopTemplateAreaWorking();
                    StateManager.SetState(AppState.asSelectBGM);
                }
            }
            else
            {
                PbMessageBox.ShowUnKnownErrorInfo(Window.GetWindow(this));
            }
        }

        /// <summary>
        /// Runs once per Next press. It stops the timer, unhooks it and sets it to null, so a later
        /// tick cannot repeat the work. It then releases the wait hook, if one exists.
        /// </summary>
        private void StopWaitCursor(object sender, EventArgs e)
        {
            if (null != NextSetTimer)
            {
                NextSetTimer.Stop();
                NextSetTimer.Tick -= new EventHandler(StopWaitCursor);
                NextSetTimer = null;
            }

            IWndWaitHook waitHook = PbCore.WndWaitHook.GetWaitHook(TMP_KEY);
            if (null != waitHook)
            {
                waitHook.IsAwaysWait = false;
                waitHook.ChangeWaitCursor(false);
            }
        }
        /// <summary>
        /// Detail Setting Area Change Event Handler
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="args"></param>
        public void OnDetailRefresh(object sender, BottomAreaEventArgs args)
        {
            // After detail settings change, the current project aspect becomes the new value to
            // restore when leaving 3D.
            m_MovieAspect = PbProjectMgr.CurrentProject.Aspect;
            UpdateLabelContent();
        }

        /// <summary>
        /// Only SixteenByNineRatio gets the second sub-label. FourByThree, ThreeBySix and any other
        /// aspect get the first.
        /// </summary>
        private void UpdateLabelContent()
        {
            if (PbProjectMgr.CurrentProject.Aspect == AspectType.SixteenByNineRatio)
            {
                topArea.SubLabelContent = StringLoader.GlobalStringLoader.GetString("M_TMP_STR_3_2");
            }
            else
            {
                topArea.SubLabelContent = StringLoader.GlobalStringLoader.GetString("M_TMP_STR_3_1");
            }
        }

        /// <summary>
        /// @brief OK button event handling
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="args"></param>
        public void OnOk(object sender, BottomAreaEventArgs args)
        {
            OnOkButton();
        }

        /// <summary>
        /// OK button event handing
        /// </summary>
        private void OnOkButton()
        {
            // The dialog is marked as closing by itself before any check runs. Only the branch
            // where the user declines sets this back to false.
            Window dialog = Window.GetWindow(this);
            TemplateAndBGMDlg tempDlg = dialog as TemplateAndBGMDlg;

            if (null != tempDlg)
            {
                tempDlg.IsCloseBySelf = true;
            }

            bool isListValid = false;
            bool isFileExisted = false;
            isListValid = this.templateListArea.CheckTemplateListContainItem();
            isFileExisted = this.templateListArea.CheckTemplateFile();

            if (isListValid && isFileExisted != false)
            {
                bool isTemplateChanged = this.templateListArea.CheckTemplateChanged();

                // If nothing changed, the project is left as it is and the page goes to preview.
                // Otherwise, applying the change needs the user to confirm that the timeline will
                // be discarded.
                if (isTemplateChanged || bottomArea.IsDetailSettingChanged())
                {
                    #region Ok dispose timeLine dialog



                    // The preview is muted while the confirmation box is open. Afterwards it is
                    // unmuted only if it was unmuted before.
                    bool menu_IsMuet = bottomArea.menubuttonwithchange.IsMuted;
                    if (false == menu_IsMuet)
                    {
                        bottomArea.menubuttonwithchange.IsMuted = true; 
                    }

                    bool isDecide = true;
                    if (System.Windows.MessageBoxResult.Yes == 
                        PbMessageBox.ShowIsOrNotDestroyTimeLine(Window.GetWindow(this), out isDecide))
                    {

                        // This overload receives whether the template itself changed, because the
                        // change may come from detail settings alone.
                        this.templateListArea.SetSelectedTemplate(isTemplateChanged);

                        bool isTemplated = PbProjectMgr.SetTemplate();
                        if (isTemplated)
                        {
                            this.templateListArea.StopTemplateAreaWorking();
                            if (false == menu_IsMuet)
                            {
                                bottomArea.menubuttonwithchange.IsMuted = false;
                            }

                            // After the template is applied, both the background music flag and
                            // the project-changed flag are set. An event carrying the code 24 and
                            // the template's movie file is submitted before moving to timeline
                            // creation.
                            BackGroundMusicListCollection.IsTemplateChaged = true;
                            PbProjectMgr.IsProjectChanged = true;

                            ITemplate afterUseThisTemplateEvent = PbProjectMgr.CurrentProject.TemplateObject;
                            PbFacadeManager.CreateHelperFacde().SubmitEventTemplateEntry(24, afterUseThisTemplateEvent.MovieFile);
                            StateManager.SetState(AppState.asMakeTimeline);

                        }
                    }
                    else
                    {
                        // The user declined, so nothing is applied. The preview sound and the
                        // detail flag are reset, and the dialog may again close by the usual
                        // route.
                        BackGroundMusicListCollection.IsTemplateChaged = false;
                        if (false == menu_IsMuet)
                        {
                            bottomArea.menubuttonwithchange.IsMuted = false;
                        }

                        this.m_IsDetailSetChanged = false;
                        if (null != tempDlg)
                        {
                            tempDlg.IsCloseBySelf = false;
                        }
                    }

                    #endregion Ok dispose timeLine dialog
                }
                else
                {
                    // Nothing changed, so the page goes straight to preview without calling
                    // SetTemplate.
                    BackGroundMusicListCollection.IsTemplateChaged = false;
                    this.templateListArea.StopTemplateAreaWorking();
                    StateManager.SetState(AppState.asPreview);
                }
            }
            else
            {
                PbMessageBox.ShowUnKnownErrorInfo(Window.GetWindow(this));
            }
        }

        /// <summary>
        /// @brief Cancel button event handling
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="args"></param>
        public void OnCancel(object sender, BottomAreaEventArgs args)
        {
            // Cancel skips all validation. It only marks the dialog as self-closing, stops the
            // list area and returns to preview.
            Window dialog = Window.GetWindow(this);
            TemplateAndBGMDlg tempDlg = dialog as TemplateAndBGMDlg;

            if (null != tempDlg)
            {
                tempDlg.IsCloseBySelf = true;
            }

            this.templateListArea.StopTemplateAreaWorking();
            StateManager.SetState(AppState.asPreview);
        }

        public void OnVolumnChanged(object sender, BottomAreaEventArgs args)
        {
            // The bottom area's value is divided by 100 to give the list area's volume; for
            // example, 50 becomes 0.5.
            this.templateListArea.ChangePreviewVolume(args.IsMute, args.IsValueChanged, args.NewValue / 100.0);
        }

        public void OnDetailSetChanged(object sender, BottomAreaEventArgs args)
        {
            if (m_IsDetailSetChanged)
            {
                m_IsDetailSetChanged = false;
                return;
            }

            m_IsDetailSetChanged = true;
        }


        #endregion


        /// <summary>
        /// Template View Loaded
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void templateView_Loaded(object sender, RoutedEventArgs e)
        {
            // Fills the fixed labels from localized strings. The sub-label follows the same aspect
            // rule as UpdateLabelContent.
            this.bottomArea.OkButtonContent = StringLoader.GlobalStringLoader.GetString("M_TMP_STR_20");
            this.bottomArea.CancelButtonContent = StringLoader.GlobalStringLoader.GetString("M_TMP_STR_21");

            this.bottomArea.NextButtonContent = StringLoader.GlobalStringLoader.GetString("M_TMP_STR_12");

            this.topArea.MainLabelContent = StringLoader.GlobalStringLoader.GetString("M_TMP_STR_3");
            
            if (PbProjectMgr.CurrentProject.Aspect == AspectType.SixteenByNineRatio)
            {
                this.topArea.SubLabelContent = StringLoader.GlobalStringLoader.GetString("M_TMP_STR_3_2");
            }
            else
            {
                this.topArea.SubLabelContent = StringLoader.GlobalStringLoader.GetString("M_TMP_STR_3_1");
            }
            this.topArea.HTMLHelpContextID = HTMLHelpContextID.SelectTemplatePage;
            this.bottomArea.WinKey = TMP_KEY;
        }

        protected override void OnInit()
        {
            // nothing to do
        }

        /// <summary>
        /// Teardown order: list area work is stopped before any area is disposed, and VolumeEvent
        /// is unhooked before the bottom area is disposed. Content and the grid children are
        /// cleared last.
        /// </summary>
        protected override void OnUninit()
        {
            // Dispose
            this.topArea.Dispose();
            this.templateListArea.StopTemplateAreaWorking();
            this.bottomArea.VolumeEvent -= new PBottomAreaHandler(OnVolumnChanged);
            this.bottomArea.Dispose();
            this.templateListArea.Dispose();
            this.categoryListArea.Dispose();
            Content = null;
            ContentGrid.Children.Clear();
        }

        private void templateListArea_TemplateListDoubleClick(object sender, EventArgs e)
        {
            // A double-click acts as OK when updating a template and as Next when selecting one.
            // In any other state it does nothing.
            if (AppState.asUpdateTemplate == StateManager.CurrentState)
            {
                OnOkButton();
            }
            else if (AppState.asSelectTemplate == StateManager.CurrentState)
            {
                OnNextButton();
            }
        }

        private void templateListArea_TemplateListSingleClick(object sender, EventArgs e)
        {
            ChangOKButtonEnableState();
        }

        /// <summary>
        /// Does nothing until the list area has loaded and the OK button is visible. The button is
        /// enabled when the template changed or the bottom area reports changed detail settings,
        /// and IsTemplateOrBGMChanged follows the template change alone.
        /// </summary>
        private void ChangOKButtonEnableState()
        {
            if (this.templateListArea.IsTemplateAreaLoaded)
            {
                bool isTemplateChanged = this.templateListArea.CheckTemplateChanged();

                if (Visibility.Visible == bottomArea.OKButton.Visibility)
                {
                    if (isTemplateChanged)
                    {
                        bottomArea.IsTemplateOrBGMChanged = true;
                        bottomArea.OKButton.IsEnabled = true;
                    }
                    else
                    {
                        bottomArea.IsTemplateOrBGMChanged = false;
                        if (bottomArea.IsDetailSettingsChanged)
                        {
                            bottomArea.OKButton.IsEnabled = true;
                        }
                        else
                        {
                            bottomArea.OKButton.IsEnabled = false;
                        }
                    }
                }
            }
        }
    }
}
