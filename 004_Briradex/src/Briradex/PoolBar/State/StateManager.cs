/*
 * Tracks the application's current and previous AppState as static fields and moves the user
 * interface between states. Each two- or three-argument SetState call raises the cancelable
 * StateChanging notification first, then swaps Application.Current.MainWindow to a dialog built by
 * GetWindowByAppState, optionally closes the old one, and raises StateChange. The one-argument
 * SetState instead drives a single MainFrame window, creating it on first use and later asking its
 * own state manager to move between stages. FollowFrameState copies the frame's stage back into
 * the current state, and isClosedByStateManager lets dialogs tell whether their closing came from
 * a state change.
 */
namespace Briradex.PoolBar.State
{
    using System;
    using System.Windows;
    using PbCore;

    /// <summary>
    /// 状態変更のイベント情報
    /// </summary>
    public class StateChangeEventArgs : EventArgs
    {
        /// <summary>
        /// Both states start as asUnknown and Cancel as false, so a StateChanging handler that
        /// leaves Cancel alone lets the change go ahead.
        /// </summary>
        public StateChangeEventArgs()
        {
            OldState = AppState.asUnknown;
            NewState = AppState.asUnknown;
            Cancel = false;
        }
        public AppState OldState { get; set; }
        public AppState NewState { get; set; }
        /// <summary>
        /// Set to true by a StateChanging handler to stop SetState before it changes currentState
        /// or any window; PreviousState has already been overwritten by then.
        /// </summary>
        public bool Cancel { get; set; }
    }

    /// <summary>
    /// アプリケーションの状態マネージャクラス
    /// </summary>
    class StateManager
    {
        // 定義
        public static EventHandler<StateChangeEventArgs> StateChange;
        /// <summary>
        /// Static delegate fields rather than events: StateChanging runs before a change and may
        /// cancel it, StateChange runs after it; both are invoked with a null sender.
        /// </summary>
        public static EventHandler<StateChangeEventArgs> StateChanging;

        // 実装
        static Sony.PELVOVAN.VMC.FrameUI.MainFrame mf = null;
        /// <summary>
        /// currentState starts as asUnknown; mf (the MainFrame) stays null until the one-argument
        /// SetState first runs, and is then reused for every later call.
        /// </summary>
        static AppState currentState = AppState.asUnknown;
        /// <summary>
        /// Overwritten with currentState at the start of each two- or three-argument SetState call,
        /// even when the change is then cancelled.
        /// </summary>
        static AppState m_previousState = AppState.asUnknown;
        /// <summary>
        /// The private constructor prevents instances; everything here is used through static
        /// members.
        /// </summary>
        private StateManager() { }
        /// <summary>
        /// Runs once, before the first use of any static member, so state filters are installed
        /// before the first transition; the asQuit branch of SetState uninstalls them.
        /// </summary>
        static StateManager()
        {
            Briradex.PoolBar.State.StateFilters.StateFilterManager.InstallStateFilters();
        }

        /// <summary>
        /// 現在の作成状態を取得する
        /// </summary>
        public static AppState CurrentState
        {
            get { return currentState; }
            // Assigning here changes the state without raising events or touching any window.
            set { currentState = value; }
        }

        /// <summary>
        /// Not touched by FollowFrameState or by the one-argument SetState, so after frame-driven
        /// changes it still holds the state from before the last two- or three-argument SetState
        /// call.
        /// </summary>
        public static AppState PreviousState
        {
            get { return m_previousState; }
            set { m_previousState = value; }
        }

