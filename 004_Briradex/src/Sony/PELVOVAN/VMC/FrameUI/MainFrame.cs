/*
 * Hosts the application's main window. When the window loads it builds the navigator bar, the
 * flick container and a StateManager, then moves between screens through button clicks or through
 * single-finger flick gestures; both paths raise FlickToNext, FlickToPrevious or FlickToState.
 * StateManager calls back into OnStateChanged, which records the current state and sets up the
 * menu, the update items and the background. The window also drives a background image or looping
 * video, the volume and mute controls and their shortcuts, the preview-quality menu items and help
 * launching per state, and it saves and restores its geometry through PBEnvironment. StartState
 * must be set before the Loaded event, because the load handler enters that state once.
 */
using System;
using System.ComponentModel;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Automation.Peers;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Ink;
using System.Windows.Input;
using System.Windows.Markup;
using System.Windows.Media;
using System.Windows.Threading;
using System.Xml;
using Microsoft.Win32;
using PbApplication;
using PbCore;
using PbControls;
using PbResource;
using Sony.PELVOVAN.VMC.FrameUI;


namespace Sony.PELVOVAN.VMC.FrameUI
{
    /// <summary>
    /// MainWindow.xaml 的交互逻辑
    /// </summary>
    public partial class MainFrame : VMCMainWindow, INotifyPropertyChanged, IMessageBoxParent, System.Windows.Forms.IWin32Window, UIInterCmd
    {
        #region Inner Enum
        /// <summary>
        /// Parameterless delegate used to queue ChangeBackground onto the window's Dispatcher.
        /// </summary>
        private delegate void ChangeBackgroundHandle();
        public delegate void MenuAreaHander(object sender, RoutedEventArgs e);
        /// <summary>
        /// Numbering for the language ID returned by LanguageLoader.GetLanguageID. Values follow
        /// implicitly from NONE = 0, so ID 1 is SP_ENG and ID 2 is SP_CHN. GetHelpFileName casts
        /// the ID to this enum and maps each member to a help folder.
        /// </summary>
        public enum LANG_SUPPORT
        {
            NONE = 0,
            SP_ENG,
            SP_CHN,
            SP_CHW,
            SP_DEU,
            SP_KOR,
            SP_ESP,
            SP_RUS,
            SP_ITA,
            SP_JPN,
            SP_FRA,
            SP_NLD,
            SP_POL,
            SP_PTB
        }
        #endregion //Inner Enum
        #region Menu Event Procession
        /// <summary>
        /// Raised by the update menu item; RegistMainWindowEvent attaches OnPELVOVANUpdate to it
        /// while the window is loaded.
        /// </summary>
        public event MenuAreaHander PELVOVANUpdate;
        #endregion
        #region Framework

        /// <summary>
        /// Step added to or subtracted from VolumeSlider.Value by each volume-up or volume-down
        /// shortcut.
        /// </summary>
        private const double VOLUME_SMALL_CHANGE = 5.0;
        private const double VOLUME_MAX_VALUE = 100.0;
        private const double VOLUME_MIN_VALUE = 0.0;

        /// <summary>
        /// Help language folders. Each starts with a backslash because it is inserted between the
        /// help base folder and the \VMC\index.html file name. GetHelpFileName picks one, and
        /// OnStateChanged compares its result with HELP_PATH_JPN.
        /// </summary>
        private const string HELP_PATH_JPN = @"\JPN";
        private const string HELP_PATH_ENU = @"\ENU";
        private const string HELP_PATH_FRA = @"\FRA";
        private const string HELP_PATH_DEU = @"\DEU";
        private const string HELP_PATH_ITA = @"\ITA";
        private const string HELP_PATH_CHS = @"\CHS";
        private const string HELP_PATH_CHT = @"\CHT";
        private const string HELP_PATH_KOR = @"\KOR";
        private const string HELP_PATH_ESP = @"\ESP";
        private const string HELP_PATH_RUS = @"\RUS";
        private const string HELP_PATH_NLD = @"\NLD";
        private const string HELP_PATH_PLK = @"\PLK";
        private const string HELP_PATH_PTB = @"\PTB";

        /// <summary>
        /// Static elements shared by every instance, which the constructor adds to frameRoot. A WPF
        /// element accepts only one parent, so only one MainFrame can be built in a process.
        /// </summary>
        public static Grid materialPreviewGrid = new Grid();

        public static Border bgmBorder = new Border();

        private UCNavigator ucNavi;
        private FlickBox flickBox;
        private string _background;
        /// <summary>
        /// False while a stopped background video waits for its MediaEnded handler. During that
        /// wait, a further change of BackgroundPath attaches no second handler and queues
        /// ChangeBackground directly.
        /// </summary>
        private bool _canStop = true;
        private UIElement m_LastFocusedElement;
        private UIElement m_rootElement;
        /// <summary>
        /// Last state passed to OnStateChanged; the help handlers use it to pick the event entry
        /// they submit.
        /// </summary>
        private StateEnum state;

        /// <summary>
        /// Constructor.
        /// </summary>
        public MainFrame()
        {
            // InitializeComponent runs inside a LogFuncHelper scope so the XAML load is covered by
            // the function log. The named parts it creates, such as frameRoot and logoText, are
            // used right after.
            using (new LogFuncHelper())
            {
                InitializeComponent();
            }

            // The shared preview grid and the background-music border are added on top of the XAML
            // content; the border starts collapsed.
            this.frameRoot.Children.Add(materialPreviewGrid);

            bgmBorder.Visibility = Visibility.Collapsed;
            this.frameRoot.Children.Add(bgmBorder);            

            // The window title and the logo text both come from the same localized program-name
            // string.
            this.logoText.Text = StringLoader.GlobalStringLoader.GetString("PB_CMMN_PROGRAM_NAME");
            this.Title = StringLoader.GlobalStringLoader.GetString("PB_CMMN_PROGRAM_NAME");
        }

        private static RoutedCommand m_muteRoutedCommand = new RoutedCommand();
        private static RoutedCommand m_volumeUpRoutedCommand = new RoutedCommand();
        private static RoutedCommand m_volumeDownRoutedCommand = new RoutedCommand();
        //indicate  declare what state when start MainFrame 

        //declare default value  StateEnum.Begin
        StateEnum startState = StateEnum.Begin;

        /// <summary>
        /// State entered once by OnLoadedMainWindow; setting it after the window has loaded does
        /// not change the current screen.
        /// </summary>
        public StateEnum StartState
        {
            get
            {
                return this.startState;
            }
            set
            {
                this.startState = value;
            }
        }
        /// <summary>
        /// member of StateManager
        /// </summary>
        public StateManager StateMgr
        {
            get
            {
                return this.stateMgr;
            }
            set
            {
                this.stateMgr = value;
            }
        }
        /// <summary>
        /// Flick direction is to next.
        /// </summary>
        public event FlickToNextOrPrevious FlickToNext;

        /// <summary>
        /// Flick direction is to Previous.
        /// </summary>
        public event FlickToNextOrPrevious FlickToPrevious;

        /// <summary>
        /// Raised with a target state by the BGM and project buttons. FlickToNext and
        /// FlickToPrevious are raised by the next and previous buttons and by a finished flick
        /// gesture.
        /// </summary>
        public event FlickTo FlickToState;

        /// <summary>
        /// Also called with null arguments from OnTouchUpMainWindow when a flick passes its
        /// distance or speed threshold; with no subscriber nothing happens.
        /// </summary>
        private void OnClickButtonNext(object sender, RoutedEventArgs e)
        {
            using (new LogFuncHelper())
            {
                if (this.FlickToNext != null)
                {
                    this.FlickToNext();
                }
            }
        }

        private void OnClickButtonPrevious(object sender, RoutedEventArgs e)
        {
            using (new LogFuncHelper())
            {
                if (this.FlickToPrevious != null)
                {
                    this.FlickToPrevious();
                }
            }
        }

        private void OnClickButtonToBGM(object sender, RoutedEventArgs e)
        {
            if (FlickToState != null)
            {
                FlickToState(StateEnum.BGM);
            }
        }

        /// <summary>
        /// The project button goes to StateEnum.Begin, the same value startState defaults to.
        /// </summary>
        private void OnClickButtonToProject(object sender, RoutedEventArgs e)
        {
            if (FlickToState != null)
            {
                FlickToState(StateEnum.Begin);
            }
        }

