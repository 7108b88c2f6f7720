/*
 * Runs a full-screen preview window that borrows parts of the owner PreviewStatePage's UI. The
 * constructor moves the owner's play-state grid, menu area and export button into this window's
 * own rows, and ReleaseLayoutElements moves them back when the window closes. A
 * PbFullScreenDisplayMgr raises ShowPlayArea and HidePlayArea; these run height storyboards on
 * bottomPart and switch the cursor on or off. When a 3D player can be used, Loaded switches the
 * engine to 3D, either at once or after a timed exit message fades. In that mode any key or click
 * closes the window, and Closed switches back to 2D. The global
 * PbProjectMgr.IsPreview2D3DModeChanging flag keeps the close handlers from running Close more
 * than once.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Controls.Primitives;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Threading;
using PbCore;
using Briradex.PoolBar.Area.Preview;
using Briradex.PoolBar.State;
using PbControls;
using Briradex.PoolBar.Area;
using PbAreas;
using PbResource;

namespace Briradex.PoolBar.Dialog.Preview
{
    /// <summary>
    /// Interaction logic for FullScreenMaskWindow.xaml
    /// </summary>
    public partial class FullScreenMaskWindow : Window
    {
        #region 内部常量
        private const int MOUSE_INTERVAL_TIME = 1500; // 鼠标停止移动的间隔时间（毫秒）
        /// <summary>
        /// Duration of both bottomPart height storyboards built in SetPlayControlAnimation: 0.25 s
        /// to go from 0 to 170 or back.
        /// </summary>
        private const double ANIMATION_TIME_ONE = 0.25d; // FrequentPlayArea动画全部伸展或缩小需要的时间（单位：秒）
        /// <summary>
        /// Duration of the message-area fade built in InitMessageFadeoutAnimation, with opacity
        /// going from 1 to 0 over 0.5 s.
        /// </summary>
        private const double ANIMATION_FADEOUT_TIME = 0.5d; // 动画全部伸展或缩小需要的时间（单位：秒）
        private const int TOP_ROW_HEIGHT = 41; // TopRow行高度
        /// <summary>
        /// Full height of bottomPart. The show storyboard animates to this value and the hide
        /// storyboard starts from it.
        /// </summary>
        private const int BOTTOM_ROW_HEIGHT = 170; // BottomRow行高度
        /// <summary>
        /// Seconds that m_EndCloseTimer waits after a 3D preview ends before EndCloseTimerTick
        /// closes the window.
        /// </summary>
        private const int END_EXIT_TIMER_INTERVAL = 2; // 预览结束，停留两秒退出全屏预览（秒）
        /// <summary>
        /// Seconds between the re-activation attempts made by _timer.
        /// </summary>
        private const int ACTIVE_WND_TIMER_INTERVAL = 1; // 激活全屏预览窗口的间隔时间（秒）
        private const double NUM_TWO = 2.0; // 除数2
        /// <summary>
        /// Milliseconds that the 3D exit message stays fully visible before its fade starts; the
        /// WinForms timer takes its interval in milliseconds.
        /// </summary>
        private const int EXIT_INFO_INTERVAL_TIME = 1500;
        #endregion
        #region 音量改的内部常量
        /// <summary>
        /// Flags for SetStatus: 0 shows Play and hides Pause (the paused look), 1 shows Pause and
        /// hides Play (the playing look).
        /// </summary>
        private const long BUTTON_VISIBILE = 0;
        private const long BUTTON_HIDDENT = 1;
        /// <summary>
        /// Step used by the volume shortcuts: one press of F10 or Ctrl+Up moves VolumeSlider.Value
        /// from 50 to 55, and F9 or Ctrl+Down moves it back to 50.
        /// </summary>
        private const double VOLUME_SMALL_CHANGE = 5.0d;
        private const double VOLUME_MAX_VALUE = 100.0d;
        private const double VOLUME_MIN_VALUE = 0.0d;
        #endregion
        #region 快捷键定义
        /// <summary>
        /// The commands are static and shared by every instance, but each window adds its own
        /// CommandBindings and InputBindings for them.
        /// </summary>
        private static RoutedCommand m_PlayRoutedCommand = new RoutedCommand();
        private static RoutedCommand m_muteRoutedCommand = new RoutedCommand();
        private static RoutedCommand m_volumeUpRoutedCommand = new RoutedCommand();
        private static RoutedCommand m_volumeDownRoutedCommand = new RoutedCommand();
        #endregion

        #region 数据成员
        /// <summary>
        /// Created in InitDisplayMgr and raises the show and hide events for the play area. Stop is
        /// called while the pointer is over the bottom bar or one of the watched context menus, and
        /// Start is called when it leaves; ReleaseDisplayMgr releases it and sets it to null.
        /// </summary>
        private PbCore.PbFullScreenDisplayMgr m_PbFullScreenDisplayMgr;
        /// <summary>
        /// Owner page: it supplies the Player, the play area events, the menu buttons and the
        /// preview commands that the button handlers forward to.
        /// </summary>
        private Sony.PELVOVAN.VMC.FrameUI.PreviewStatePage m_OwnerUserCtrl; //父窗口（PreviewStatePage）
        private Grid m_PlayGrid; // 全屏预览中播放时需要的界面元素
        private Grid m_MenuGrid; // 全屏预览中菜单栏需要的界面元素
        private TextBlock m_tbPlayMode; // 全屏预览的模式（2D/3D）显示
        /// <summary>
        /// Found by the name "volume" inside the owner's play control area, so it may stay null.
        /// </summary>
        private VolumeController m_OriginalVolume; // 原始音量控制对象，用于静音义操作
        private Grid m_PlayStateGrid; // 包含播放状态的控件Grid
        private Grid m_PlayState;
        private MenuArea m_MenuArea;        // MenuArea菜单栏
        private PolyModeButton m_BtnExport;       // 导出movie按钮
        private Storyboard m_ShowPlayAreaStoryboard; // 全屏预览显示播放界面
        private Storyboard m_HidePlayAreaStoryboard; // 全屏预览隐藏播放界面
        private Storyboard m_HideMessageAreaStoryboard; // 全屏预览中隐藏信息显示区
        /// <summary>
        /// These two flags are set to false when a storyboard begins and back to true by the shared
        /// Completed handler. While the show animation is still running, the play, pause and mute
        /// clicks are ignored.
        /// </summary>
        private bool m_isShowStoryCompleted = true; // 是否完成ShowPlayArea动画
        private bool m_isHideStoryCompleted = true; // 是否完成HidePlayArea动画
        private bool m_isPlayAreaShow = true; // 播放区是否显示
        /// <summary>
        /// Set only by the export button before Close, so the caller can tell through IsExportMovie
        /// why the window closed.
        /// </summary>
        private bool m_IsExportMovie = false; // 是否导出Movie
        // 2D/3D Button 的显示字符串和ToolTip
        private string m_Switch2DString = string.Empty;
        private string m_Switch2DTooltipString = string.Empty;
        private string m_Switch3DString = string.Empty;
        private string m_Switch3DTooltipString = string.Empty;
        //预览2D/3D标识
        private string m_Preview2DString = string.Empty;
        private string m_Preview3DString = string.Empty;


        /// <summary>
        /// True when a 3D player is available. In that case bottomPart is collapsed and the show
        /// and hide handlers skip their storyboards; they only toggle the cursor.
        /// </summary>
        private bool m_IsHidePlayPanel = false; // 是否隐藏播放控制区
        /// <summary>
        /// Taken from the HwndSource in Loaded. registshortkey adds no bindings while this is null.
        /// </summary>
        private UIElement m_rootElement; // 注册快捷键的根元素
        /// <summary>
        /// One-shot timer. EndCloseTimerTick stops it and removes its own handler before closing.
        /// </summary>
        private DispatcherTimer m_EndCloseTimer = new DispatcherTimer();
        /// <summary>
        /// Re-activation timer. It is started after the switch to 3D and restarted on each
        /// Deactivated, and it ticks until the window is active.
        /// </summary>
        private DispatcherTimer _timer = new DispatcherTimer();
        private readonly int MOUSEEVENTF_LEFTDOWN = 2;
        /// <summary>
        /// IME state saved in Loaded before the IME is turned off; Unloaded writes it back.
        /// </summary>
        private InputMethodState _inputMethodState = InputMethodState.DoNotCare;
        #endregion

        #region Style
        private Style m_MutingOnStyle; // 静音按钮被按下的Button样式
        private Style m_MutingOffStyle; // 静音按钮没有被按下的Button样式

        private Style m_PlayButtonStyle; // 暂停状态下的Play按钮样式
        private Style m_PauseButtonStyle; // 播放状态下的Pause按钮样式
        #endregion

        private bool m_isInit = false;

        /// <summary>
        /// Starts from m_OriginalVolume.IsMuted and is flipped by m_VolumeButton_Click, which
        /// copies it back to the volume controller.
        /// </summary>
        private bool m_IsMuting = false; //是否处于静音状态

        /// <summary>
        /// Created only on the first Loaded that shows the 3D exit message. The tick handler clears
        /// it after one tick, and Unloaded disposes it if it is still set.
        /// </summary>
        System.Windows.Forms.Timer m_ExitInfoTimer = null;

        #region 属性
        /// <summary>
        /// True only after the export button closed the window.
        /// </summary>
        public bool IsExportMovie
        {
            get
            {
                return m_IsExportMovie;
            }
        }

        public Sony.PELVOVAN.VMC.FrameUI.PreviewStatePage OwnerUserCtrl
        {
            set
            {
                this.m_OwnerUserCtrl = value;
            }
        }

        /// <summary>
        /// Window.GetWindow on a Window returns that window, or null when there is none; both cases
        /// are returned unchanged.
        /// </summary>
        public Window WPFWindow
        {
            get
            {
                Window window = Window.GetWindow(this);
                if (null != window)
                {
                    return window;
                }
                return null;
            }
        }
        #endregion

        #region Methods

        #region Contructors
        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="win">调用全屏预览的用户控件</param>
        public FullScreenMaskWindow(Sony.PELVOVAN.VMC.FrameUI.PreviewStatePage win, Grid playGrid, Grid menuGrid)
        {
            // Must run first, because the later steps use named XAML elements such as bottomPart,
            // playStatePart and menuRow.
            this.InitializeComponent();

            // If the page or the play grid is null, nothing is borrowed, no display manager is
            // created and no events or play shortcut are wired; the timers are still set up below.
            if(null != win && null != playGrid)
            {
                this.m_OwnerUserCtrl = win;
                this.m_PlayGrid = playGrid;
                this.m_MenuGrid = menuGrid;
                // Order matters here. The layout is moved first and the storyboards are built
                // next, because the display manager created after them can raise ShowPlayArea,
                // which calls Begin on those storyboards.
                InitLayoutElements();
                SetPlayControlAnimation();
                InitDisplayMgr();
                AccesskeyBindings();

                RegisterEvents();
            }

            // 可以使用3D播放器时隐藏PlayControl Area
            if (PbProjectMgr.IsCan3DPlayer)
            {
                // The bottom bar is collapsed and m_IsHidePlayPanel stays true for the whole life
                // of the window.
                this.bottomPart.Visibility = System.Windows.Visibility.Collapsed;
                m_IsHidePlayPanel = true;
            }

            // TimeSpan(0, 0, 2) gives a two-second interval.
            m_EndCloseTimer.Interval = new TimeSpan(0, 0, END_EXIT_TIMER_INTERVAL);
            m_EndCloseTimer.Tick += new EventHandler(EndCloseTimerTick);
            // Only when the 3D helper asks for it does losing activation restart _timer, which
            // then keeps calling Activate.
            if (PbProjectMgr.IsCan3DPlayer && PbProjectMgr.Stereo3DPlayHelper.IsNeedAlwaysKeepActive)
            {
                Deactivated += FullScreenMaskWindow_Deactivated;
            }
            // TimeSpan(0, 0, 1) gives one attempt per second.
            _timer.Interval = new TimeSpan(0, 0, ACTIVE_WND_TIMER_INTERVAL);
            _timer.Tick += new EventHandler(_timer_Tick);

            m_isInit = true;
        }
        #endregion

        /// <summary>
        /// Subscribes to the owner's play area events. UnregisterEvents removes the same handlers;
        /// a new delegate with the same target and method compares equal, so removing it works.
        /// </summary>
        private void RegisterEvents()
        {
            if (m_OwnerUserCtrl != null)
            {
                m_OwnerUserCtrl.GetPlayerArea.PreviewEnd += new PreviewEventHandler(PlayerPreviewEnd);
                m_OwnerUserCtrl.GetPlayerArea.ButtonStatusChangeHidden += PlayerButtonStatusChangeHidden;
            }
        }

        /// <summary>
        /// Stop followed by Start resets the countdown, so the first re-activation attempt comes
        /// one full second after the latest deactivation.
        /// </summary>
        void FullScreenMaskWindow_Deactivated(object sender, EventArgs e)
        {
            _timer.Stop();
            _timer.Start();
        }

        /// <summary>
        /// One-shot handler: it stops the timer and removes itself before closing.
        /// </summary>
        void EndCloseTimerTick(object Sender, EventArgs e)
        {
            m_EndCloseTimer.Stop();
            m_EndCloseTimer.Tick -= new EventHandler(EndCloseTimerTick);
            // Setting the flag first makes the key and mouse handlers treat the window as already
            // closing; Closed then switches back to 2D.
            PbProjectMgr.IsPreview2D3DModeChanging = true;
            this.Close();
        }

        /// <summary>
        /// 定时触发窗体激活
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void _timer_Tick(object sender, EventArgs e)
        {
            try
            {
                // Activate can return without making the window active, so the timer keeps ticking
                // every second until IsActive is true. Exceptions are only logged.
                if (!this.IsActive)
                {
                    this.Activate();
                }
                // The activation state is checked again after Activate, so the timer also stops
                // when the window was already active.
                if (this.IsActive)
                {
                    _timer.Stop();
                }
            }
            catch (Exception ex)
            {
                SimpleLog.LogError(ex.Message);
            }
        }

        /// <summary>
        /// 动画完成的处理函数
        /// </summary>
        /// <param name="sender">object</param>
        /// <param name="e">EventArgs</param>
        void myStoryboard_Completed(object sender, EventArgs e)
        {
            // Both flags are reset whichever storyboard finished, because one handler serves the
            // show and hide storyboards.
            this.m_isShowStoryCompleted = true;
            this.m_isHideStoryCompleted = true;
        }
        /// <summary>
        /// PreviewMouseUp事件处理器（3D播放时退出全屏）
        /// </summary>
        /// <param name="sender">发出事件的对象</param>
        /// <param name="e">相关事件参数</param>
        private void Window_PreviewMouseUp(object sender, MouseButtonEventArgs e)
        {
            // During 3D play any mouse-up closes the window. The flag check makes a second mouse
            // event during the close or mode change do nothing.
            if (PbProjectMgr.IsCurrent3DPlay && !PbProjectMgr.IsPreview2D3DModeChanging)
            {
                PbProjectMgr.IsPreview2D3DModeChanging = true;
                Close();
                e.Handled = true;
            }
        }

        /// <summary>
        /// PreviewMouseDoubleClick事件处理器（3D播放时退出全屏）
        /// </summary>
        /// <param name="sender">发出事件的对象</param>
        /// <param name="e">相关事件参数</param>
        private void Window_PreviewMouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            // Same rule as mouse-up: during 3D play a double click closes the window once, and the
            // event is marked handled.
            if (PbProjectMgr.IsCurrent3DPlay && !PbProjectMgr.IsPreview2D3DModeChanging)
            {
                PbProjectMgr.IsPreview2D3DModeChanging = true;
                Close();
                e.Handled = true;
            }
        }

      /// <summary>
      /// 处理键盘事件
        /// ESC 键退出全屏
        /// 3D播放时任意键退出全屏
      /// </summary>
      /// <param name="sender">发出事件的对象</param>
      /// <param name="e">相关事件参数</param>
      private void Window_PreviewKeyDown(object sender, KeyEventArgs e)
      {
          // During 3D play any key closes the window; in 2D only Escape does. The flag blocks both
          // while a close or mode change is already under way. Example: in 3D with the flag false,
          // pressing Space closes the window; in 2D with the flag false, Space falls through and
          // is left unhandled.
          if ((PbProjectMgr.IsCurrent3DPlay && !PbProjectMgr.IsPreview2D3DModeChanging)
              || (!PbProjectMgr.IsCurrent3DPlay && Key.Escape == e.Key && !PbProjectMgr.IsPreview2D3DModeChanging))
          {
              PbProjectMgr.IsPreview2D3DModeChanging = true; ;
              Close();
              e.Handled = true;
              return;
          }

          // This is reached in 3D only when the flag is already true, so keys pressed during a
          // mode change are swallowed instead of reaching the controls.
          if (PbProjectMgr.IsCurrent3DPlay)
            {
                // 3D播放时拦截键盘事件
                e.Handled = true;
          }
      }

        /// <summary>
        /// Asks for the mode opposite to PbProjectMgr.IsCurrent3DPlay; Set3DDisplay returns early
        /// if that is already the current mode.
        /// </summary>
        private void Swich3D2DMode()
        {
            if (IsCurrent3DPlay)
            {
                Set3DDisplay(false);
            }
            else
            {
                Set3DDisplay(true);
            }
        }

        #region EventHandlers

        #region 播放栏动画效果处理函数
        /// <summary>
        /// The Play Area Show Mouse Enter Event Handler.
        /// </summary>
        /// <param name="sender">Event sender.</param>
        /// <param name="e">Event arguments.</param>
        private void ShowPlayControlArea(object sender, RoutedEventArgs e)
        {
            // When the panel is permanently hidden for 3D, only the cursor is restored.
            if (!m_IsHidePlayPanel)
            {
                // A running hide storyboard is stopped first, so that both storyboards do not
                // drive bottomPart.Height at once.
                if (!m_isHideStoryCompleted)
                {
                    m_HidePlayAreaStoryboard.Stop(this);
                }

                m_isShowStoryCompleted = false;
                // The true argument makes the storyboard controllable, so Stop(this) and
                // SkipToFill(this) can act on it later. The target name bottomPart is resolved in
                // this window's name scope.
                m_ShowPlayAreaStoryboard.Begin(this, true);
                m_isPlayAreaShow = true;
            }
            // Restores the default cursor each time the play area is asked to show.
            this.Cursor = null;
        }

        /// <summary>
        /// The Play Area Hidden TimerTick Event Handler.
        /// </summary>
        /// <param name="sender">Event sender.</param>
        /// <param name="e">Event arguments.</param>
        private void HidePlayControlArea(object sender, RoutedEventArgs e)
        {
            // Mirror of ShowPlayControlArea: a running show storyboard is stopped before the hide
            // storyboard begins.
            if (!m_IsHidePlayPanel)
            {
                if (!m_isShowStoryCompleted)
                {
                    m_ShowPlayAreaStoryboard.Stop(this);
                }

                m_isHideStoryCompleted = false;
                m_HidePlayAreaStoryboard.Begin(this, true);
                m_isPlayAreaShow = false;
            }
            // Hides the pointer while the play area is hidden, even when the panel is permanently
            // collapsed for 3D.
            this.Cursor = Cursors.None;
        }
        #endregion

        /// <summary>
        /// Attached to three owner context menus by InitDisplayMgr. Pointer movement inside a menu
        /// pauses the display manager; movement past its left, top or right edge resumes the
        /// manager and closes the menu.
        /// </summary>
        private void ContextMenu_PreviewMouseMove(object sender, MouseEventArgs e)
        {
            Point point = new Point(0, 0);
            ContextMenu shareContextMenu = sender as ContextMenu;
            point = e.GetPosition(shareContextMenu);
            // This test is true whenever either coordinate is non-negative. Example: (-5, 10)
            // first calls Stop because Y is 10, then the next test calls Start and closes the menu
            // because X is negative.
            if ((point.X >= 0 || point.Y >= 0))
            {
                if (m_PbFullScreenDisplayMgr != null)
                {
                    this.m_PbFullScreenDisplayMgr.Stop();
                }
            }
            // Only the left, top and right edges count as leaving; a point below the menu, where Y
            // is greater than the height, does not close it.
            if ((point.X < 0 || point.Y < 0) || point.X > shareContextMenu.ActualWidth)
            {
                if (m_PbFullScreenDisplayMgr != null)
                {
                    this.m_PbFullScreenDisplayMgr.Start();
                }
                shareContextMenu.IsOpen = false;
            }
        }

        #region 事件处理
        /// <summary>
        /// Ignored while the play area is hidden or its show animation is still running. Otherwise
        /// the mute state is flipped and copied to the owner's volume controller.
        /// </summary>
        private void m_VolumeButton_Click(object sender, RoutedEventArgs e)
        {
            if (!m_isPlayAreaShow || !m_isShowStoryCompleted)
            {
                return;
            }

            m_IsMuting = !m_IsMuting;
            m_OriginalVolume.IsMuted = m_IsMuting;
        }
        
        /// <summary>
        /// 全屏预览中播放完处理函数
        /// </summary>
        /// <param name="sender">FrequentPlayArea控件</param>
        /// <param name="e"></param>
        private void PlayerPreviewEnd(object sender, PlayEventArgs e)
        {
            // Shows the Play button, because playback has ended.
            SetStatus(BUTTON_VISIBILE);
            // Asks the display manager to show the play area so the controls are visible at the
            // end of the preview.
            m_PbFullScreenDisplayMgr.ShowPlayControlArea();
            if (PbProjectMgr.IsCurrent3DPlay)
            {
                // Only in 3D does the window close by itself, two seconds later, through
                // EndCloseTimerTick.
                m_EndCloseTimer.Start();
            }
        }

        /// <summary>
        /// The owner's play area reports that playback started, so the Pause button is shown.
        /// </summary>
        private void PlayerButtonStatusChangeHidden(object sender, EventArgs e)
        {
            SetStatus(BUTTON_HIDDENT);
        }

        #endregion

        /// <summary>
        /// Reads and writes the global PbProjectMgr.IsCurrent3DPlay; it holds no state of its own.
        /// </summary>
        public bool IsCurrent3DPlay
        {
            get
            {
                return PbProjectMgr.IsCurrent3DPlay;
            }
            set
            {
                PbProjectMgr.IsCurrent3DPlay = value;
            }
        }


        #region 设定2D/3D播放

        /// <summary>
        /// 设定当前是2D播放还是3D播放
        /// </summary>
        /// <param name="bIs3D">2D播放还是3D播放</param>
        private void Set3DDisplay(bool bIs3D)
        {
            // Returns at once when the requested mode is already current, so Closed's switch to 2D
            // does nothing after a 2D preview.
            if (bIs3D == this.IsCurrent3DPlay)
            {
                return;
            }

            // The frame is read before any switch so it can be saved for resuming in 2D.
            double frame = m_OwnerUserCtrl.Player.CurrentFrame;

            if (false == bIs3D)
            {
                // Two paths lead back to 2D. When the helper needs the UI closed, the current
                // frame and a Paused status are saved, playback is paused and the owner window is
                // minimized. Otherwise the engine is switched with no window handle.
                if (PbProjectMgr.Stereo3DPlayHelper.IsNeedCloseUI)
                {
                    // save
                    PbProjectMgr.PLAY_STATUS_STOCK.isSetTo2D = true;
                    // The saved frame and Paused status are kept in PLAY_STATUS_STOCK, marked with
                    // isSetTo2D.
                    PbProjectMgr.PLAY_STATUS_STOCK.frame = frame;
                    PbProjectMgr.PLAY_STATUS_STOCK.ps
                        = PlayStatus.Paused;

                    // stop 2d
                    m_OwnerUserCtrl.Player.PlayStatus = PlayStatus.Paused;
                    m_OwnerUserCtrl.Player.TimelineStatus.PlayStatus = PlayStatus.Paused;

                    //change to 2d & Minimized
                    PbProjectMgr.Stereo3DPlayHelper.RestoreDisplaySettingFor3DPlay();
                    // Minimizes the owner window after the display settings for 3D play have been
                    // restored.
                    Owner.WindowState = WindowState.Minimized;

                    // Moves the application state to asUpdateTemplate after the owner window is
                    // minimized.
                    StateManager.SetState(AppState.asUpdateTemplate, true, true);
                }
                else
                {
                    // Switches the engine back to 2D, passing IntPtr.Zero because no window handle
                    // is needed.
                    PbProjectMgr.ChangePreview2D3DMode(false, IntPtr.Zero);
                }
            }
            else
            {
                // 3D output is tied to this window's handle.
                PbProjectMgr.ChangePreview2D3DMode(true, PbCore.WindowHandleGetter.GetWindowHandle(this));
            }
        }

        #region 加载 / 卸载 窗口
        /// <summary>
        /// The event of window loaded.
        ///  Window Loaded事件的处理函数
        /// </summary>
        /// <param name="sender">Event sender.</param>
        /// <param name="e">Event args.</param>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // Connects the three volume controls to the shared volume observer. Unloaded removes
            // the same three.
            VolumeControl.Instance.RegisteVolumeObserver(btnMuting, VolumeSlider, btnIsMuting);
            // The IME state is saved before it is turned off, so Unloaded can restore it.
            _inputMethodState = InputMethod.Current.ImeState;
            InputMethod.Current.ImeState = InputMethodState.Off;

          // The delegate is static, so the window stays referenced until Unloaded removes this
          // handler.
          PbCore.PbFullScreenDisplayMgr.SeefrontFaceDetectDelegate += this.OnSeefrontFaceDetect;

            #region BD播放器的启动 和 2D/3D模式切换相关处理
            // 启动（可以播发器 && 播放器已经Ready） => 启动播发器
            if (PbProjectMgr.IsCan3DPlayer && PbProjectMgr.Is3DDeviceReadyForUse)
            {
                // With the exit message enabled, the switch to 3D is deferred. The message shows
                // for 1.5 s, then fades, and m_HideMessageAreaStoryboard_Completed performs the
                // switch.
                if (PbProjectMgr.Show3DExitInfo)
                {
                    // Playback is paused while the message is up, and the Play button is shown to
                    // match.
                    if (m_OwnerUserCtrl.Player.PlayStatus == PlayStatus.Playing ||
                        m_OwnerUserCtrl.Player.PlayStatus == PlayStatus.AutoPlaying)
                    {
                        m_OwnerUserCtrl.Player.PausePreview();
                        SetStatus(BUTTON_VISIBILE);
                    }

                    // Records globally that the 3D exit message has been shown.
                    PbProjectMgr.IsShowed3DExitInfo = true;

                    // The timer is created only once. Its tick handler clears the field after a
                    // single tick.
                    if (m_ExitInfoTimer == null)
                    {
                        m_ExitInfoTimer = new System.Windows.Forms.Timer();
                        m_ExitInfoTimer.Interval = EXIT_INFO_INTERVAL_TIME;
                        m_ExitInfoTimer.Tick += new EventHandler(m_ExitInfoTimer_Tick);
                    }
                    // The fade storyboard is built before the message is shown, so the timer tick
                    // has a storyboard to begin.
                    InitMessageFadeoutAnimation();
                    ShowFullScreenPreviewMessage(FullScreenPreviewMessageType.Preview3DExitInfo);

                    // Starts the 1.5-second countdown that leads to the fade.
                    m_ExitInfoTimer.Start();
                }
                else if (!PbProjectMgr.IsCurrent3DPlay)
                {
                    // Without the message, the switch to 3D happens right away, but only if the
                    // engine is not already in 3D.
                    try
                    {
                        // Switches the engine to 3D using this window's handle.
                        PbProjectMgr.ChangePreview2D3DMode(true, PbCore.WindowHandleGetter.GetWindowHandle(this));

                        //设置Button样式
                        this.SetStatus(BUTTON_HIDDENT);

                        //设置焦点
                        this.Focus();
                        // Clearing the flag here enables close-on-input only after the switch to
                        // 3D succeeded.
                        PbProjectMgr.IsPreview2D3DModeChanging = false;
                        // Starts re-activating the window every second until it is active.
                        _timer.Start();
                    }
                    catch (Poolbar.EngineFacade.FacadeException ex)
                    {
                        // Only this error id closes the window and shows an error. Other
                        // FacadeException ids leave the window open and show nothing.
                        if ((int)Poolbar.EngineFacade.ErrorId.FAILED_TO_CHANGE_2D_TO_3D == ex.ErrorID)
                        {
                            // The flag is set before Close, so the input handlers do not close the
                            // window a second time.
                            PbProjectMgr.IsPreview2D3DModeChanging = true;
                            Close();
                            PbCore.ErrorCase.ShowErrorMessage(Poolbar.EngineFacade.ErrorId.FAILED_TO_CHANGE_2D_TO_3D);
                        }
                    }
                }
            }
            else
            {
                // No 3D player or device: the flag is cleared so that Escape can close the 2D
                // preview.
                PbProjectMgr.IsPreview2D3DModeChanging = false;
            }
            #endregion

            #region 快捷键
            // The HwndSource exists only once the window has a handle, which is why the volume
            // shortcuts are bound here and not in the constructor.
            HwndSource source = PresentationSource.FromVisual(this) as HwndSource;
            if (null != source && source.RootVisual is UIElement)
            {
                m_rootElement = source.RootVisual as UIElement;
                // Binds the mute and volume shortcuts to the root element found above.
                OnIsShortKeyabledChanged();
            }
            #endregion
        }

        /// <summary>
        /// One-shot: after one tick the timer is stopped, unhooked and released, and the message
        /// fade starts.
        /// </summary>
        private void m_ExitInfoTimer_Tick(object sender, EventArgs e)
        {
            m_ExitInfoTimer.Stop();
            m_ExitInfoTimer.Tick -= new EventHandler(m_ExitInfoTimer_Tick);
            // Clearing the field makes Unloaded skip its own cleanup for this timer.
            m_ExitInfoTimer = null;
            // Runs in this window's name scope; the true argument makes the storyboard
            // controllable.
            m_HideMessageAreaStoryboard.Begin(this, true);
        }

        /// <summary>
        /// Builds the fade that hides the 3D exit message. Its Completed handler then collapses the
        /// message and performs the deferred switch to 3D.
        /// </summary>
        private void InitMessageFadeoutAnimation()
        {
            //透明度动画
            DoubleAnimation daOpacity = new DoubleAnimation();
            daOpacity.From = 1;
            daOpacity.To = 0;
            daOpacity.Duration = new Duration(TimeSpan.FromSeconds(ANIMATION_FADEOUT_TIME));
            // With FillBehavior.Stop, opacity jumps back to 1 when the fade ends. The Completed
            // handler collapses the grid so the message does not reappear.
            daOpacity.FillBehavior = FillBehavior.Stop;
            daOpacity.AutoReverse = false;
            // The animation targets gridMessageArea by name, so the storyboard must be begun with
            // this window as its scope.
            Storyboard.SetTargetName(daOpacity, gridMessageArea.Name);
            Storyboard.SetTargetProperty(daOpacity,
                new PropertyPath(Grid.OpacityProperty));

                               // Create the storyboard.
                   m_HideMessageAreaStoryboard = new Storyboard();
            // The storyboard holds this single opacity animation.
            m_HideMessageAreaStoryboard.Children.Add(daOpacity);

            // The handler is attached each time this method runs.
            m_HideMessageAreaStoryboard.Completed += new EventHandler(m_HideMessageAreaStoryboard_Completed);
        }

        /// <summary>
        /// Collapses the message, then repeats the same switch to 3D as the no-message path in
        /// Loaded, with the same error handling.
        /// </summary>
        private void m_HideMessageAreaStoryboard_Completed(object sender, EventArgs e)
        {
            HideFullScreenPreviewMessage();
            // The conditions are checked again because the mode or the device may have changed
            // during the 1.5 s message and the 0.5 s fade.
            if (!PbProjectMgr.IsCurrent3DPlay && PbProjectMgr.IsCan3DPlayer &&
                PbProjectMgr.Is3DDeviceReadyForUse)
            {
                try
                {
                    // Switches the engine to 3D using this window's handle.
                    PbProjectMgr.ChangePreview2D3DMode(true, PbCore.WindowHandleGetter.GetWindowHandle(this));

                    //设置Button样式
                    this.SetStatus(BUTTON_HIDDENT);

                    //设置焦点
                    this.Focus();
                    PbProjectMgr.IsPreview2D3DModeChanging = false;
                    _timer.Start();
                }
                catch (Poolbar.EngineFacade.FacadeException ex)
                {
                    if ((int)Poolbar.EngineFacade.ErrorId.FAILED_TO_CHANGE_2D_TO_3D == ex.ErrorID)
                    {
                        PbProjectMgr.IsPreview2D3DModeChanging = true;
                        Close();
                        PbCore.ErrorCase.ShowErrorMessage(Poolbar.EngineFacade.ErrorId.FAILED_TO_CHANGE_2D_TO_3D);
                    }
                }
            }
        }

        /// <summary>
        /// The event of window unloaded.
        /// Window Unloaded事件的处理函数
        /// </summary>
        /// <param name="sender">Event sender.</param>
        /// <param name="e">Event args.</param>
        private void Window_Unloaded(object sender, RoutedEventArgs e)
        {
            // Undoes the Loaded registrations: the volume observers, the static face-detection
            // handler and the IME state.
            VolumeControl.Instance.UnRegisteVolumeObserver(btnMuting, VolumeSlider, btnIsMuting);
            PbCore.PbFullScreenDisplayMgr.SeefrontFaceDetectDelegate -= this.OnSeefrontFaceDetect;
            // Puts back the IME state saved in Loaded.
            InputMethod.Current.ImeState = _inputMethodState;

            // Passing null removes any animation still holding these properties, so the grids keep
            // plain local values afterwards.
            m_PlayGrid.BeginAnimation(Grid.HeightProperty, null);
            gridMessageArea.BeginAnimation(Grid.OpacityProperty, null);

            // Removes the two owner grids from rootGrid if they are children of it.
            if (null != m_PlayGrid)
            {
                rootGrid.Children.Remove(m_PlayGrid);
            }

            if (null != m_MenuGrid)
            {
                rootGrid.Children.Remove(m_MenuGrid);
            }

            // The display manager is released while m_OwnerUserCtrl is still set, because its
            // cleanup unhooks the owner's context menus.
            ReleaseDisplayMgr();
            UnregisterEvents();

            // Each timer is stopped and its handler removed, so no tick can reach the window after
            // unloading.
            m_EndCloseTimer.Stop();
            m_EndCloseTimer.Tick -= new EventHandler(EndCloseTimerTick);
            _timer.Stop();
            _timer.Tick -= new EventHandler(_timer_Tick);
            if (null != m_ExitInfoTimer)
            {
                m_ExitInfoTimer.Stop();
                m_ExitInfoTimer.Tick -= new EventHandler(m_ExitInfoTimer_Tick);
                m_ExitInfoTimer.Dispose();
                m_ExitInfoTimer = null;
            }

            // Removes the Deactivated handler that the constructor may have added.
            if (PbProjectMgr.Stereo3DPlayHelper.IsNeedAlwaysKeepActive)
            {
                Deactivated -= FullScreenMaskWindow_Deactivated;
            }
        }

        /// <summary>
        /// Removes the owner play area handlers that RegisterEvents added.
        /// </summary>
        private void UnregisterEvents()
        {
            if (m_OwnerUserCtrl != null)
            {
                m_OwnerUserCtrl.GetPlayerArea.PreviewEnd -= new PreviewEventHandler(PlayerPreviewEnd);
                m_OwnerUserCtrl.GetPlayerArea.ButtonStatusChangeHidden -= PlayerButtonStatusChangeHidden;
            }
        }

        /// <summary>
        /// The event of window closing.
        /// Window Closing事件的处理函数
        /// </summary>
        /// <param name="e">Event args.</param>
        protected override void OnClosing(System.ComponentModel.CancelEventArgs e)
        {
            // Closing is not cancelled or changed here.
            base.OnClosing(e);
        }

        /// <summary>
        /// The event of window closed.
        /// Window Closed事件的处理函数
        /// </summary>
        /// <param name="sender">Event sender.</param>
        /// <param name="e">Event args.</param>
        private void Window_Closed(object sender, EventArgs e)
        {
            // Borrowed elements go back to the owner page first. Then the full-screen flag in
            // PLAY_STATUS_STOCK is cleared and the engine is returned to 2D.
            ReleaseLayoutElements();
            Cursor = null;
            // Clears the full-screen flag kept in PLAY_STATUS_STOCK.
            PbCore.PbProjectMgr.PLAY_STATUS_STOCK.isFullScreen = false;
            // Does nothing if the engine is already in 2D.
            Set3DDisplay(false);

            // Undoes the Focusable = false set in InitLayoutElements.
            m_MenuArea.menuTitleContentEdit.Focusable = true;
            m_MenuArea.menuBGMChange.Focusable = true;
        }
        #endregion

        /// <summary>
        /// Toggles between 2D and 3D.
        /// </summary>
        private void btnSwitch_Click(object sender, RoutedEventArgs e)
        {
            Swich3D2DMode();
        }

        #region 切换按钮样式
        /// <summary>
        /// set play button statue
        /// </summary>
        /// <param name="Flag">0:play button; 1:pause button; other:no change</param>
        public void SetStatus(long Flag)
        {
            // Only 0 and 1 change the buttons; any other value leaves them as they are.
            switch (Flag)
            {
                // Paused look: Play is visible.
                case BUTTON_VISIBILE:
                    btnPlay.Visibility = Visibility.Visible;
                    btnPause.Visibility = Visibility.Hidden;
                    break;

                // Playing look: Pause is visible.
                case BUTTON_HIDDENT:
                    btnPlay.Visibility = Visibility.Hidden;
                    btnPause.Visibility = Visibility.Visible;
                    break;
                default:
                    break;
            }
        }
        #endregion

        /// <summary>
        /// using play button and pause button speed up and speed down.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ShortCutPlayAndPause(object sender, RoutedEventArgs e)
        {
            // The visible button stands for the play state: a hidden Play button means playback is
            // running, so the shortcut pauses; otherwise it plays. Focus moves to the button that
            // has just become visible.
            if (btnPlay.Visibility == Visibility.Hidden)
            {
                m_OwnerUserCtrl.PausePreview();
                SetStatus(BUTTON_VISIBILE);
                btnPlay.Focus();
            }
            else
            {
                m_OwnerUserCtrl.PlayPreview();
                SetStatus(BUTTON_HIDDENT);
                btnPause.Focus();
            }
        }

        #region 基本操作事件处理函数

        #region 播放、暂停及前进后退
        /// <summary>
        /// play button clicked.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnPlay_Click(object sender, RoutedEventArgs e)
        {
            // Ignored while the play area is hidden or still animating in, the same guard used by
            // mute.
            if (m_isPlayAreaShow && m_isShowStoryCompleted)
            {
                m_OwnerUserCtrl.PlayPreview();
                SetStatus(BUTTON_HIDDENT);
                btnPause.Focus();
            }
        }

        /// <summary>
        /// pause button clicked.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public void btnPause_Click(object sender, RoutedEventArgs e)
        {
            // Ignored while the play area is hidden or still animating in; otherwise the owner
            // pauses and the Play button is shown.
            if (m_isPlayAreaShow && m_isShowStoryCompleted)
            {
                m_OwnerUserCtrl.PausePreview();
                SetStatus(BUTTON_VISIBILE);
                btnPlay.Focus();
            }
        }

        /// <summary>
        /// rew button clicked.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnRew_Click(object sender, RoutedEventArgs e)
        {
            // Runs without the animation guard and shows the Pause button afterwards.
            m_OwnerUserCtrl.BackwardPreview();
            SetStatus(BUTTON_HIDDENT);
        }


        /// <summary>
        /// ff button clicked.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnFF_Click(object sender, RoutedEventArgs e)
        {
            // Runs without the animation guard and shows the Play button afterwards.
            m_OwnerUserCtrl.ForwardPreview();
            SetStatus(BUTTON_VISIBILE);
        }

        /// <summary>
        /// 回放按钮单击处理函数
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnSlowRew_Click(object sender, RoutedEventArgs e)
        {
            // Forwards directly to the owner; the buttons keep their current look.
            m_OwnerUserCtrl.BWSlowPreview();
        }

        /// <summary>
        /// 快放按钮单击处理函数
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnSlowForward_Click(object sender, RoutedEventArgs e)
        {
            m_OwnerUserCtrl.FDSlowPreview();
        }
        #endregion

        /// <summary>
        /// Pauses the display manager while the pointer is on the bottom bar.
        /// </summary>
        private void bottomPart_MouseEnter(object sender, MouseEventArgs e)
        {
            if (m_PbFullScreenDisplayMgr != null)
            {
                m_PbFullScreenDisplayMgr.Stop();
            }
        }

        /// <summary>
        /// Resumes the display manager when the pointer leaves the bottom bar.
        /// </summary>
        private void bottomPart_MouseLeave(object sender, MouseEventArgs e)
        {
            if (m_PbFullScreenDisplayMgr != null)
            {
                m_PbFullScreenDisplayMgr.Start();
            }
        }

        /// <summary>
        /// The flag is set before Close so the caller can read it through IsExportMovie.
        /// </summary>
        private void m_btnExportMovie_Click(object sender, RoutedEventArgs e)
        {
            m_IsExportMovie = true;
            this.Close();
        }

        /// <summary>
        /// 退出全屏按钮单击处理函数
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void m_btnExitFullScreen_Click(object sender, RoutedEventArgs e)
        {
            // Closing runs the Closed handler, which hands the borrowed elements back and returns
            // to 2D.
            this.Close();
        }

        /// <summary>
        /// 鼠标滑动到Mute或音量按钮区域的事件处理（显示音量调节滚动条）
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnMuting_MouseEnter(object sender, MouseEventArgs e)
        {
            // The slider is fully opaque while the pointer is over the mute button or pressing it,
            // and drops to 0.6 when the pointer leaves or the button is released.
            VolumeSlider.Opacity = 1;
        }

        private void btnMuting_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            VolumeSlider.Opacity = 1;
        }

        /// <summary>
        /// Drops the slider back to 0.6 when the mouse button is released.
        /// </summary>
        private void btnMuting_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            VolumeSlider.Opacity = 0.6;
        }

        private void btnMuting_MouseLeave(object sender, MouseEventArgs e)
        {
            VolumeSlider.Opacity = 0.6;
        }

        /// <summary>
        /// 鼠标滑动到调节滚动条的事件处理（显示音量调节滚动条）
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void VolumeSlider_MouseEnter(object sender, MouseEventArgs e)
        {
            VolumeSlider.Opacity = 1;
        }

        /// <summary>
        /// 鼠标离开到调节滚动条的事件处理（显示音量调节滚动条）
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void VolumeSlider_MouseLeave(object sender, MouseEventArgs e)
        {
            // A focused slider stays at opacity 1 even after the pointer leaves.
            // VolumeSlider_LostFocus covers the reverse case.
            if (VolumeSlider.IsFocused) return;

            VolumeSlider.Opacity = 0.6;
        }

        /// <summary>
        /// The muted-look button passes its Click on to btnMuting, so both buttons share one mute
        /// path.
        /// </summary>
        private void btnIsMuting_Click(object sender, RoutedEventArgs e)
        {
            // Re-raises the same routed Click arguments on btnMuting.
            btnMuting.RaiseEvent(e);
        }

        /// <summary>
        /// Has no body.
        /// </summary>
        private void btnMuting_Click(object sender, RoutedEventArgs e)
        {
        }

        /// <summary>
        /// Any value change stores the new value in Tag and swaps the muted-look button back to the
        /// normal mute button.
        /// </summary>
        private void m_VolumeSlider_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            // Keeps the latest slider value in Tag.
            VolumeSlider.Tag = VolumeSlider.Value;

            // The swap happens only when the muted-look button is visible.
            if (Visibility.Visible == btnIsMuting.Visibility)
            {
                btnMuting.Visibility = Visibility.Visible;
                btnIsMuting.Visibility = Visibility.Hidden;
            }
        }

        /// <summary>
        /// Binds a command to a bare key and to a key-plus-modifier gesture on the root element.
        /// Each call adds new bindings.
        /// </summary>
        private void registshortkey(RoutedCommand routedcommand, ExecutedRoutedEventHandler handler, Key key1, Key key2, ModifierKeys modifierkey)
        {
            // Nothing is bound until Loaded has found the root element.
            if (null != m_rootElement)
            {
                m_rootElement.CommandBindings.Add(new CommandBinding(routedcommand, handler));
                // A plain key, such as F8 for mute.
                m_rootElement.InputBindings.Add(new InputBinding(routedcommand, new KeyGesture(key1)));
                // A modifier gesture, such as Ctrl+U for mute.
                m_rootElement.InputBindings.Add(new InputBinding(routedcommand, new KeyGesture(key2, modifierkey)));
            }
        }

        /// <summary>
        /// Mute is F8 or Ctrl+U, volume down is F9 or Ctrl+Down, and volume up is F10 or Ctrl+Up.
        /// </summary>
        private void OnIsShortKeyabledChanged()
        {
            // Binds the mute shortcuts.
            registshortkey(m_muteRoutedCommand, new ExecutedRoutedEventHandler(MuteChange), Key.F8, Key.U, ModifierKeys.Control);
            registshortkey(m_volumeDownRoutedCommand, new ExecutedRoutedEventHandler(VolumeDownChange), Key.F9, Key.Down, ModifierKeys.Control);
            registshortkey(m_volumeUpRoutedCommand, new ExecutedRoutedEventHandler(VolumeUpChange), Key.F10, Key.Up, ModifierKeys.Control);
        }


        /// <summary>
        /// A mute shortcut acts exactly like a click on the mute button.
        /// </summary>
        private void MuteChange(object sender, RoutedEventArgs e)
        {
            // The arguments carry Button.ClickEvent, so btnMuting's Click handlers run.
            RoutedEventArgs args = new RoutedEventArgs(Button.ClickEvent);
            btnMuting.RaiseEvent(args);
        }

        private void VolumeUpChange(object sender, RoutedEventArgs e)
        {
            // Volume keys do nothing while the window is collapsed. Each press moves the slider by
            // 5, and ValueChanged then updates Tag and the mute buttons.
            if (System.Windows.Visibility.Collapsed != this.Visibility)
            {
                VolumeSlider.Value += VOLUME_SMALL_CHANGE;
            }
        }

        private void VolumeDownChange(object sender, RoutedEventArgs e)
        {
            if (System.Windows.Visibility.Collapsed != this.Visibility)
            {

                VolumeSlider.Value -= VOLUME_SMALL_CHANGE;
            }
        }

        #endregion

        #endregion

        #region Private Functions
        /// <summary>
        /// 设置播放Grid动画显示和动画隐藏的两个Storyboard
        /// </summary>
        private void SetPlayControlAnimation()
        {
            //高度动画 -- 动画显示
            DoubleAnimation daActualHeightShow = new DoubleAnimation();
            // The From values are explicit, so each animation always starts from 0 or 170. For
            // example, a show started while a hide is at height 80 jumps to 0 and grows from
            // there.
            daActualHeightShow.From = 0;
            daActualHeightShow.To = BOTTOM_ROW_HEIGHT;
            daActualHeightShow.Duration = new Duration(TimeSpan.FromSeconds(ANIMATION_TIME_ONE));
            // DecelerationRatio 1 makes the animation slow down over its whole duration.
            daActualHeightShow.DecelerationRatio = 1;
            daActualHeightShow.AutoReverse = false;

            // Both animations target bottomPart.Height by name and are resolved when Begin(this,
            // ...) is called.
            Storyboard.SetTargetName(daActualHeightShow, this.bottomPart.Name);
            Storyboard.SetTargetProperty(daActualHeightShow,
                new PropertyPath(Grid.HeightProperty));

            // Create the storyboard.
            m_ShowPlayAreaStoryboard = new Storyboard();
            m_ShowPlayAreaStoryboard.Children.Add(daActualHeightShow);

            // Both storyboards share myStoryboard_Completed, which resets both flags.
            m_ShowPlayAreaStoryboard.Completed += new EventHandler(myStoryboard_Completed);

            //高度动画 -- 动画隐藏
            DoubleAnimation daActualHeightHidden = new DoubleAnimation();
            // Reverse of the show animation: from 170 to 0 over 0.25 s.
            daActualHeightHidden.From = BOTTOM_ROW_HEIGHT;
            daActualHeightHidden.To = 0;
            daActualHeightHidden.Duration = new Duration(TimeSpan.FromSeconds(ANIMATION_TIME_ONE));
            daActualHeightHidden.DecelerationRatio = 1;
            daActualHeightHidden.AutoReverse = false;
            Storyboard.SetTargetName(daActualHeightHidden, this.bottomPart.Name);
            Storyboard.SetTargetProperty(daActualHeightHidden,
                new PropertyPath(Grid.HeightProperty));

            // Create the storyboard.
            m_HidePlayAreaStoryboard = new Storyboard();
            m_HidePlayAreaStoryboard.Children.Add(daActualHeightHidden);

            // Hide completion uses the same handler as show completion.
            m_HidePlayAreaStoryboard.Completed += new EventHandler(myStoryboard_Completed);
        }

        /// <summary>
        /// The play and pause shortcuts are bound on the window in the constructor, while the
        /// volume shortcuts are bound on the root visual in Loaded.
        /// </summary>
        private void AccesskeyBindings()
        {
            // F6 / Ctrl+P : Play/Pause 切换
            this.CommandBindings.Add(new CommandBinding(m_PlayRoutedCommand, ShortCutPlayAndPause));
            // F6 and Ctrl+P both run ShortCutPlayAndPause.
            this.InputBindings.Add(new InputBinding(m_PlayRoutedCommand, new KeyGesture(Key.F6)));
            this.InputBindings.Add(new InputBinding(m_PlayRoutedCommand, new KeyGesture(Key.P, ModifierKeys.Control)));
        }

        /// <summary>
        /// Shows at most one message: the chosen text is made visible and the other is collapsed.
        /// Unknown types change nothing.
        /// </summary>
        private void ShowFullScreenPreviewMessage(FullScreenPreviewMessageType type)
        {
            // Chooses which message text to show.
            switch (type)
            {
                case FullScreenPreviewMessageType.LocationErrorInfo:
                    gridMessageArea.Visibility = System.Windows.Visibility.Visible;
                    tbLocationErrorInfo.Visibility = System.Windows.Visibility.Visible;
                    tbPreview3DExitInfo.Visibility = System.Windows.Visibility.Collapsed;
                    break;

                case FullScreenPreviewMessageType.Preview3DExitInfo:
                    gridMessageArea.Visibility = System.Windows.Visibility.Visible;
                    tbPreview3DExitInfo.Visibility = System.Windows.Visibility.Visible;
                    tbLocationErrorInfo.Visibility = System.Windows.Visibility.Collapsed;
                    break;

                default:
                    break;
            }
        }

        /// <summary>
        /// Collapses the message grid and both texts, whichever message was shown.
        /// </summary>
        private void HideFullScreenPreviewMessage()
        {
            gridMessageArea.Visibility = System.Windows.Visibility.Collapsed;
            tbLocationErrorInfo.Visibility = System.Windows.Visibility.Collapsed;
            tbPreview3DExitInfo.Visibility = System.Windows.Visibility.Collapsed;
        }
        #endregion

        #region 初始化

        /// <summary>
        /// 初始化全屏预览显示管理对象
        /// </summary>
        private void InitDisplayMgr()
        {
            // The manager receives this window.
            m_PbFullScreenDisplayMgr = new PbCore.PbFullScreenDisplayMgr(this);

            // The manager's show and hide requests drive the storyboards and the cursor.
            m_PbFullScreenDisplayMgr.ShowPlayArea += new RoutedEventHandler(this.ShowPlayControlArea);
            m_PbFullScreenDisplayMgr.HidePlayArea += new RoutedEventHandler(this.HidePlayControlArea);

            //mode button回避隐藏界面问题
            m_OwnerUserCtrl.Menuer.ProjectFileExport.ContextMenu.PreviewMouseMove +=
                new MouseEventHandler(this.ContextMenu_PreviewMouseMove);
            // The same handler watches the save button's menu, the project file export menu and
            // the export button's menu.
            m_OwnerUserCtrl.Menuer.btnProjectSave.ContextMenu.PreviewMouseMove +=
                new MouseEventHandler(this.ContextMenu_PreviewMouseMove);
            m_OwnerUserCtrl.moveStart.ContextMenu.PreviewMouseMove +=
                new MouseEventHandler(this.ContextMenu_PreviewMouseMove);
        }

        /// <summary>
        /// 释放全屏预览显示管理对象
        /// </summary>
        private void ReleaseDisplayMgr()
        {
            // The null check makes a second call do nothing, because the field is cleared at the
            // end.
            if (null != m_PbFullScreenDisplayMgr)
            {
                // Resources are released before the handlers are detached and the field is
                // cleared.
                m_PbFullScreenDisplayMgr.ReleaseResource();

                m_PbFullScreenDisplayMgr.ShowPlayArea -= new RoutedEventHandler(this.ShowPlayControlArea);
                m_PbFullScreenDisplayMgr.HidePlayArea -= new RoutedEventHandler(this.HidePlayControlArea);

                m_OwnerUserCtrl.Menuer.ProjectFileExport.ContextMenu.PreviewMouseMove -=
                    new MouseEventHandler(this.ContextMenu_PreviewMouseMove);
                m_OwnerUserCtrl.Menuer.btnProjectSave.ContextMenu.PreviewMouseMove -=
                    new MouseEventHandler(this.ContextMenu_PreviewMouseMove);
                m_OwnerUserCtrl.moveStart.ContextMenu.PreviewMouseMove -=
                    new MouseEventHandler(this.ContextMenu_PreviewMouseMove);

                // Clearing the field makes a later call return at once.
                m_PbFullScreenDisplayMgr = null;
            }
        }

        /// <summary>
        /// 初始化界面资源
        /// </summary>
        private void InitLayoutElements()
        {
            //Control Area Grid
            if (null == m_PlayGrid) return;

            // Looks up the owner's elements by name; any lookup can return null.
            m_PlayStateGrid = PbVisualTreeHelp.FindChildElementByName(m_PlayGrid, "gPlayState") as Grid;

            //Menu Area
            m_MenuArea = PbVisualTreeHelp.FindChildElementByName(m_MenuGrid, "Menuer") as MenuArea;
            // The export button is found by the name "moveStart" inside the menu grid.
            m_BtnExport = PbVisualTreeHelp.FindChildElementByName(m_MenuGrid, "moveStart") as PolyModeButton;

            // These two menu items cannot take focus during full screen; Closed restores them.
            m_MenuArea.menuTitleContentEdit.Focusable = false;
            m_MenuArea.menuBGMChange.Focusable = false;

            // An element can have only one parent, so each borrowed element is removed from the
            // owner grid before being added to this window.
            if (null != m_PlayStateGrid)
            {
                // Removes the play-state grid from the owner's play grid.
                m_PlayGrid.Children.Remove(m_PlayStateGrid);

                this.playStatePart.Children.Add(m_PlayStateGrid);
            }

            // Moves the menu area into this window's menu row.
            if (null != m_MenuArea)
            {
                m_MenuGrid.Children.Remove(m_MenuArea);

                // The menu goes in column 0 of menuRow and the export button in column 1;
                // ReleaseLayoutElements sets the same columns for the owner grid.
                Grid.SetColumn(m_MenuArea, 0);

                this.menuRow.Children.Add(m_MenuArea);
            }

            // Moves the export button into this window's menu row.
            if (null != m_BtnExport)
            {
                m_MenuGrid.Children.Remove(m_BtnExport);

                Grid.SetColumn(m_BtnExport, 1);

                this.menuRow.Children.Add(m_BtnExport);
            }

            // The owner's volume controller is looked up by the name "volume".
            if (null != m_OwnerUserCtrl.GetPlayCtrlArea)
            {
                m_OriginalVolume =
                    PbVisualTreeHelp.FindChildElementByName(m_OwnerUserCtrl.GetPlayCtrlArea, "volume") as VolumeController;

                if (null != m_OriginalVolume)
                {
                    // The local mute flag starts from the controller's current state.
                    m_IsMuting = m_OriginalVolume.IsMuted;
                }
            }

            // The buttons start in a look that matches the owner's current play status.
            InitPlayButtonStyle();

            // Focus goes to the export button when it is enabled, otherwise to the project file
            // export button.
            if (m_OwnerUserCtrl.moveStart.IsEnabled)
            {
                    // 导出电影按钮有焦点
                    m_OwnerUserCtrl.moveStart.Focus();
            }
            else
            {
                    // 项目文件导出按钮有焦点
                    m_OwnerUserCtrl.Menuer.ProjectFileExport.Focus();
            }
        }

        /// <summary>
        /// 初始化2D、3D模式按钮的字符串资源
        /// </summary>
        private void InitSwitchString()
        {
            // Fills the 2D/3D switch texts and tooltips and the 2D/3D preview labels from the
            // global string table.
            m_Switch2DString        = StringLoader.GlobalStringLoader.GetString("M_FPREV1_02_STR_4");
            m_Switch2DTooltipString = StringLoader.GlobalStringLoader.GetString("M_FPREV1_02_TIP_11_1");
            m_Switch3DString        = StringLoader.GlobalStringLoader.GetString("M_FPREV1_02_STR_5");
            m_Switch3DTooltipString = StringLoader.GlobalStringLoader.GetString("M_FPREV1_02_TIP_11_2");

            m_Preview2DString       = StringLoader.GlobalStringLoader.GetString("M_FPREV1_02_STR_3_1");
            m_Preview3DString       = StringLoader.GlobalStringLoader.GetString("M_FPREV1_02_STR_3_2");
        }

        /// <summary>
        /// 根据播放状态初始化播放按钮样式
        /// </summary>
        private void InitPlayButtonStyle()
        {
            // Only Playing shows the Pause button. Every other listed status, including
            // AutoPlaying, shows Play; unlisted statuses change nothing.
            switch (m_OwnerUserCtrl.GetPlayerArea.PlayStatus)
            {
                // Playing look.
                case PlayStatus.Playing:
                    SetStatus(BUTTON_HIDDENT);
                    break;
                // All these statuses get the paused look.
                case PlayStatus.Stopped:
                case PlayStatus.AutoPlaying:
                case PlayStatus.Paused:
                case PlayStatus.FastForwarding:
                case PlayStatus.Rewinding:
                case PlayStatus.FastForwardPaused:
                case PlayStatus.RewindPaused:
                case PlayStatus.Pausing:
                case PlayStatus.Stopping:
                    SetStatus(BUTTON_VISIBILE);
                    break;
                default:
                    break;
            }
        }
        #endregion

        #region 释放

        /// <summary>
        /// 释放播放控件资源
        /// </summary>
        private void ReleaseLayoutElements()
        {

            // A hidden play area is shown again first. The SkipToFill calls below then jump any
            // running storyboard to its end. Example: hidden at height 0, ShowPlayControlArea
            // starts the show storyboard, and SkipToFill sets the height straight to 170.
            if (!m_isPlayAreaShow)
            {
                ShowPlayControlArea(null, null);
            }
            // Jumps a running show storyboard to its final value.
            if (!m_isShowStoryCompleted)
            {
                m_ShowPlayAreaStoryboard.SkipToFill(this);
            }
            if (!m_isHideStoryCompleted)
            {
                m_HidePlayAreaStoryboard.SkipToFill(this);
            }

            // Without the owner's play grid there is nothing to hand back.
            if (null == m_PlayGrid) return;

            // Elements are handed back only when all three were found; otherwise they stay where
            // they are.
            if (null != m_PlayStateGrid
                && null != m_MenuArea
                && null != m_BtnExport)
            {
                this.playStatePart.Children.Remove(m_PlayStateGrid);

                this.menuRow.Children.Remove(m_MenuArea);
                this.menuRow.Children.Remove(m_BtnExport);

                // An open save context menu is closed before its button leaves this window.
                if (null != m_MenuArea.btnProjectSave &&
                    m_MenuArea.btnProjectSave.IsContextMenuOpen)
                {
                    m_MenuArea.btnProjectSave.IsContextMenuOpen = false;
                }

                // The owner grid uses column 0 for the menu, 1 for export and 2 for the play-state
                // grid.
                Grid.SetColumn(m_MenuArea, 0);

                Grid.SetColumn(m_BtnExport, 1);
                // The play-state grid goes in column 2 of the owner grid.
                Grid.SetColumn(m_PlayStateGrid, 2);

                m_PlayGrid.Children.Add(m_PlayStateGrid);

                m_MenuGrid.Children.Add(m_MenuArea);
                m_MenuGrid.Children.Add(m_BtnExport);
            }

            // Resets the mode label if one was set, then drops the reference.
            if (null != m_tbPlayMode)
            {
                m_tbPlayMode.Foreground = System.Windows.Media.Brushes.White;
                m_tbPlayMode.Visibility = Visibility.Collapsed;
                m_tbPlayMode = null;
            }
            // The owner's seek bar is returned to the time seek bar style.
            this.m_OwnerUserCtrl.GetPlayerArea.GetTimelinePlaySeekBar.ChangeSeekBarStyle(SeekBarStyle.StyleTimeSeekBar);

            // The references are dropped after the elements are handed back.
            m_OriginalVolume = null;
            m_PlayState = null;
            m_PlayStateGrid = null;
        }
        #endregion

        #region 人脸位置识别
        /// <summary>
        /// Can be called from a thread other than the UI thread. In that case the call is re-queued
        /// on the dispatcher with the same arguments and runs again on the UI thread.
        /// </summary>
        private void OnSeefrontFaceDetect(object sender, bool isFaceValid)
        {
            // On the UI thread, an invalid face position shows the location error message, and a
            // valid one hides whichever message is visible.
            if (this.Dispatcher.CheckAccess())
            {
                if (!isFaceValid)
                {
                    ShowFullScreenPreviewMessage(FullScreenPreviewMessageType.LocationErrorInfo);
                    return;
                }
                HideFullScreenPreviewMessage();                
            }
            else
            {
                // Re-queues this same handler on the UI thread with the same sender and face flag.
                this.Dispatcher.BeginInvoke(DispatcherPriority.Normal, new PbCore.PbFullScreenDisplayMgr.SeefrontFaceDetectHandler(OnSeefrontFaceDetect), sender, isFaceValid);
            }
        }

        #endregion

        /// <summary>
        /// Focus keeps the slider at full opacity.
        /// </summary>
        void VolumeSlider_GotFocus(object sender, RoutedEventArgs e)
        {
            VolumeSlider.Opacity = 1;
        }

        /// <summary>
        /// On losing focus, the slider dims to 0.6 only if the pointer is not over it.
        /// </summary>
        void VolumeSlider_LostFocus(object sender, RoutedEventArgs e)
        {
            // Stays at opacity 1 while the pointer is over the slider; VolumeSlider_MouseLeave
            // dims it later.
            if (VolumeSlider.IsMouseOver)
            {
                return;
            }

            VolumeSlider.Opacity = 0.6;
        }
        #endregion

        #endregion
    }
}