        /// <summary>
        /// 作成状態を変更する
        /// </summary>
        /// <param name="nextState"></param>
        /// <param name="bClosePreviousWindow"></param>
        public static void SetState(AppState nextState, bool bClosePreviousWindow)
        {
            // Kept in a local so both notifications report the state as it was before this call,
            // even after currentState is updated further down.
            AppState previousState = currentState;

            m_previousState = currentState;

            //状態変更開始時にイベントを通知する
            bool isCancel = OnStateChanging(previousState, nextState);
            // On cancel, currentState and the windows stay as they were.
            if(isCancel)
            {
                return;
            }

            //アプリケーションを終了させる
            if(AppState.asQuit == nextState)
            {
                Briradex.PoolBar.State.StateFilters.StateFilterManager.UnInstallStateFilters();
                // Shutdown is only called when a WPF Application exists; the filters are removed
                // either way.
                if(Application.Current != null)
                {
                    Application.Current.Shutdown();
                }
                // Returning here means asQuit never becomes currentState and StateChange is not
                // raised.
                return;
            }

            //ウィンドウを切り替える
            if(nextState != currentState)
            {
                //メインウィンドウ
                Window prevMainWindow = Application.Current.MainWindow;

                //新しく生成するウィンドウの生成
                Window newWindow = GetWindowByAppState(nextState);

                //タイムライン作成ウィンドウ
                if (AppState.asMakeTimeline == nextState)
                {
                    Briradex.PoolBar.Dialog.MakeTimelineProgress makeTimeline =
                        newWindow as Briradex.PoolBar.Dialog.MakeTimelineProgress;

                    // If the progress window reports that the timeline was not made, it is closed,
                    // the project flag is cleared and the method returns before currentState
                    // changes, so the previous main window stays in place.
                    if ((makeTimeline != null) && makeTimeline.IsMakeTimelineOK == false)
                    {
                        makeTimeline.Close();

                        PbCore.PbProjectMgr.IsMakeTimelineOK = false;
                        return;
                    }

                    // Also reached when newWindow is not a MakeTimelineProgress, for example when
                    // GetWindowByAppState returned null.
                    PbCore.PbProjectMgr.IsMakeTimelineOK = true;
                }

                // Updated before the old window is closed, so isClosedByStateManager already sees
                // the new state; for example, moving from asMaterial to asPreview lets the closing
                // MaterialDlg get true.
                currentState = nextState;
                // newWindow is null for asLoadProject, and for a template or BGM state while a
                // TemplateAndBGMDlg is already the main window; the state then changes and
                // StateChange fires without any window swap, e.g. asSelectTemplate to asSelectBGM
                // keeps the same dialog.
                if (newWindow != null)
                {
                    //起動時にプロジェクトを開く場合
                    //もしくはタイムラインを生成する場合のみ、画面中心に表示
                    if ((AppState.asLoadProject == nextState) || (AppState.asMakeTimeline == nextState))
                    {
                        newWindow.WindowStartupLocation = WindowStartupLocation.CenterScreen;

                        // Only projects that have been saved before are marked as changed, using
                        // the new window's handle.
                        if (nextState == AppState.asMakeTimeline && !PbProjectMgr.IsNeverSaved)
                        {
                            PbProjectMgr.SetProjectChanged(WindowHandleGetter.GetWindowHandle(newWindow));
                        }
                    }
                    //メインウィンドウをセットする
                    Application.Current.MainWindow = newWindow;

                    //表示中をクローズする
                    if (prevMainWindow != null)
                    {
                        // With false, the old window stays open but is no longer
                        // Application.Current.MainWindow.
                        if (bClosePreviousWindow == true)
                        {
                            //すでに表示されているウィンドウを非表示にする
                            PbProjectMgr.DettachPowerManageWindow(WindowHandleGetter.GetWindowHandle(prevMainWindow));
                            // The old handle is detached from power management before closing,
                            // matching SetPowerManageWindow for the new window below.
                            prevMainWindow.Close();
                        }
                    }
                    if (nextState == AppState.asMakeTimeline)
                    {
                        Briradex.PoolBar.Dialog.MakeTimelineProgress makeTimeline =
                            newWindow as Briradex.PoolBar.Dialog.MakeTimelineProgress;
                        // The progress window is shown only if it has not already closed itself.
                        if (makeTimeline != null && makeTimeline.IsColsed == false)
                        {
                            //最後に新しいウィンドウ表示
                            Application.Current.MainWindow.Show();
                        }
                    }
                    else
                    {
                        //最後に新しいウィンドウ表示
                        Application.Current.MainWindow.Show();
                        Application.Current.MainWindow.Activate();
                        // While a quit command is running, returning from a template or BGM update
                        // into preview closes the freshly shown preview straight away.
                        if (PbProjectMgr.IsExecuteQuitCommand == true)
                        {
                            if ((AppState.asUpdateTemplate == m_previousState) || (AppState.asUpdateBGM == m_previousState))
                            {
                                if (AppState.asPreview == nextState)
                                {
                                    Application.Current.MainWindow.Close();
                                }
                            }
                        }
                    }

                    // The new window's handle becomes the one registered for power management.
                    PbCore.PbProjectMgr.SetPowerManageWindow(WindowHandleGetter.GetWindowHandle(newWindow));
                }

                //状態変更時にイベントを通知する
                OnStateChange(previousState, nextState);
            }
            else
            {
                // A repeated call for the current state does nothing more, except for asSelectBGM,
                // which raises StateChange again with asSelectBGM as both old and new state.
                if (nextState == AppState.asSelectBGM)
                {
                    //再生バーを音楽に変更して一時停止モードにする
                    //音楽変更時にバーを変更する
                    OnStateChange(previousState, nextState);
                }
            }
        }