        /// <summary>
        /// Builds the window in a fixed order. Event registration comes first, then styles and
        /// animation resources, then the navigator and flick box. The StateManager needs all of
        /// these and the Dispatcher before Init and ToState run. Only after the first state is
        /// entered are the volume observers attached and the window geometry restored. The
        /// power-management window is registered last, outside the logging scope, using the window
        /// handle.
        /// </summary>
        private void OnLoadedMainWindow(object sender, RoutedEventArgs e)
        {
            //for regist Volume Delegate
            this.RegistMainWindowEvent();

            using (LogFuncHelper logFunc = new LogFuncHelper())
            {
                // Display changes re-run the minimum-size clamp and resize frameRoot and
                // flickBorder through SystemEvents_DisplaySettingsChanged.
                SystemEvents.DisplaySettingsChanged += this.SystemEvents_DisplaySettingsChanged;

                //Add touch centric styles:
                var touchAppXaml = new Uri("pack://application:,,,/FrameUI/Style/TouchCentric/Common.xaml", UriKind.Absolute);
                // Merged before the style lookup below, so a NormalWindow style defined in these
                // dictionaries can be found there.
                var touchAppResDict = new ResourceDictionary();
                touchAppResDict.Source = touchAppXaml;
                Resources.MergedDictionaries.Add(touchAppResDict);

                // Read from the program's folder, whatever the working directory (a file opened
                // from Explorer starts the program in that file's folder).
                ResourceDictionary animationRes = (ResourceDictionary)XamlReader.Load(XmlReader.Create(System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "FrameUI/Animation/Animations.xml")));
                this.Resources.MergedDictionaries.Add(animationRes);

                logFunc.LogNormal("MergedDictionaries of TouchCentric style");
                // If no resource is named NormalWindow, or the resource is not a Style, the window
                // keeps its XAML style.
                object styleFind = this.TryFindResource("NormalWindow");

                if (styleFind != null)
                {
                    Style unifyStyle = styleFind as Style;
                    if (unifyStyle != null)
                    {
                        this.Style = unifyStyle;
                    }
                }
                logFunc.LogNormal("Set Style");

                //insert top navi bar dock:
                this.ucNavi = new UCNavigator();
                // The navigator is docked at the top of topDoc with a fixed margin; StateManager
                // receives it as NaviInstance.
                DockPanel.SetDock(ucNavi, Dock.Top);
                ucNavi.Margin = new Thickness(20, 54, 10, 0);
                topDoc.Children.Add(ucNavi);

                //insert flick box:
                this.flickBox = new FlickBox();
                flickBorder.Child = flickBox;

                // StateManager gets the window, flick box, navigator and Dispatcher before Init;
                // ToState then enters startState, which defaults to StateEnum.Begin.
                StateMgr = new StateManager();
                StateMgr.MainWindowInstance = this;
                StateMgr.FlickBoxInstance = this.flickBox;
                StateMgr.NaviInstance = this.ucNavi;
                StateMgr.UiDispatcher = this.Dispatcher;
                StateMgr.Init();

                StateMgr.ToState(this.startState);
                logFunc.LogNormal("To(StateEnum.Project)");

                //for volume change control registe
                //为m_VolumeSlider控件和m_BtnMuting控件注册关联相应的控件注册VolumeObserver：
                VolumeControl.Instance.RegisteVolumeObserver(this.btnMuting, this.VolumeSlider, this.btnIsMuting);

                // fix the bug that window actived but its caption still inactive
                this.Activate();

                // PBEnvironment.WindowMaximize holds "1" or "0", as written by OnClosing. For "1"
                // the window is maximized and the saved size and position are also assigned. Any
                // other value than "1" or "0" leaves the XAML size and position.
                if (PBEnvironment.WindowMaximize == "1")
                {
                    this.WindowState = WindowState.Maximized;
                    this.Width = PBEnvironment.Width;
                    this.Height = PBEnvironment.Height;
                    this.Left = PBEnvironment.Left;
                    this.Top = PBEnvironment.Top;
                }

                if (PBEnvironment.WindowMaximize == "0")
                {
                    this.Width = PBEnvironment.Width;
                    this.Height = PBEnvironment.Height;
                    this.Left = PBEnvironment.Left;
                    this.Top = PBEnvironment.Top; 
                } 

                var screenWidth = 0.0;
                var screenHeight = 0.0;
                screenWidth = SystemParameters.PrimaryScreenWidth;
                screenHeight = SystemParameters.PrimaryScreenHeight;
                // If either minimum exceeds the primary screen, both minimums are replaced by the
                // screen size. Example: MinWidth 1024 and MinHeight 768 on a 1280 × 720 screen
                // give MinHeight 720 and MinWidth 1280, because both are assigned once the height
                // check fails.
                if (this.MinHeight > screenHeight || this.MinWidth > screenWidth)
                {
                    this.MinHeight = screenHeight;
                    this.MinWidth = screenWidth;
                }

                // frameRoot follows the window's actual size and flickBorder follows frameRoot, so
                // a window resize reaches the flick box through both handlers in turn. The
                // explicit sizing just after covers the present size, which these new handlers
                // have not yet been told about.
                this.SizeChanged += new SizeChangedEventHandler(this.OnSizeChangedMainWindow);
                this.frameRoot.SizeChanged += new SizeChangedEventHandler(this.frameRoot_SizeChanged);
                this.frameRoot.Width = this.ActualWidth;
                this.frameRoot.Height = this.ActualHeight;
                this.flickBorder.Width = this.frameRoot.ActualWidth;
                this.flickBorder.Height = this.frameRoot.ActualHeight;
            } //end Using

            // Handle comes from WindowHandleGetter; OnUnloadedMainWindow detaches the same handle.
            PbProjectMgr.SetPowerManageWindow(this.Handle);
        }

        

        /// <summary>
        /// Second link of the resize chain: flickBorder copies frameRoot's actual size after
        /// OnSizeChangedMainWindow sets frameRoot.
        /// </summary>
        void frameRoot_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            this.flickBorder.Width = this.frameRoot.ActualWidth;
            this.flickBorder.Height = this.frameRoot.ActualHeight;
        }

        /// <summary>
        /// Same clamp as in OnLoadedMainWindow, applied when the display configuration changes,
        /// followed by a full resize of frameRoot and flickBorder.
        /// </summary>
        private void SystemEvents_DisplaySettingsChanged(Object sender, EventArgs e)
        {
            var screenWidth = 0.0;
            var screenHeight = 0.0;
            screenWidth = SystemParameters.PrimaryScreenWidth;
            screenHeight = SystemParameters.PrimaryScreenHeight;
            if (this.MinHeight > screenHeight || this.MinWidth > screenWidth)
            {
                this.MinHeight = screenHeight;
                this.MinWidth = screenWidth;
            }

            this.frameRoot.Width = this.ActualWidth;
            this.frameRoot.Height = this.ActualHeight;

            this.flickBorder.Width = this.frameRoot.ActualWidth;
            this.flickBorder.Height = this.frameRoot.ActualHeight;
        }


        /// <summary>
        /// First link of the resize chain. A change to frameRoot's size raises its SizeChanged
        /// event, which then resizes flickBorder.
        /// </summary>
        private void OnSizeChangedMainWindow(object sender, SizeChangedEventArgs e)
        {
            this.frameRoot.Width = this.ActualWidth;
            this.frameRoot.Height = this.ActualHeight;
        }



        /// <summary>
        /// Lets the user drag the window by its top band, only in the normal window state. Dragging
        /// starts only when the pointer's Y is greater than 0 and at most 71. A position of exactly
        /// (0, 0) is ignored.
        /// </summary>
        private void MoveWindow(object sender, MouseButtonEventArgs e)
        {
            if (mainWindow.WindowState == WindowState.Normal)
            {
                Point point = new Point(0, 0);

                point = e.GetPosition(mainWindow);
                //Determine that Mouse event caused by Load Window
                if (point.X == 0 && point.Y == 0)
                {
                    return;
                }
                if (point.Y > 0 && point.Y <= 71)
                {
                    mainWindow.DragMove();
                }
            }
        }

        /// <summary>
        /// Undoes the subscriptions made on load and by SetPelvovanUpdateMenu: the power-management
        /// window, the update and deactivation handlers, the volume observers and the update error
        /// handler.
        /// </summary>
        private void OnUnloadedMainWindow(object sender, RoutedEventArgs e)
        {
            PbCore.PbProjectMgr.DettachPowerManageWindow(this.Handle);
            UnRegistMainWindowEvent();
            //取消m_VolumeSlider控件和m_BtnMuting控件和相应的控件的关联：
            VolumeControl.Instance.UnRegisteVolumeObserver(this.btnMuting, this.VolumeSlider, this.btnIsMuting);
            PbPelvovanUpdateManager.OccurErrored -= this.PbPelvovanUpdateManager_OccurErrored;
        }

        #region helper methods

        /// <summary>
        /// when the state of StateMgr changed
        /// this method will be call to process method
        /// </summary>
        /// <param name="oldValue">return the old state;Default:StateEnum.Material</param>
        /// <param name="newValue">return the new state</param>
        internal void OnStateChanged(StateEnum oldValue, StateEnum newValue)
        {
            // Records the new state for the help handlers, then sets up the window chrome. Preview
            // shows the context menu instead of the menu button, shows the feedback item only when
            // help resolves to Japanese, and refreshes the update items and the quality handler.
            // Template and BGM swap back to the menu button but keep the background. Every other
            // state also clears BackgroundPath, which shows the still background and stops a
            // playing video.
            this.state = newValue;

            switch (newValue)
            {
                case StateEnum.Preview:

                    this.MenuContext.Visibility = Visibility.Visible;
                    this.MenuButton.Visibility = Visibility.Collapsed;
                    if (GetHelpFileName() == HELP_PATH_JPN)
                    {
                        this.MenuYoshimune.Visibility = Visibility.Visible;
                        this.Separator1.Visibility = Visibility.Visible;
                    }
                    // Called on each entry to Preview, so the update menu reflects the current app
                    // settings and download state every time.
                    SetPelvovanUpdateMenu();
                    InitSizeAndQulity();
                    break;
                case StateEnum.Template:
                case StateEnum.BGM:
                    this.MenuContext.Visibility = Visibility.Collapsed;
                    this.MenuButton.Visibility = Visibility.Visible;

                    break;
                default:
                    this.BackgroundPath = string.Empty;
                    this.MenuContext.Visibility = Visibility.Collapsed;
                    this.MenuButton.Visibility = Visibility.Visible;
                    break;
            }
        }

        private void OnClickButtonExit(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        private void OnClickButtonNormal(object sender, RoutedEventArgs e)
        {
            // Toggles between normal and maximized; any other state, such as minimized, becomes
            // normal. On leaving maximized, the window moves back to the saved PBEnvironment
            // position rather than the last dragged one.
            this.WindowState = (this.WindowState == WindowState.Normal) ? WindowState.Maximized : WindowState.Normal;
            if (this.WindowState != WindowState.Maximized)
            {
                this.Top = PBEnvironment.Top;
                this.Left = PBEnvironment.Left;
            }

            if (this.btnMax.Visibility == Visibility.Visible) this.btnMax.Focus();
            else this.btnNormal.Focus();
        }


        private void OnClickButtonMin(object sender, RoutedEventArgs e)
        {
            this.WindowState = WindowState.Minimized;
        }
        #endregion helper methods
        #region Property Changed Event and Handler

        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Raises PropertyChanged with the given name when any listener is attached.
        /// </summary>
        protected virtual void OnPropertyChanged(string propertyName)
        {
            {
                if (PropertyChanged != null)
                {
                    PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
                }
            }
        }

        #endregion

        #region Single Touch support

        private StateManager stateMgr;

        // when the touch distance from begin point > offsetToBeginFlick (by 枚)
        // start flicking
        double offsetToBeginFlick = 5.0d;

        // when the flick distance > offsetToFlick (by screen width),
        // try to flick to another main state
        double offsetToFlick = 0.25d;

        // when the flick distance < offsetToFlick but speed > highSpeed
        // (unit: 枚px/ms )
        // also try to flick
        double highSpeed = 1.0d;

        /// <summary>
        /// Axis lock for the current gesture. It is null until the finger leaves the dead zone,
        /// then true for horizontal and false for vertical. Touch down ignores new touches while it
        /// is non-null, so a second finger cannot restart a locked gesture.
        /// </summary>
        System.Nullable<bool> isMoveHori = null;

        // Touch Properties
        TouchDevice touchDevice;

        /// <summary>
        /// Flick box offsets at touch down. The horizontal drag is computed from baseOffX plus the
        /// total finger travel, and the direction checks compare against both offsets.
        /// </summary>
        double baseOffX;
        double baseOffY;

        /// <summary>
        /// Timestamp of the touch down in milliseconds; OnTouchUpMainWindow divides the travel by
        /// the elapsed ticks to get the speed.
        /// </summary>
        int baseTimeTick;

        /// <summary>
        /// Touch-down position; total travel, used for the distance thresholds and the horizontal
        /// placement, is measured from here.
        /// </summary>
        System.Windows.Point basePoint = new Point();

        /// <summary>
        /// Position at the last accepted move; the per-move delta, used for the axis lock and the
        /// vertical step, is measured from here.
        /// </summary>
        double offValueX;
        double offValueY;

        /// <summary>
        /// True when the touch started on an element that may be flicked. When false, the box does
        /// not move, but the touch is still tracked so its state is reset on release.
        /// </summary>
        bool isFlicking = false;


        /// <summary>
        /// Starts tracking a touch unless a gesture is already axis-locked or StateManager is
        /// animating. It stores the touch-down point, time, device and current flick box offsets.
        /// It then walks from the hit element up through its visual parents, and if any of them is
        /// a Slider, Button or ListView, it clears isFlicking so the touch does not drag the box.
        /// </summary>
        private void OnTouchDownMainWindow(object sender, TouchEventArgs e)
        {
            // A touch that arrives while a gesture is axis-locked is marked handled and otherwise
            // ignored.
            if (this.isMoveHori != null)
            {
                e.Handled = true;
                return;
            }

            if (this.stateMgr.IsInAnimation)
                return;

            TouchPoint point = e.GetTouchPoint(this);
            basePoint = point.Position;

            this.touchDevice = e.TouchDevice;
            this.baseTimeTick = e.Timestamp;
            offValueX = basePoint.X;
            offValueY = basePoint.Y;

            this.isMoveHori = null;

            this.baseOffX = this.flickBox.OffsetH;
            this.baseOffY = this.flickBox.OffsetV;

            isFlicking = true;
            //can not stand when slidering slider 
            var hit = VisualTreeHelper.HitTest(this, point.Position);
            if (hit != null)
            {
                // A match on the hit element or on any visual ancestor clears isFlicking and ends
                // the walk at once.
                Type[] nonSupportedTypes = new Type[] { typeof(Slider), typeof(Button), typeof(ListView) };
                for (var visual = hit.VisualHit as DependencyObject; visual != null; visual = VisualTreeHelper.GetParent(visual))
                {
                    foreach (Type type in nonSupportedTypes)
                    {
                        if (type.IsInstanceOfType(visual))
                        {
                            isFlicking = false;
                        }
                    }
                    if (isFlicking == false)
                        return;
                }
            }
        }

        /// <summary>
        /// Handles only the tracked device. The first move beyond the dead zone locks the axis
        /// without moving anything. Later moves drag the flick box along that axis and tell it
        /// which neighbor to show, as long as StateManager allows that direction.
        /// </summary>
        private void OnTouchMoveMainWindow(object sender, TouchEventArgs e)
        {
            if (this.touchDevice == null || e.TouchDevice != this.touchDevice)
                return;

            TouchPoint point = e.GetTouchPoint(this.Parent as IInputElement);

            double off_x;
            double off_y;

            off_x = point.Position.X - offValueX; //using this value to detect the flick direction.
            off_y = point.Position.Y - offValueY;

            // before detect

            if (this.isMoveHori == null)
            {
                // Dead zone: the gesture stays undecided while both axes are within
                // offsetToBeginFlick (5) of the last accepted point. Example: a move of (4, 3)
                // returns here, while (8, 3) passes and locks horizontal because 8 ≥ 3. Ties go to
                // horizontal.
                if (Math.Abs(off_x) <= offsetToBeginFlick && Math.Abs(off_y) <= offsetToBeginFlick)
                    return;

                if (Math.Abs(off_x) >= Math.Abs(off_y))
                {
                    this.isMoveHori = true;
                    return;
                }
                else
                {
                    this.isMoveHori = false;
                    return;
                }
            }

            // off_xx and off_yy are total travel since touch down, while off_x and off_y are
            // travel since the last accepted move.
            double off_xx;
            double off_yy;
            //  using these 2 values for flicking.
            off_xx = point.Position.X - basePoint.X;
            off_yy = point.Position.Y - basePoint.Y;

            if (isFlicking)
            {
                if (this.isMoveHori.Value)
                {
                    if (off_x < 0) // move left, value decrease
                    {

                        // Allowed when StateManager permits this direction, or when the finger
                        // comes back over ground already covered the other way. Example: after
                        // dragging 30 to the right, baseOffX − OffsetH is −30, so coming back to
                        // 10 right gives 10 ≥ −30 and the box follows. Starting from the base, a
                        // move to −5 gives −5 ≥ 0, which fails.
                        if (this.stateMgr.CanFlickDirection(FlickDirection.Right) || off_xx >= baseOffX - this.flickBox.OffsetH)
                        {
                            // The horizontal offset is set absolutely from the base offset plus
                            // the total travel, so skipped moves do not add up to an error;
                            // offValueX/Y advance only when the box moves.
                            this.flickBox.OffsetH = baseOffX + point.Position.X - basePoint.X;
                            offValueX = point.Position.X;
                            offValueY = point.Position.Y;
                            this.flickBox.SetNextShow();

                        }
                    }
                    else // move right
                    {
                        // Mirror of the left case: allowed when StateManager permits this
                        // direction, or when the finger is returning from an earlier leftward
                        // drag.
                        if (this.stateMgr.CanFlickDirection(FlickDirection.Left) || off_xx <= baseOffX - this.flickBox.OffsetH)
                        {
                            this.flickBox.OffsetH = baseOffX + point.Position.X - basePoint.X;
                            offValueX = point.Position.X;
                            offValueY = point.Position.Y;
                            this.flickBox.SetPreviousShow();
                        }

                    }
                }
                else // vertical move
                {
                    if (off_y < 0) // move up
                    {
                        if (this.stateMgr.CanFlickDirection(FlickDirection.Down) || off_yy >= baseOffY - this.flickBox.OffsetV)
                        {
                            // The vertical offset grows by the per-move delta rather than being
                            // set from total travel; off_y is measured from the last accepted
                            // point, which is updated right after.
                            this.flickBox.OffsetV += off_y;
                            offValueX = point.Position.X;
                            offValueY = point.Position.Y;
                            this.flickBox.SetNextShow();

                        }
                    }
                    else // move down
                    {
                        if (this.stateMgr.CanFlickDirection(FlickDirection.Up) || off_yy <= baseOffY - this.flickBox.OffsetV)
                        {
                            this.flickBox.OffsetV += off_y;
                            offValueX = point.Position.X;
                            offValueY = point.Position.Y;
                            this.flickBox.SetPreviousShow();

                        }
                    }
                }
            }
        }

        /// <summary>
        /// The touch left the window. A locked gesture snaps the flick box back to its current
        /// page, and all tracking is cleared without changing the state.
        /// </summary>
        private void OnTouchLeaveMainWindow(object sender, TouchEventArgs e)
        {
            if (this.touchDevice == null || e.TouchDevice != this.touchDevice)
                return;

            if (this.isMoveHori != null)
            {
                this.flickBox.ResetCurrent(true);
                this.isMoveHori = null;
            }
            this.baseTimeTick = 0;
            this.touchDevice = null;
            isFlicking = false;
        }

        /// <summary>
        /// Decides the outcome of the flick on release. Along the locked axis, travel beyond a
        /// quarter of the window size, or a speed above highSpeed, moves to the previous screen for
        /// positive travel or the next screen for negative travel, when StateManager allows it.
        /// Otherwise, and for short slow gestures, StateManager resets the current page. Once past
        /// the axis-lock check, tracking is cleared at the end.
        /// </summary>
        private void OnTouchUpMainWindow(object sender, TouchEventArgs e)
        {
            if (this.touchDevice == null || e.TouchDevice != this.touchDevice)
                return;

            // A touch that never left the dead zone counts as a tap and returns here without
            // resetting the tracking fields; the next touch down overwrites them.
            if (this.isMoveHori == null)
                return;

            int touchTimeTick = e.Timestamp;
            TouchPoint point = e.GetTouchPoint(this.Parent as IInputElement);

            if (isFlicking)
            {
                if (this.isMoveHori.Value)
                {
                    double dis_x = point.Position.X - basePoint.X;
                    // Example: in a 1200-wide window the distance threshold is 300, so 320 to the
                    // right goes to previous. A move of 150 in 100 ms is 1.5 per ms, which is also
                    // above highSpeed (1.0). This test runs first, so rightward travel never
                    // reaches the next-screen branch.
                    if (dis_x > this.ActualWidth * this.offsetToFlick
                        || (dis_x / (touchTimeTick - this.baseTimeTick) > this.highSpeed)) // to previous
                    {
                        // Horizontal flicks ask CanPreviousTo and CanNextTo, while the vertical
                        // ones below ask CanFlickDirection.
                        if (this.stateMgr.CanPreviousTo())
                        {
                            this.OnClickButtonPrevious(null, null);
                        }
                        else
                        {
                            this.stateMgr.ResetCurrent(true);
                        }
                    }
                    else if (dis_x <= -this.ActualWidth * this.offsetToFlick
                        || dis_x / (touchTimeTick - this.baseTimeTick) < -this.highSpeed) // to next
                    {
                        {
                            if (this.stateMgr.CanNextTo())
                            {
                                this.OnClickButtonNext(null, null);
                            }
                            else
                            {
                                this.stateMgr.ResetCurrent(true);
                            }
                        }
                    }
                    else
                    {
                        this.stateMgr.ResetCurrent(true);
                    }
                }
                else
                {
                    // Same rules on the vertical axis, measured against ActualHeight: downward
                    // travel goes to previous and upward travel to next.
                    double dis_y = point.Position.Y - basePoint.Y;

                    if (dis_y > this.ActualHeight * this.offsetToFlick
                        || (dis_y / (touchTimeTick - this.baseTimeTick) > this.highSpeed)) // to previous
                    {
                        if (this.stateMgr.CanFlickDirection(FlickDirection.Up))
                        {
                            this.OnClickButtonPrevious(null, null);
                        }
                        else
                        {
                            this.stateMgr.ResetCurrent(true);
                        }
                    }
                    else if (dis_y <= -this.ActualHeight * this.offsetToFlick
                        || dis_y / (touchTimeTick - this.baseTimeTick) < -this.highSpeed) // to next
                    {
                        if (this.stateMgr.CanFlickDirection(FlickDirection.Down))
                        {
                            this.OnClickButtonNext(null, null);
                        }
                        else
                        {
                            this.stateMgr.ResetCurrent(true);
                        }
                    }
                    else
                    {
                        this.stateMgr.ResetCurrent(true);
                    }
                }
            }
            // Clears tracking so the next touch down starts a fresh gesture.
            this.isMoveHori = null;
            this.baseTimeTick = 0;
            this.touchDevice = null;
            isFlicking = false;
        }



        #endregion

        #region Background

        /// <summary>
        /// Entry point for a new background source; passing null or whitespace reverts to the still
        /// background.
        /// </summary>
        public void OnBackgroundChanged(string bgSrc)
        {
            this.BackgroundPath = bgSrc;
        }

        /// <summary>
        /// Setting a path picks the background by file extension. Empty input shows the still grid,
        /// collapses the animated grid and stops the video. Images show only the still grid. Videos
        /// show both grids, with the animated one at 65% opacity, and queue ChangeBackground
        /// through a Task that BeginInvokes it on the UI thread. A path equal to the current one,
        /// ignoring case, changes nothing, and any other extension only records the path.
        /// </summary>
        public string BackgroundPath
        {
            get
            {
                return this._background;
            }
            private set
            {
                if (string.IsNullOrWhiteSpace(value))
                {
                    this.stillBackgroundGrid.Visibility = Visibility.Visible;
                    this.animateBackgroundGrid.Visibility = Visibility.Collapsed;
                    if (this.backVideo.HasVideo)
                    {
                        this.backVideo.Stop();
                    }
                }
                else if (string.Compare(this._background, value, true, CultureInfo.CurrentUICulture) != 0)
                {
                    if (value.EndsWith(".jpg", StringComparison.OrdinalIgnoreCase)
                        || value.EndsWith(".png", StringComparison.OrdinalIgnoreCase)
                        || value.EndsWith(".jpeg", StringComparison.OrdinalIgnoreCase))
                    {
                        this.stillBackgroundGrid.Visibility = Visibility.Visible;
                        this.animateBackgroundGrid.Visibility = Visibility.Hidden;
                    }
                    else if (value.EndsWith(".wmv", StringComparison.OrdinalIgnoreCase)
                        || value.EndsWith(".mp4", StringComparison.OrdinalIgnoreCase)
                        || value.EndsWith(".mpg", StringComparison.OrdinalIgnoreCase))
                    {
                        this.stillBackgroundGrid.Visibility = Visibility.Visible;
                        this.animateBackgroundGrid.Visibility = Visibility.Visible;
                        this.animateBackgroundGrid.Opacity = 0.65;
                        // When a video is already playing, it is stopped and the switch waits for
                        // a one-shot MediaEnded handler. That handler removes itself and queues
                        // ChangeBackground only if LoadedBehavior is Stop at that moment.
                        if (this.backVideo.HasVideo && this.backVideo.LoadedBehavior == MediaState.Play && this._canStop)
                        {
                            this._canStop = false;
                            this.backVideo.Stop();
                            RoutedEventHandler handler = null;
                            handler = (s, args) =>
                            {
                                this.backVideo.MediaEnded -= handler;
                                if (this.backVideo.LoadedBehavior == MediaState.Stop)
                                {
                                    this._canStop = true;
                                    Task changeTask = new Task(() => this.Dispatcher.BeginInvoke(new ChangeBackgroundHandle(this.ChangeBackground)));
                                    changeTask.Start();
                                }
                            };
                            this.backVideo.MediaEnded += handler;
                        }
                        else
                        {
                            Task changeTask = new Task(() => this.Dispatcher.BeginInvoke(new ChangeBackgroundHandle(this.ChangeBackground)));
                            changeTask.Start();
                        }
                    }
                }
                // Stored after the branches. Any queued ChangeBackground runs on the UI thread
                // after this setter returns, so it reads the new value.
                this._background = value;
            }
        }

        /// <summary>
        /// Loads and plays _background in the video element on the UI thread; when called from
        /// another thread, it re-queues itself at SystemIdle priority.
        /// </summary>
        private void ChangeBackground()
        {
            if (this.CheckAccess())
            {
                this.backVideo.Source = new Uri(this._background, UriKind.RelativeOrAbsolute);
                this.backVideo.Stretch = Stretch.UniformToFill;
                this.backVideo.Play();
                return;
            }

            this.Dispatcher.BeginInvoke(DispatcherPriority.SystemIdle, new ChangeBackgroundHandle(this.ChangeBackground));
        }

        /// <summary>
        /// Restarts the background video from zero when it ends, so it loops.
        /// </summary>
        private void OnMediaEndedBackVideo(object sender, RoutedEventArgs e)
        {
            this.backVideo.Position = new TimeSpan(0, 0, 0, 0, 0);
            this.backVideo.Play();
        }

        /// <summary>
        /// When isShow is false, the logo and navigator are hidden with Hidden, which keeps their
        /// layout space.
        /// </summary>
        public void ShowHideTopDock(bool isShow)
        {
            if (isShow && this.ucNavi != null && this.logoText != null)
            {
                this.logoText.Visibility = Visibility.Visible;
                this.ucNavi.Visibility = Visibility.Visible;
                return;
            }

            this.logoText.Visibility = Visibility.Hidden;
            this.ucNavi.Visibility = Visibility.Hidden;
        }

        #endregion

        #region Volume Control

        /// <summary>
        /// The volume slider is fully opaque while the mute button or the slider is hovered,
        /// pressed or focused, and drops to 0.6 otherwise.
        /// </summary>
        private void btnMuting_MouseEnter(object sender, MouseEventArgs e)
        {
            this.VolumeSlider.Opacity = 1;
        }

        private void btnMuting_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            this.VolumeSlider.Opacity = 1;
        }

        private void btnMuting_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            this.VolumeSlider.Opacity = 0.6;
        }

        private void btnMuting_MouseLeave(object sender, MouseEventArgs e)
        {
            // Leaving with the mouse keeps the slider opaque while it has focus.
            if (this.VolumeSlider.IsFocused)
            {
                return;
            }

            this.VolumeSlider.Opacity = 0.6;
        }

        private void VolumeSlider_MouseEnter(object sender, MouseEventArgs e)
        {
            this.VolumeSlider.Opacity = 1;
        }

        private void VolumeSlider_MouseLeave(object sender, MouseEventArgs e)
        {
            if (this.VolumeSlider.IsFocused)
            {
                return;
            }

            this.VolumeSlider.Opacity = 0.6;
        }

        /// <summary>
        /// The muted-state button forwards its click to btnMuting, so btnMuting_Click handles both
        /// buttons.
        /// </summary>
        private void btnIsMuting_Click(object sender, RoutedEventArgs e)
        {
            this.btnMuting.RaiseEvent(e);
        }

        /// <summary>
        /// Each click leaves one of the two mute buttons visible and the other hidden, based on
        /// btnMuting's visibility. Focus then moves from the button just hidden to the one just
        /// shown.
        /// </summary>
        private void btnMuting_Click(object sender, RoutedEventArgs e)
        {
            if (this.btnMuting.Visibility == Visibility.Visible)
            {
                this.btnMuting.Visibility = Visibility.Hidden;
                this.btnIsMuting.Visibility = Visibility.Visible;
            }
            else
            {
                this.btnMuting.Visibility = Visibility.Visible;
                this.btnIsMuting.Visibility = Visibility.Hidden;
            }

            if (this.btnMuting.IsFocused)
            {
                this.btnIsMuting.Focus();
            }
            else if (this.btnIsMuting.IsFocused)
            {
                this.btnMuting.Focus();
            }
        }

        /// <summary>
        /// Stores the value in Tag and, if the muted button is showing, switches back to the
        /// unmuted one, so moving the slider clears the muted look.
        /// </summary>
        private void m_VolumeSlider_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            this.VolumeSlider.Tag = this.VolumeSlider.Value;
            if (this.btnIsMuting.Visibility == Visibility.Visible)
            {
                this.btnMuting.Visibility = Visibility.Visible;
                this.btnIsMuting.Visibility = Visibility.Hidden;
            }
        }

        public void SetPelvovanUpdateMenuEnable(bool enable)
        {
            menuPELVOVANUpdate5.IsEnabled = enable;
        }

        private bool IsPELVOVANUpdateAvailable()
        {
            return true;
        }

        private bool IsPELVOVANUpdateHomePageAvailable()
        {
            return true;
        }

        private void GetPELVOVANUpdateSetting()
        {
            if (IsPELVOVANUpdateAvailable())
            {
                bool ifContentExist = false;
                string strContent = string.Empty;
                if (ifContentExist)
                {
                    menuPELVOVANUpdate5.Header = strContent + "(_C)";
                }
                menuPELVOVANUpdateHomePage.Visibility = Visibility.Visible;
                Separator1.Visibility = Visibility.Visible;
            }

            if (IsPELVOVANUpdateHomePageAvailable())
            {
                bool ifContentExist = false;
                string strContent = string.Empty;
                if (ifContentExist)
                {
                    menuPELVOVANUpdateHomePage.Header = strContent + "(_G)";
                }
                menuPELVOVANUpdateHomePage.Visibility = Visibility.Visible;
                Separator1.Visibility = Visibility.Visible;
            }
        }

        /// <summary>
        /// Raises PELVOVANUpdate, which starts the update through OnPELVOVANUpdate, then disables
        /// the item; with no subscriber the item stays enabled.
        /// </summary>
        private void OnMenuPELVOVANUpdateClick(object sender, RoutedEventArgs e)
        {
            if (this.PELVOVANUpdate != null)
            {
                PELVOVANUpdate(sender, e);
                // Disabled right after raising, so a second click cannot start another update.
                // PbPelvovanUpdateManager_OccurErrored re-enables it when an update command fails.
                menuPELVOVANUpdate5.IsEnabled = false;
            }
        }

        private void OnMenuPELVOVANUpdateHomePageClick(object sender, RoutedEventArgs e)
        {
            if (this.PELVOVANUpdateHomePage != null)
            {
                PELVOVANUpdateHomePage(sender, e);
            }
        }

        /// <summary>
        /// Runs on each entry to Preview. When the app enables menu checks, each item is shown only
        /// if it is enabled and has non-empty content, and its header is that content plus an
        /// access-key suffix (_C or _G). A running download keeps the update item disabled. It also
        /// subscribes the error handler each time it runs.
        /// </summary>
        private void SetPelvovanUpdateMenu()
        {
            if (PbApplication.AppManager.CurrentApp.IsMenuCheck)
            {
                if (PbApplication.AppManager.CurrentApp.UpdateEnable && (!string.IsNullOrEmpty(PbApplication.AppManager.CurrentApp.PelvovanUpdateContent)))
                {
                    menuPELVOVANUpdate5.Header = PbApplication.AppManager.CurrentApp.PelvovanUpdateContent + "(_C)";
                    menuPELVOVANUpdate5.Visibility = Visibility.Visible;
                    Separator1.Visibility = Visibility.Visible;
                }
                if (PbApplication.AppManager.CurrentApp.HomePageEnable && (!string.IsNullOrEmpty(PbApplication.AppManager.CurrentApp.HomePageContent)))
                {
                    menuPELVOVANUpdateHomePage.Header = PbApplication.AppManager.CurrentApp.HomePageContent + "(_G)";
                    menuPELVOVANUpdateHomePage.Visibility = Visibility.Visible;
                    Separator1.Visibility = Visibility.Visible;
                }
            }
            if (DownloadType.downloading == PbApplication.AppManager.CurrentApp.DownLoadState)
            {
                menuPELVOVANUpdate5.IsEnabled = false;
            }
            PbPelvovanUpdateManager.OccurErrored += this.PbPelvovanUpdateManager_OccurErrored;
        }

        /// <summary>
        /// Update errors can arrive on another thread. The handler then re-runs itself on the UI
        /// thread with Invoke at Send priority, which blocks the caller until it finishes.
        /// </summary>
        private void PbPelvovanUpdateManager_OccurErrored(object sender, PbCore.ErrorEventArgs e)
        {
            if (!this.Dispatcher.CheckAccess())
            {
                this.Dispatcher.Invoke(
                               DispatcherPriority.Send,
                               new EventHandler<PbCore.ErrorEventArgs>(this.PbPelvovanUpdateManager_OccurErrored),
                               sender,
                               new object[] { e });
                return;
            }

            // Only the three update commands reset the download state to idle and re-enable the
            // item; other commands are ignored.
            switch (e.Command)
            {
                case PelvovanUpdateCommand.Update5:
                case PelvovanUpdateCommand.Update5Runtime:
                case PelvovanUpdateCommand.RestartUpdate5:
                    // Update failed, re-enable PELVOVANUpdate (no download runs now, so it stays
                    // enabled on the next visit to Preview)
                    PbApplication.AppManager.CurrentApp.DownLoadState = DownloadType.State_Idle;
                    this.menuPELVOVANUpdate5.IsEnabled = true;
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Handler for PELVOVANUpdate. It marks the download as running before starting the update,
        /// so SetPelvovanUpdateMenu keeps the item disabled on later visits to Preview until an
        /// error resets it.
        /// </summary>
        private void OnPELVOVANUpdate(object sender, RoutedEventArgs e)
        {
            ReleaseMenuItemFocuse();
            PbApplication.AppManager.CurrentApp.DownLoadState = PbCore.DownloadType.downloading;
            PbPelvovanUpdateManager.UpdateSoftWareByID(this.Handle);
        }

        /// <summary>
        /// Handler for PELVOVANUpdateHomePage: opens the home page through PbPelvovanUpdateManager
        /// with the window handle.
        /// </summary>
        private void OnPELVOVANUpdateHomePage(object sender, RoutedEventArgs e)
        {
            ReleaseMenuItemFocuse();
            PbPelvovanUpdateManager.GoToHomePageByID(this.Handle);
        }

        public void ReleaseMenuItemFocuse()
        {
        }

        #endregion Volume Control

        #region Minimize & Exit Button Enable Check

        #region Register Main Window Event

        /// <summary>
        /// Attaches the two update handlers and the deactivation handler; UnRegistMainWindowEvent
        /// removes the same three.
        /// </summary>
        private void RegistMainWindowEvent()
        {
            PELVOVANUpdate += new MenuAreaHander(this.OnPELVOVANUpdate);
            PELVOVANUpdateHomePage += new MenuAreaHander(this.OnPELVOVANUpdateHomePage);
            this.Deactivated += new EventHandler(OnDeactivatedMainFrame);
        }

        /// <summary>
        /// When the window loses activation, this waits until the dispatcher is idle and checks for
        /// a modal sub-window. If there is one, it sends ShowChildWindow to the manager and hooks
        /// OnActivatedMainFrame for the return.
        /// </summary>
        private void OnDeactivatedMainFrame(object sender, EventArgs e)
        {
            // Sleep(0) gives up the rest of the thread's time slice before the work is queued.
            Thread.Sleep(0); // Deadlock Free
            this.Dispatcher.BeginInvoke(DispatcherPriority.ApplicationIdle, new ThreadStart(
            delegate
            {
            if (WpfUtilities.HasModelSubWindow(this))
            {
                UIInterCmdArgs args = new UIInterCmdArgs(CommandType.ShowChildWindow,
                    CommandTarget.TheManager,
                    CommandDirection.Once,
                    null,
                    this);

                RaiseCommand(args);
                // Hooked only here; OnActivatedMainFrame removes it when it runs.
                Activated += new EventHandler(OnActivatedMainFrame);
            }
            }));
        }

        /// <summary>
        /// On the next activation, this unhooks itself first, so each hook runs once, then sends
        /// CloseChildWindow when no modal sub-window remains.
        /// </summary>
        private void OnActivatedMainFrame(object sender, EventArgs e)
        {
            Thread.Sleep(0); // Deadlock Free
            this.Dispatcher.BeginInvoke(DispatcherPriority.ApplicationIdle, new ThreadStart(
            delegate
            {
            Activated -= new EventHandler(OnActivatedMainFrame);
            if (!WpfUtilities.HasModelSubWindow(this))
            {
                UIInterCmdArgs args = new UIInterCmdArgs(CommandType.CloseChildWindow,
                    CommandTarget.TheManager,
                    CommandDirection.Once,
                    null,
                    this);
                RaiseCommand(args);
            }
            }));
        }

        private void UnRegistMainWindowEvent()
        {
            this.Deactivated -= new EventHandler(OnDeactivatedMainFrame);
            PELVOVANUpdate -= new MenuAreaHander(this.OnPELVOVANUpdate);
            PELVOVANUpdateHomePage -= new MenuAreaHander(this.OnPELVOVANUpdateHomePage);

        }
        #endregion

        #endregion

        #region IMessageBoxParent

        /// <summary>
        /// Gets the IWin32Window parent.
        /// </summary>
        public System.Windows.Forms.IWin32Window WinForm
        {
            get
            {
                return this;
            }
        }
        /// <summary>
        /// Gets the Window parent.
        /// </summary>
        public Window WPFWindow
        {
            get
            {
                return this;
            }
        }

        /// <summary>
        /// Win32 handle of this window, passed to power management and the update manager; WinForm
        /// exposes the same object through IWin32Window.
        /// </summary>
        public IntPtr Handle
        {
            get
            {
                return WindowHandleGetter.GetWindowHandle(this);
            }
        }
        #endregion
        #region Delegate Method
        public event MenuAreaHander PELVOVANUpdateHomePage;
        #endregion
        #region Quality Change

        /// <summary>
        /// Keeps the three quality items in step with the timeline preview quality. Low checks
        /// standard, Medium checks high and High checks extra-high, each unchecking the other two;
        /// any other value leaves them as they are.
        /// </summary>
        private void OnPreviewQualityChanged(TimelinePreviewQualityChangedEventArgs e)
        {
            switch (e.Quality)
            {
                case TimelinePreviewQuality.Low:
                    this.menuStandardQuality.IsChecked = true;
                    this.menuHighQuality.IsChecked = false;
                    this.menuExtraHighQuality.IsChecked = false;
                    break;
                case TimelinePreviewQuality.Medium:
                    this.menuHighQuality.IsChecked = true;
                    this.menuExtraHighQuality.IsChecked = false;
                    this.menuStandardQuality.IsChecked = false;
                    break;
                case TimelinePreviewQuality.High:
                    this.menuExtraHighQuality.IsChecked = true;
                    this.menuStandardQuality.IsChecked = false;
                    this.menuHighQuality.IsChecked = false;
                    break;
                default:
                    break;
            }
        }
        /// <summary>
        /// Unchecks the other two items and asks for Medium quality only if it is not already
        /// current. The change is queued on the Dispatcher at Normal priority instead of running
        /// inside the click. The standard and extra-high handlers follow the same pattern with Low
        /// and High.
        /// </summary>
        void OnHighQuality_Click(object sender, RoutedEventArgs e)
        {
            this.menuStandardQuality.IsChecked = false;
            this.menuExtraHighQuality.IsChecked = false;
            if (PbProjectMgr.GetTimelinePreviewQuality() != TimelinePreviewQuality.Medium)
            {
                this.Dispatcher.BeginInvoke(DispatcherPriority.Normal, new ThreadStart(
                       delegate
                       {
                           PbProjectMgr.ChangeQuality(TimelinePreviewQuality.Medium, true);
                       }));
            }

        }
        void OnStandardQuality_Click(object sender, RoutedEventArgs e)
        {
            this.menuHighQuality.IsChecked = false;
            this.menuExtraHighQuality.IsChecked = false;
            if (PbProjectMgr.GetTimelinePreviewQuality() != TimelinePreviewQuality.Low)
            {

                this.Dispatcher.BeginInvoke(DispatcherPriority.Normal, new ThreadStart(
                       delegate
                       {
                           PbProjectMgr.ChangeQuality(TimelinePreviewQuality.Low, true);
                       }));
            }

        }
        public void OnExtraHighQuality_Click(object sender, RoutedEventArgs e)
        {

            this.menuStandardQuality.IsChecked = false;
            this.menuHighQuality.IsChecked = false;
            if (PbProjectMgr.GetTimelinePreviewQuality() != TimelinePreviewQuality.High)
            {
                this.Dispatcher.BeginInvoke(DispatcherPriority.Normal, new ThreadStart(
                       delegate
                       {
                           PbProjectMgr.ChangeQuality(TimelinePreviewQuality.High, true);
                       }));
            }
        }
        #endregion
        #region Support Menu
        /// <summary>
        /// True while one of the modal dialogs below is open; ShowDialog blocks, so the flag is
        /// reset once the dialog closes.
        /// </summary>
        private bool m_HasChildDialogShowing = false;
        void OnMenuButtonClick(object sender, RoutedEventArgs e)
        {
            m_HasChildDialogShowing = true;
            // The menu button and the settings item both open the same OptionWindow, centered on
            // this window.
            new PbControls.OptionWindow { Owner = this, WindowStartupLocation = WindowStartupLocation.CenterOwner }.ShowDialog();
            m_HasChildDialogShowing = false;

        }

        void OnMenuAboutClick(object sender, RoutedEventArgs e)
        {
            m_HasChildDialogShowing = true;
            PbAbout about = new PbAbout();
            about.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            about.Owner = this;
            about.ShowDialog();
            m_HasChildDialogShowing = false;
        }
        private string m_HelpName = string.Empty;
        void OnMenuOnSettingClick(object sender, RoutedEventArgs e)
        {
            m_HasChildDialogShowing = true;
            new PbControls.OptionWindow { Owner = this, WindowStartupLocation = WindowStartupLocation.CenterOwner }.ShowDialog();
            m_HasChildDialogShowing = false;
        }
        /// <summary>
        /// Returns the help language folder, cached after the first call. Example: language ID 2
        /// casts to SP_CHN and yields \CHS, and SP_POL maps to \PLK. NONE or any unknown ID falls
        /// back to \ENU.
        /// </summary>
        string GetHelpFileName()
        {
            if (!string.IsNullOrEmpty(m_HelpName))
            {
                return m_HelpName;
            }
            int nLanguageID = LanguageLoader.GetLanguageID();
            switch ((LANG_SUPPORT)nLanguageID)
            {
                case LANG_SUPPORT.SP_CHN:
                    m_HelpName = HELP_PATH_CHS;
                    break;
                case LANG_SUPPORT.SP_CHW:
                    m_HelpName = HELP_PATH_CHT;
                    break;
                case LANG_SUPPORT.SP_DEU:
                    m_HelpName = HELP_PATH_DEU;
                    break;
                case LANG_SUPPORT.SP_ENG:
                    m_HelpName = HELP_PATH_ENU;
                    break;
                case LANG_SUPPORT.SP_ESP:
                    m_HelpName = HELP_PATH_ESP;
                    break;
                case LANG_SUPPORT.SP_FRA:
                    m_HelpName = HELP_PATH_FRA;
                    break;
                case LANG_SUPPORT.SP_ITA:
                    m_HelpName = HELP_PATH_ITA;
                    break;
                case LANG_SUPPORT.SP_JPN:
                    m_HelpName = HELP_PATH_JPN;
                    break;
                case LANG_SUPPORT.SP_KOR:
                    m_HelpName = HELP_PATH_KOR;
                    break;
                case LANG_SUPPORT.SP_NLD:
                    m_HelpName = HELP_PATH_NLD;
                    break;
                case LANG_SUPPORT.SP_POL:
                    m_HelpName = HELP_PATH_PLK;
                    break;
                case LANG_SUPPORT.SP_PTB:
                    m_HelpName = HELP_PATH_PTB;
                    break;
                case LANG_SUPPORT.SP_RUS:
                    m_HelpName = HELP_PATH_RUS;
                    break;
                default:
                    m_HelpName = HELP_PATH_ENU;
                    break;
            }

            return m_HelpName;
        }
        /// <summary>
        /// Opens the language's help page through explorer.exe, tells StateManager that help was
        /// shown, and submits an event entry whose code depends on the current state. States
        /// without a case submit nothing. OnPreviewKeyDown does the same for F1.
        /// </summary>
        void helpButton_Click(object sender, RoutedEventArgs e)
        {
            string keyHelpURL = @"C:\Program Files (x86)\Sony\PELVOVAN Creations\Common\Help";
            string helpFileName = @"\VMC\index.html";
            // The path is the help base folder, then the language folder from GetHelpFileName,
            // then \VMC\index.html.
            string path = string.Format(keyHelpURL + "{0}" + helpFileName, GetHelpFileName());
            System.Diagnostics.Process.Start("explorer.exe", path);
            this.StateMgr.ShowHelp();

            switch (this.state)
            {
                case StateEnum.Template:
                    {
                        //template
                        PbCore.PbFacadeManager.CreateHelperFacde().SubmitEventEntry(0x0c);
                        break;
                    }
                case StateEnum.BGM:
                    {
                        //BGM
                        PbCore.PbFacadeManager.CreateHelperFacde().SubmitEventEntry(0x10);
                        break;
                    }
                case StateEnum.Edit:
                    {
                        //Edit
                        PbCore.PbFacadeManager.CreateHelperFacde().SubmitEventEntry(0x1a);
                        break;
                    }
                case StateEnum.Preview:
                    {
                        //Project - Output
                        PbCore.PbFacadeManager.CreateHelperFacde().SubmitEventEntry(0x17);
                        break;
                    }
                case StateEnum.Material:
                    {
                        PbCore.PbFacadeManager.CreateHelperFacde().SubmitEventEntry(0x0a);
                        break;
                    }
                case StateEnum.Begin:
                    {
                        PbCore.PbFacadeManager.CreateHelperFacde().SubmitEventEntry(0x09);
                        break;
                    }
            }

        }

        /// <summary>
        /// Escape closes the window, which still passes through OnClosing and may be cancelled
        /// there; the key then goes on to the base handler.
        /// </summary>
        protected override void OnKeyDown(KeyEventArgs e)
        {
            if (e.Key == Key.Escape)
            {
                this.Close();
               
            }

            base.OnKeyDown(e);
        }
        /// <summary>
        /// Click the feedback menu, show the feedback page
        /// </summary>
        void OnMenuYoshimuneClick(object sender, RoutedEventArgs e)
        {
            string errorMessage = string.Empty;
            // Shows the feedback page through the wrapper created with the window; the item is
            // visible only in Preview when help resolves to Japanese.
            this.UFBWrapperInstance.DoShowFeedbackPage(out errorMessage);
        }
        UFBWrapper UFBWrapperInstance = new UFBWrapper();

        #endregion
        #region MenuItem Setting

        /// <summary>
        /// Registers OnPreviewQualityChanged with PbProjectMgr; called on each entry to Preview.
        /// </summary>
        private void InitSizeAndQulity()
        {
            // init qulity.
            PbProjectMgr.RegisteTimelinePreviewQualityChanged(OnPreviewQualityChanged);
        }

        #endregion
        #region UIInterCmd

        public bool HandleCommand(UIInterCmdArgs args)
        {
            return true;
        }
        public event RaiseCommandDelegate RaiseCommandEvent;

        /// <summary>
        /// Sends an inter-UI command to the subscribers; null args or no subscriber do nothing.
        /// </summary>
        void RaiseCommand(UIInterCmdArgs args)
        {
            if (RaiseCommandEvent != null && args != null)
            {
                RaiseCommandEvent(args);
            }
        }

        #endregion


        #region volumesetting control Key

        /// <summary>
        /// Raises a Click on btnMuting, so the shortcuts go through the same toggle as the button.
        /// </summary>
        private void MuteChange(object sender, RoutedEventArgs e)
        {
            RoutedEventArgs click = new RoutedEventArgs(ButtonBase.ClickEvent);
            this.btnMuting.RaiseEvent(click);
        }
        /// <summary>
        /// Colume changing only one time
        /// </summary>
        private void VolumeUpChange(object sender, RoutedEventArgs e)
        {
            // Runs only while the window is not collapsed; the slider coerces the result into its
            // own Minimum to Maximum range.
            if (Visibility.Collapsed != this.Visibility)
            {
                this.VolumeSlider.Value += VOLUME_SMALL_CHANGE;
            }


        }
        private void VolumeDownChange(object sender, RoutedEventArgs e)
        {
            if (Visibility.Collapsed != this.Visibility)
            {
                this.VolumeSlider.Value -= VOLUME_SMALL_CHANGE;
            }

        }
        private void VolumeSlider_GotFocus(object sender, RoutedEventArgs e)
        {
            this.VolumeSlider.Opacity = 1;
        }

        /// <summary>
        /// Losing focus keeps the slider opaque while the mouse is still over it.
        /// </summary>
        private void VolumeSlider_LostFocus(object sender, RoutedEventArgs e)
        {
            if (this.VolumeSlider.IsMouseOver)
            {
                return;
            }

            this.VolumeSlider.Opacity = 0.6;
        }
        #endregion

        /// <summary>
        /// Preview key handling runs on the window before child controls see the key. F1 opens help
        /// the same way helpButton_Click does. Ctrl with Up, Down or U, and F8, F9 and F10, change
        /// the volume or mute and mark the key handled. F10 is read from SystemKey because Windows
        /// reports it as a system key. The base handler runs last in every case.
        /// </summary>
        protected override void OnPreviewKeyDown(KeyEventArgs e)
        {
            if (e.Key == Key.F1)
            {
                string keyHelpURL = @"C:\Program Files (x86)\Sony\PELVOVAN Creations\Common\Help";
                string helpFileName = @"\VMC\index.html";
                string path = string.Format(keyHelpURL + "{0}" + helpFileName, GetHelpFileName());
                System.Diagnostics.Process.Start("explorer.exe", path);
                this.StateMgr.ShowHelp();

                switch (this.state)
                {
                    case StateEnum.Template:
                        {
                            //template
                            PbCore.PbFacadeManager.CreateHelperFacde().SubmitEventEntry(0x0c);
                            break;
                        }
                    case StateEnum.BGM:
                        {
                            //BGM
                            PbCore.PbFacadeManager.CreateHelperFacde().SubmitEventEntry(0x10);
                            break;
                        }
                    case StateEnum.Edit:
                        {
                            //Edit
                            PbCore.PbFacadeManager.CreateHelperFacde().SubmitEventEntry(0x1a);
                            break;
                        }
                    case StateEnum.Preview:
                        {
                            //Project - Output
                            PbCore.PbFacadeManager.CreateHelperFacde().SubmitEventEntry(0x17);
                            break;
                        }
                    case StateEnum.Material:
                        {
                            PbCore.PbFacadeManager.CreateHelperFacde().SubmitEventEntry(0x0a);
                            break;
                        }
                    case StateEnum.Begin:
                        {
                            PbCore.PbFacadeManager.CreateHelperFacde().SubmitEventEntry(0x09);
                            break;
                        }
                }
            }



            // Modifiers must be exactly Control, so Ctrl+Shift+Up is not matched. F8 and F9 match
            // with any modifiers.
            if (e.KeyboardDevice.Modifiers == ModifierKeys.Control)
            {
                if (e.Key == Key.Up)
                {
                    this.VolumeUpChange(null, null);
                    e.Handled = true;
                }
                else if (e.Key == Key.Down)
                {
                    this.VolumeDownChange(null, null);
                    e.Handled = true;
                }
                else if (e.Key == Key.U)
                {
                    this.MuteChange(null, null);
                    e.Handled = true;
                }
            }
            if (e.Key == Key.F8)
            {
                this.MuteChange(null, null);
                e.Handled = true;
            }

            if (e.Key == Key.F9)
            {
                this.VolumeDownChange(null, null);
                e.Handled = true;

            }
            if (e.SystemKey == Key.F10)
            {
                this.VolumeUpChange(null, null);
                e.Handled = true;

            }
            base.OnPreviewKeyDown(e);

        }
        //Error Dialog will trigger closing but it needs to pop up.
        protected override void OnClosing(CancelEventArgs e)
        {
            // Closing is cancelled while any top-level window titled TransparentWindow exists; a
            // null class name matches any class. Otherwise the window geometry is saved to
            // PBEnvironment before the base handler runs.
            if (IntPtr.Zero != FindWindow(null, "TransparentWindow"))
            {
                e.Cancel = true;

            }
            else
            {
                // When maximized, only the position is saved and the last normal Width and Height
                // are kept, so the next start keeps that size. When minimized, the restore bounds
                // are stored; otherwise the current actual size is stored.
                if (WindowState == WindowState.Maximized)
                {
                    PBEnvironment.WindowMaximize = "1";

                    PBEnvironment.Left = Left;
                    PBEnvironment.Top = Top;
                }
                else
                {
                    PBEnvironment.WindowMaximize = "0";
                    Rect bounds = WindowState == WindowState.Minimized ? this.RestoreBounds : new Rect(Left, Top, this.ActualWidth, this.ActualHeight);
                    PBEnvironment.Width = bounds.Width;
                    PBEnvironment.Height = bounds.Height;
                    PBEnvironment.Left = bounds.Left;
                    PBEnvironment.Top = bounds.Top;
                }

                base.OnClosing(e);
            }
        }

        /// <summary>
        /// Win32 FindWindow; returns IntPtr.Zero when no matching window exists.
        /// </summary>
        [DllImport("user32.dll", EntryPoint = "FindWindow")]
        private static extern IntPtr FindWindow(string lpClassName, string lpWindowName);

        /// <summary>
        /// Hides a tooltip that opens while a stylus is over its target, so pen hover does not show
        /// it; tooltips opened by the mouse stay visible.
        /// </summary>
        private void OnToolTipOpened(object sender, RoutedEventArgs e)
        {
            System.Windows.Controls.ToolTip toolTip = sender as System.Windows.Controls.ToolTip;
            if (toolTip == null)
            {
                return;
            }

            System.Windows.Controls.Button bt = toolTip.PlacementTarget as System.Windows.Controls.Button;
            FrameworkElement placementTarget = (sender as System.Windows.Controls.ToolTip).PlacementTarget as FrameworkElement;
            if (placementTarget != null && placementTarget.IsStylusOver)
            {
                toolTip.Visibility = Visibility.Hidden;
                return;
            }

            toolTip.Visibility = Visibility.Visible;
        }
        #endregion
    }
}