        /// <summary>
        /// 作成状態を変更する
        /// </summary>
        /// <param name="nextState"></param>
        /// <param name="bClosePreviousWindow"></param>
        public static void SetState(AppState nextState, bool bClosePreviousWindow, bool bReturn)
        {
            // Same sequence as the two-argument overload, plus the bReturn path, which returns to
            // the preview instead of staying on the requested state.
            AppState previousState = currentState;

            m_previousState = currentState;

            //状態変更開始時にイベントを通知する
            bool isCancel = OnStateChanging(previousState, nextState);
            if (isCancel)
            {
                return;
            }

            // The MainFrame is the preview window and stays (closing it would end the program):
            // coming back out of 3D its player goes to 2D at once and the window is restored.
            if (bReturn && null != mf)
            {
                PbProjectMgr.PLAY_STATUS_STOCK.isSetTo2D = false;
                PbProjectMgr.PLAY_STATUS_STOCK.ps = PlayStatus.Nothing;
                PbProjectMgr.ChangePreview2D3DMode(false, IntPtr.Zero);
                mf.WindowState = WindowState.Normal;
                // nextState is not used on this path: the frame is moved to its Preview stage
                // through the one-argument overload, although StateChanging has already been
                // raised with nextState.
                SetState(AppState.asPreview);
                return;
            }

            //アプリケーションを終了させる
            if (AppState.asQuit == nextState)
            {
                Briradex.PoolBar.State.StateFilters.StateFilterManager.UnInstallStateFilters();
                Application.Current.Shutdown();
                return;
            }

            //ウィンドウを切り替える
            if (nextState != currentState)
            {
                //メインウィンドウ
                Window prevMainWindow = Application.Current.MainWindow;

                //新しく生成するウィンドウの生成
                Window newWindow = GetWindowByAppState(nextState);

                //タイムライン作成ウィンドウ
                if (AppState.asMakeTimeline == nextState)
                {
                    Briradex.PoolBar.Dialog.MakeTimelineProgress makeTimeline =
                        newWindow as Briradex.PoolBar.Dialog.MakeTimelineProgress;

                    if ((makeTimeline != null) && makeTimeline.IsMakeTimelineOK == false)
                    {
                        makeTimeline.Close();

                        PbCore.PbProjectMgr.IsMakeTimelineOK = false;

                        return;
                    }

                    PbCore.PbProjectMgr.IsMakeTimelineOK = true;
                }


                currentState = nextState;

                if (newWindow != null)
                {
                    //起動時にプロジェクトを開く場合
                    //もしくはタイムラインを生成する場合のみ、画面中心に表示
                    if ((AppState.asLoadProject == nextState) || (AppState.asMakeTimeline == nextState))
                    {
                        newWindow.WindowStartupLocation = WindowStartupLocation.CenterScreen;

                        if (nextState == AppState.asMakeTimeline && !PbProjectMgr.IsNeverSaved)
                        {
                            PbProjectMgr.SetProjectChanged(WindowHandleGetter.GetWindowHandle(newWindow));
                        }
                    }
                    //メインウィンドウをセットする
                    Application.Current.MainWindow = newWindow;

                    //表示中をクローズする
                    if (prevMainWindow != null)
                    {
                        if (bClosePreviousWindow == true)
                        {
                            //すでに表示されているウィンドウを非表示にする
                            PbProjectMgr.DettachPowerManageWindow(WindowHandleGetter.GetWindowHandle(prevMainWindow));
                            prevMainWindow.Close();
                        }
                    }
                    // Without a MainFrame, returning replaces the new window with a fresh
                    // PreviewDlg as main window and forces currentState to asPreview; newWindow is
                    // left unshown and SetPowerManageWindow is skipped.
                    if (bReturn == true)
                    {
                        Briradex.PoolBar.Dialog.Preview.PreviewDlg pd = new Briradex.PoolBar.Dialog.Preview.PreviewDlg();

                        if (pd != null)
                        {
                            pd.JudgeDefaultPreviewState(true);
                        }

                        currentState = AppState.asPreview;
                        Application.Current.MainWindow = pd;
                        Application.Current.MainWindow.Show();
                        Application.Current.MainWindow.Activate();

                        // The stored play status decides whether the preview reopens full screen
                        // or in a normal window.
                        if ((PbCore.PbProjectMgr.PLAY_STATUS_STOCK.isFullScreen) && (pd != null))
                        {
                            pd.ShowFullScreenPreview();
                        }
                        else
                        {
                            Application.Current.MainWindow.WindowState = WindowState.Normal;
                        }

                        // The arguments are passed in swapped order: a return requested with
                        // nextState asMaterial while in asPreview reports OldState asMaterial and
                        // NewState asPreview.
                        OnStateChange(nextState, previousState);
                        return;
                    }
                    if (nextState == AppState.asMakeTimeline)
                    {
                        Briradex.PoolBar.Dialog.MakeTimelineProgress makeTimeline =
                            newWindow as Briradex.PoolBar.Dialog.MakeTimelineProgress;
                        if (makeTimeline != null && makeTimeline.IsColsed == false)
                        {
                            //最後に新しいウィンドウ表示
                            Application.Current.MainWindow.Show();
                        }
                    }
                    else
                    {
                        //最後に新しいウィンドウ表示
                        Application.Current.MainWindow.Show();
                        Application.Current.MainWindow.Activate();
                        if (PbProjectMgr.IsExecuteQuitCommand == true)
                        {
                            if ((AppState.asUpdateTemplate == m_previousState) || (AppState.asUpdateBGM == m_previousState))
                            {
                                if (AppState.asPreview == nextState)
                                {
                                    Application.Current.MainWindow.Close();
                                }
                            }
                        }
                    }

                    PbCore.PbProjectMgr.SetPowerManageWindow(WindowHandleGetter.GetWindowHandle(newWindow));
                }

                //状態変更時にイベントを通知する
                OnStateChange(previousState, nextState);
            }
            else
            {
                if (nextState == AppState.asSelectBGM)
                {
                    //再生バーを音楽に変更して一時停止モードにする
                    //音楽変更時にバーを変更する
                    OnStateChange(previousState, nextState);
                }
            }
        }

        /// <summary>
        /// 状態変更開始時のイベント通知処理
        /// </summary>
        /// <param name="prevState"></param>
        /// <param name="nextState"></param>
        static bool OnStateChanging(AppState prevState, AppState nextState)
        {
            // Every handler of the multicast delegate gets the same args object, so the result is
            // the Cancel value the last handler left; a later handler can clear a cancel set by an
            // earlier one.
            if (null != StateChanging)
            {
                StateChangeEventArgs sceArg = new StateChangeEventArgs();
                sceArg.OldState = prevState;
                sceArg.NewState = nextState;
                StateChanging(null, sceArg);
                return sceArg.Cancel;
            }
            // With no subscribers, a change is never cancelled.
            return false;
        }

        /// <summary>
        /// 状態変更完了時のイベント通知処理
        /// </summary>
        /// <param name="prevState"></param>
        /// <param name="nextState"></param>
        static void OnStateChange(AppState prevState, AppState nextState)
        {
            if (null != StateChange)
            {
                StateChangeEventArgs sceArg = new StateChangeEventArgs();
                sceArg.OldState = prevState;
                sceArg.NewState = nextState;
                // Raised after the windows have been switched, with a fresh args object whose
                // Cancel is ignored.
                StateChange(null, sceArg); ;
            }
        }

        /// <summary>
        /// A changed project is offered for saving when the main window closes.
        /// </summary>
        private static void OnClosingMainFrame(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // The interpreter is null when the current app's command receiver is some other type;
            // nothing is offered for saving then.
            Briradex.PoolBar.App.CommandInterpreter interpreter = PbApplication.AppManager.CurrentApp.CommandReceiver as Briradex.PoolBar.App.CommandInterpreter;
            // Skipped when another Closing handler has already cancelled the close.
            if (!e.Cancel && null != interpreter)
            {
                interpreter.ClosingWindowHandler(e);
            }
        }

        /// <summary>
        /// Follows the stage the MainFrame shows, so the command line sees it as its state: the
        /// project list counts as the start (asUnknown), the editor as the preview.
        /// </summary>
        public static void FollowFrameState(Sony.PELVOVAN.VMC.FrameUI.StateEnum state)
        {
            // Only currentState is set; PreviousState is left alone and no notification is raised.
            // For example, the Edit stage maps to asPreview, and Begin or any unlisted stage maps
            // to asUnknown.
            switch (state)
            {
                case Sony.PELVOVAN.VMC.FrameUI.StateEnum.Material: currentState = AppState.asMaterial; break;
                case Sony.PELVOVAN.VMC.FrameUI.StateEnum.Template: currentState = AppState.asSelectTemplate; break;
                case Sony.PELVOVAN.VMC.FrameUI.StateEnum.BGM: currentState = AppState.asSelectBGM; break;
                case Sony.PELVOVAN.VMC.FrameUI.StateEnum.Preview:
                case Sony.PELVOVAN.VMC.FrameUI.StateEnum.Edit: currentState = AppState.asPreview; break;
                default: currentState = AppState.asUnknown; break;
            }
        }

        /// <summary>
        /// 作成状態を変更する
        /// MainFrame へ遷移する
        /// </summary>
        /// <param name="nextState"></param>
        public static void SetState(AppState nextState)
        {
            // States not listed in the switch fall back to Begin, the same as asLoadProject. The
            // Preview stage makes the timeline when it has none.
            Sony.PELVOVAN.VMC.FrameUI.StateEnum toState = Sony.PELVOVAN.VMC.FrameUI.StateEnum.Begin;
            // Update states share a stage with their select states: asUpdateTemplate maps to
            // Template and asUpdateBGM to BGM, so the frame does not tell them apart.
            switch(nextState)
            {
                case AppState.asMakeTimeline:
                case AppState.asPreview:
                    toState = Sony.PELVOVAN.VMC.FrameUI.StateEnum.Preview;
                    break;
                case AppState.asLoadProject:
                    toState = Sony.PELVOVAN.VMC.FrameUI.StateEnum.Begin;
                    break;
                case AppState.asMaterial:
                    toState = Sony.PELVOVAN.VMC.FrameUI.StateEnum.Material;
                    break;
                case AppState.asSelectBGM:
                case AppState.asUpdateBGM:
                    toState = Sony.PELVOVAN.VMC.FrameUI.StateEnum.BGM;
                    break;
                case AppState.asSelectTemplate:
                case AppState.asUpdateTemplate:
                    toState = Sony.PELVOVAN.VMC.FrameUI.StateEnum.Template;
                    break;
            }

            // On first use the frame becomes the main window, gets the save-on-close handler and
            // receives its starting stage before Show, with animations turned off.
            if(null == mf)
            {
                mf = new Sony.PELVOVAN.VMC.FrameUI.MainFrame();
                Application.Current.MainWindow = mf;
                mf.Closing += OnClosingMainFrame;

                mf.StartState = toState;

                AnimationManager.Instance.IsShowAnimation = false;
                mf.Show();
                mf.Activate();

            }
            else if (null == mf.StateMgr)
            {
                // The frame has not loaded yet (its state manager is made then): it starts in
                // the new state.
                mf.StartState = toState;
            }
            else
            {
                // When the frame is already at that stage it is only re-shown and activated. No
                // branch of this overload changes currentState or raises StateChanging or
                // StateChange.
                if(toState == mf.StateMgr.State)
                {
                    mf.Show(); mf.Activate();
                }
                else
                {
                    mf.StateMgr.ToState(toState);
                    mf.Activate();
                }
            }

        }

        /// <summary>
        /// 外部から指定された状態と、内部的にこのクラスのみが知っている
        /// 各種コンテンツ管理ウィンドウを結びつける
        /// </summary>
        /// <param name="state"></param>
        /// <returns></returns>
        static Window GetWindowByAppState(AppState state)
        {
            // Each window created here gets the Activated handler that brings child popups to the
            // front. The method returns null for asLoadProject, for unlisted states, and for the
            // template and BGM states while their dialog is already the main window.
            Window window = null;

            switch (state)
            {
                // 素材管理
                case AppState.asMaterial:
                    window = new Briradex.PoolBar.Dialog.Material.MaterialDlg();
                    break;

                // 音楽設定
                case AppState.asSelectTemplate:
                case AppState.asUpdateTemplate:
                case AppState.asSelectBGM:
                case AppState.asUpdateBGM:
                    // Reusing the dialog lets switching among the four template and BGM states
                    // happen inside one window, without closing and reopening it.
                    if (!(Application.Current.MainWindow is Briradex.PoolBar.Dialog.TemplateAndBGM.TemplateAndBGMDlg))
                    {
                        window = new Briradex.PoolBar.Dialog.TemplateAndBGM.TemplateAndBGMDlg();
                    }
                    else
                    {
                        window = null;
                    }
                    break;

                // プレビュー
                case AppState.asPreview:
                    window = new Briradex.PoolBar.Dialog.Preview.PreviewDlg();
                    break;

                // プロジェクトファイル読み込み
                case AppState.asLoadProject:
                    PbApplication.AppManager.CurrentApp.WindowWithProgressBar = window;
                    break;

                // タイムライン作成ウィンドウ表示
                case AppState.asMakeTimeline:
                    // Any existing timeline is torn down first: the old source collection is
                    // cleared, image attaching is stopped and the timeline is destroyed; this
                    // happens only when a current project with a timeline exists.
                    if (PbProjectMgr.CurrentProject != null
                        && PbProjectMgr.CurrentProject.TimelineObject != null)
                    {
                        PbSourceMgr.ClearOldCollection();

                        PbSourceMgr.StopAttachImage();

                        PbProjectMgr.DestroyTimeline();
                    }

                    // Priorities, template and audio are set on the project before the progress
                    // window is created. CurrentProject must not be null here, since BadShot is
                    // read from it without a check.
                    PbProjectMgr.IsLoadingProjectHasTimeline = false;

                    PbCore.PbMaterialMgr.SaveAllPriority();
                    PbCore.PbProjectMgr.SetTemplate();
                    PbCore.PbProjectMgr.AddAudio(false);
                    // When BadShot is set, it is replaced by the result of CheckSkill for
                    // SkSubtitle.
                    if(PbProjectMgr.CurrentProject.BadShot)
                    {
                        PbProjectMgr.CurrentProject.BadShot = 
                            PbControls.SamuraiSkillChecker.CheckSkill(PbControls.SamuraiElementEnum.SkSubtitle);
                    }
                    // The progress window is registered as the app's window with a progress bar,
                    // and a SettingComplete behavior event is submitted.
                    window = new Briradex.PoolBar.Dialog.MakeTimelineProgress();
                    PbApplication.AppManager.CurrentApp.WindowWithProgressBar = window;
                    PbCore.PbFacadeManager.CreateHelperFacde().SubmitEventEntry((uint)PbUserBehavior.BehaviorIdCheckUtil.BehaviorEventId.VMCEvent.SettingComplete);
                    break;
                default:
                    window = null;
                    break;
            }

            if (window != null)
            {
                // Attached only to new windows, so a reused or null window gets no second handler
                // from here.
                window.Activated += new EventHandler(newWindow_ActivatedEventHandler);
            }

            return window;
        }

        static void newWindow_ActivatedEventHandler(object sender, EventArgs e)
        {
            Window window = sender as Window;
            if (window != null)
            {
                IntPtr hwnd = WindowHandleGetter.GetWindowHandle(window);

                // Walks down the chain of child popups: while the current handle has a child
                // window showing, it moves to PopupHwnd and brings that popup to the front; a zero
                // PopupHwnd ends the walk.
                while (PbProjectMgr.isHasChildWindowShowing(hwnd))
                {
                    hwnd = PbProjectMgr.PopupHwnd;
                    if (hwnd == IntPtr.Zero) break;
                    ForegroundSetter.ActiveForeWindow(hwnd);
                }
            }
        }

        /// <summary>
        /// 状態遷移により、まさしく閉じられた事を示すメソッド
        /// </summary>
        /// <param name="window"></param>
        /// <returns></returns>
        public static bool isClosedByStateManager(Window window)
        {
            // Returns true when the dialog's type no longer matches the current state. For
            // example, a MaterialDlg while in asPreview gives true, a PreviewDlg while in
            // asPreview gives false, and null or any other window type gives false.
            bool ret = false;

            if (window != null)
            {
                if ((window is Briradex.PoolBar.Dialog.Material.MaterialDlg) &&
                    (AppState.asMaterial != CurrentState))
                {
                    ret = true;
                }
                else if (window is Briradex.PoolBar.Dialog.TemplateAndBGM.TemplateAndBGMDlg)
                {
                    // A TemplateAndBGMDlg counts as closed by a transition only for these three
                    // states; in asLoadProject, for example, the result stays false.
                    if ((AppState.asMakeTimeline == currentState) ||
                        (AppState.asPreview == currentState) ||
                        (AppState.asMaterial == CurrentState))
                    {
                        ret = true;
                    }
                }
                else if ((window is Briradex.PoolBar.Dialog.Preview.PreviewDlg) &&
                    (AppState.asPreview != CurrentState))
                {
                    ret = true;
                }
            }

            return ret;
        }

    }
}
