/*
 * Hosts a WPF list of background music tiles and turns pointer, touch and key input on it into
 * calls to handler delegates that callers assign through properties. A left press anywhere in the
 * control's grid is mapped to the item under the mouse and reported as a single or double click.
 * Each item container plays a press storyboard when pressed and a release storyboard when released
 * or left; the press records which container was pressed and in which state, and the later
 * handlers read that record. Up, down, left and right move the selection across the wrapped tiles.
 * As the virtualizing panel arranges and cleans up tiles, thumbnails are attached from a shared
 * cache and released again.
 */
using System;
using System.Collections.Generic;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Threading;

using PbControls;

using Poolbar.DataSource.ProjectData;
using System.Windows.Media.Imaging;
using PbCore;
using System.Collections;
using System.Windows.Data;
using System.IO;
using System.Windows.Documents;
using BgmListItem = Sony.Pelvovan.MusicProvider.DataClasses.BgmListItem;
namespace Sony.PELVOVAN.VMC.FrameUI
{
    public partial class BgmListView : UserControl
    {
        /// <summary>
        /// Records, at press time, whether the pressed container was unselected (NormalItem) or
        /// selected (SelectedItem), so the release and leave handlers pick the matching storyboard.
        /// LeaveItem is used only to mark that the leave animation has already run.
        /// </summary>
        private enum SetButtonUpLvi
        {
            NormalItem,
            SelectedItem,
            LeaveItem,
        }
        /// <summary>
        /// Appended to a track's directory to build the path of the folder cover image that
        /// GetImage looks for.
        /// </summary>
        private const string FOLDERIMAGE = "\\Folder.jpg";

        /// <summary>
        /// 0x64 is 100 milliseconds, measured against input event timestamps: a release, leave or
        /// touch-up that comes within 100 ms of the last accepted one is ignored.
        /// </summary>
        private const int MIN_INTERVAL = 0x00000064;

        /// <summary>
        /// These handler fields are exposed as plain get/set properties rather than events, so
        /// assigning a property replaces any earlier handler instead of adding one.
        /// </summary>
        private EventHandler<ItemClickedEventArgs> folderItemClicked;

        private EventHandler<ItemClickedEventArgs> folderItemDoubleClicked;

        private EventHandler<ItemClickedEventArgs> templateItemClicked;

        private EventHandler<ItemClickedEventArgs> templateItemDoubleClicked;

        private EventHandler<RoutedEventArgs> musicSelectedClicked;

        private EventHandler<RoutedEventArgs> musicSelectedClickedNew;

        /// <summary>
        /// Exposed as On_PreviewKeyDown and called after the keyboard handler has moved the
        /// selection.
        /// </summary>
        private EventHandler<KeyEventArgs> _PreviewKeyDown;

        /// <summary>
        /// BgmSingleClick and TmpSingleClick are both raised with true from the item press handler.
        /// </summary>
        public delegate void BgmSingleClickHandler(bool isclick);

        public event BgmSingleClickHandler BgmSingleClick;

        public event BgmSingleClickHandler TmpSingleClick;

        /// <summary>
        /// Compared against each item's album and artist names; an item whose album and artist both
        /// equal these is not put in either list.
        /// </summary>
        string BGMDefultAlumbName = string.Empty;
        string DefultArtistName = string.Empty;

        /// <summary>
        /// Filled by AddNoFolderJPGBGMToList with items that have no embedded cover art, no
        /// Folder.jpg next to them and a track number above 1.
        /// </summary>
        List<BgmListItem> NeedCheckForderJPGBGMList = new List<BgmListItem>();

        /// <summary>
        /// Filled by AddTrackFirstBGMToList with items that have embedded cover art and track
        /// number 1.
        /// </summary>
        List<BgmListItem> Track01List = new List<BgmListItem>();

        /// <summary>
        /// These four fields are static, so every BgmListView shares them; each constructor
        /// overwrites them with its own resources, and Dispose sets them back to null.
        /// </summary>
        private static DataTemplate defaultMusicDataTemplate;

        private static DataTemplate selectedMusicDataTemplate;

        private static Style defaultBgmStyle;

        private static Style selectedBgmStyle;

        private Button m_MusicSelectedButton;

        /// <summary>
        /// These three fields are the state CheckIsDoubleClickedItem keeps between calls: the
        /// previous click's item, its position and its time.
        /// </summary>
        private Point _lastClickPosition = default(Point);

        private BgmListItem _lastClickItem;

        private DateTime? _lastClickTime = null;

        /// <summary>
        /// Largest distance, in units relative to the clicked element, between two clicks that
        /// still count as a double click.
        /// </summary>
        private int twiceClickMaxDistance = 30;

        /// <summary>
        /// Largest gap in milliseconds between two clicks that still count as a double click.
        /// </summary>
        private int twiceClickMaxTimeSpan = 650;

        /// <summary>
        /// The container that received the last press. The release, touch-up and leave handlers
        /// only animate when their sender is this same object, so a press that starts on one tile
        /// and ends on another does not play a release animation.
        /// </summary>
        private object sourceLvi;

        /// <summary>
        /// Set on every press and read on release or leave to choose between the normal and
        /// selected release storyboards.
        /// </summary>
        private SetButtonUpLvi setButtonUpLvi;

        /// <summary>
        /// Reset to NormalItem on each handled press and set to LeaveItem after the leave animation
        /// plays, so leaving the tile again before the next press plays nothing.
        /// </summary>
        private SetButtonUpLvi LeaveItemLvi;

        /// <summary>
        /// Timestamp of the last accepted release, leave or touch-up. It is shared by all three
        /// handlers, so an accepted event in one also suppresses the others for 100 ms.
        /// </summary>
        private int _baseEventStamp;

        /// <summary>
        /// Reset to -1 at the start of each release, leave and touch-up handler.
        /// </summary>
        private int firstTouchId = -1;
        /// <summary>
        /// Created anew each time the items panel loads and placed on that panel's adorner layer
        /// with its rectangle hidden.
        /// </summary>
        private ListViewAdorner adorner;

        /// <summary>
        /// The resource lookups must follow InitializeComponent, since the XAML resources only
        /// exist after it runs; a key that is missing or of another type yields null through the as
        /// cast.
        /// </summary>
        public BgmListView()
        {
            InitializeComponent();
            defaultMusicDataTemplate = Resources["musicDefualtTemplate"] as DataTemplate;
            selectedMusicDataTemplate = Resources["musicSelectedTemplate"] as DataTemplate;
            defaultBgmStyle = Resources["BgmListViewStyle"] as Style;
            selectedBgmStyle = Resources["BgmListViewSelectedStyle"] as Style;
        }

        /// <summary>
        /// Static accessors for the shared templates and styles; they return whatever the most
        /// recently constructed instance loaded, or null after Dispose.
        /// </summary>
        public static DataTemplate DefaultMusicDataTemplate
        {
            get
            {
                return defaultMusicDataTemplate;
            }
        }

        public static DataTemplate SelectedMusicDataTemplate
        {
            get
            {
                return selectedMusicDataTemplate;
            }
        }

        public static Style DefaultBgmStyle
        {
            get
            {
                return defaultBgmStyle;
            }
        }

        public static Style SelectedBgmStyle
        {
            get
            {
                return selectedBgmStyle;
            }
        }

        /// <summary>
        /// The single-click and double-click handlers are raised by
        /// OnFolderPreviewMouseLeftButtonDown and, for double clicks, by OnPreviewTouchDownLvi,
        /// each time with this control as sender and the item in ItemClickedEventArgs.
        /// </summary>
        public EventHandler<ItemClickedEventArgs> FolderItemClicked
        {
            get
            {
                return folderItemClicked;
            }
            set
            {
                folderItemClicked = value;
            }
        }

        public EventHandler<RoutedEventArgs> MusicSelectedClicked
        {
            get
            {
                return musicSelectedClicked;
            }
            set
            {
                musicSelectedClicked = value;
            }
        }

        public EventHandler<ItemClickedEventArgs> FolderItemDoubleClicked
        {
            get
            {
                return folderItemDoubleClicked;
            }
            set
            {
                folderItemDoubleClicked = value;
            }
        }

        public EventHandler<ItemClickedEventArgs> TemplateItemDoubleClicked
        {
            get
            {
                return templateItemDoubleClicked;
            }
            set
            {
                templateItemDoubleClicked = value;
            }
        }

        public EventHandler<ItemClickedEventArgs> TemplateItemClicked
        {
            get
            {
                return templateItemClicked;
            }
            set
            {
                templateItemClicked = value;
            }
        }

        /// <summary>
        /// Called by UserControl_PreviewKeyDown with the original sender and args after the
        /// selection has moved.
        /// </summary>
        public EventHandler<KeyEventArgs> On_PreviewKeyDown
        {
            get
            {
                return _PreviewKeyDown;
            }
            set
            {
                _PreviewKeyDown = value;
            }
        }

        /// <summary>
        /// Write-only: builds a binding with no path whose Source is the given collection, so the
        /// inner list view shows the collection itself and stays bound to that object.
        /// </summary>
        public IEnumerable ItemsSource
        {
            set
            {
                Binding bindingAlbum = new Binding();
                bindingAlbum.Source = value;
                BindingOperations.SetBinding(this.musicListView, ItemsControl.ItemsSourceProperty, bindingAlbum);
            }
        }

        /// <summary>
        /// Null when nothing is selected or when the selected item is not a BgmListItem.
        /// </summary>
        public BgmListItem SelectedItem
        {
            get
            {
                BgmListItem item = this.musicListView.SelectedItem as BgmListItem;

                return item;
            }
        }

        public int SelectedIndex
        {
            get
            {
                return musicListView.SelectedIndex;
            }
            set
            {
                musicListView.SelectedIndex = value;
            }
        }

        /// <summary>
        /// Finds the item whose realized container is under the mouse, then selects and focuses
        /// that container as a side effect. Returns null when no realized container is under the
        /// mouse; items whose containers the virtualizing panel has not created are skipped because
        /// ContainerFromItem gives null for them.
        /// </summary>
        private BgmListItem GetItemClicked()
        {
            BgmListItem data = null;
            ListViewItem item = null;

            // The foreach casts each entry to BgmListItem, so the list is expected to hold only
            // that type.
            foreach (BgmListItem tmpData in this.musicListView.Items)
            {
                item = this.musicListView.ItemContainerGenerator.ContainerFromItem(tmpData) as ListViewItem;

                if (item != null)
                {
                    if (item.IsMouseOver)
                    {
                        data = tmpData;
                        // Selecting and focusing here means a press selects the tile even when no
                        // click handler is assigned.
                        item.IsSelected = true;
                        item.Focus();
                        break;
                    }
                }
            }

            return data;
        }

        /// <summary>
        /// Forwards the routed event to the assigned handler with this control, not the original
        /// source, as sender.
        /// </summary>
        private void OnMusicSelected(object sender, RoutedEventArgs e)
        {
            if (musicSelectedClicked != null)
            {
                musicSelectedClicked(this, e);
            }
        }

        /// <summary>
        /// Redirects a forward Tab from the list to the music-selected button found at load time;
        /// nothing happens if that button was not found.
        /// </summary>
        private void musicListView_KeyDown(object sender, KeyEventArgs e)
        {
            if (m_MusicSelectedButton != null)
            {
                if ((e.Key == System.Windows.Input.Key.Tab) && !m_MusicSelectedButton.IsFocused)
                {
                    // Only when neither Shift key is down, so Shift+Tab keeps its normal backward
                    // focus movement.
                    if (((System.Windows.Input.Keyboard.GetKeyStates(System.Windows.Input.Key.LeftShift) & System.Windows.Input.KeyStates.Down) != System.Windows.Input.KeyStates.Down) && ((System.Windows.Input.Keyboard.GetKeyStates(System.Windows.Input.Key.RightShift) & System.Windows.Input.KeyStates.Down) != System.Windows.Input.KeyStates.Down))
                    {
                        this.m_MusicSelectedButton.Focus();
                        e.Handled = true;
                    }
                }
            }
        }

        /// <summary>
        /// Searches the list view's visual tree once it has loaded, because template parts such as
        /// the button exist only after the template is applied.
        /// </summary>
        private void Grid_Loaded(object sender, RoutedEventArgs e)
        {
            object musicSelectedButton = this.FindChildElementByName(this.musicListView, "MusicSelectedButton");

            if (musicSelectedButton != null)
            {
                this.m_MusicSelectedButton = musicSelectedButton as Button;
            }
        }

        /// <summary>
        /// The grid-level click handler is attached only to the instance named "bgmListView", so
        /// other instances built from the same XAML do not report folder clicks.
        /// </summary>
        private void OnLoadedMusicListView(object sender, RoutedEventArgs e)
        {
            Grid grid = VisualTreeUtilities.FindTNodeFromVisualTree<Grid>(this);
            if (grid != null)
            {
                if (this.Name == "bgmListView")
                {
                    // PreviewMouseLeftButtonDown tunnels, so this sees the press before the list
                    // view or its items handle it.
                    grid.PreviewMouseLeftButtonDown += new MouseButtonEventHandler(OnFolderPreviewMouseLeftButtonDown);
                }
            }
        }

        /// <summary>
        /// Detaching with a new delegate works because delegates with the same target and method
        /// compare equal, so this removes the one added on load.
        /// </summary>
        private void OnUnLoadedMusicListView(object sender, RoutedEventArgs e)
        {
            Grid grid = VisualTreeUtilities.FindTNodeFromVisualTree<Grid>(this);
            if (grid != null)
            {
                if (this.Name == "bgmListView")
                {
                    grid.PreviewMouseLeftButtonDown -= new MouseButtonEventHandler(OnFolderPreviewMouseLeftButtonDown);
                }
            }
        }

        /// <summary>
        /// 按Name查找元素
        /// </summary>
        /// <param name="obj"></param>
        /// <param name="name">元素名</param>
        /// <returns></returns>
        private object FindChildElementByName(DependencyObject obj, string name)
        {
            // Depth-first, pre-order search of the visual tree that checks obj itself before its
            // children and returns the first element whose Name equals name, or null.
            if (obj == null)
            {
                return null;
            }

            object result = obj.GetValue(FrameworkElement.NameProperty);
            if (result != null && result.ToString().Equals(name))
            {
                return obj;
            }

            // The first child subtree that yields a match ends the search, so later siblings with
            // the same name are never reached.
            for (int i = 0; i < VisualTreeHelper.GetChildrenCount(obj); i++)
            {
                object child = FindChildElementByName(VisualTreeHelper.GetChild(obj, i), name);
                if (child != null)
                {
                    return child;
                }
            }

            return null;
        }

        #region 双击背景音乐列表 （Double to click background music lists）

        /// <summary>
        /// Maps a left press to the item under the mouse and raises the double-click handler when
        /// ClickCount is 2 or the single-click handler when it is 1; higher counts raise nothing.
        /// </summary>
        private void OnFolderPreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Looked up before ClickCount is checked, so the tile under the mouse is selected and
            // focused even when no handler runs.
            BgmListItem item = GetItemClicked();

            // ClickCount comes from the system's own double-click timing, which is separate from
            // the distance and time limits used by CheckIsDoubleClickedItem.
            if (e.ClickCount == 2)
            {
                if (folderItemDoubleClicked != null)
                {
                    if (item != null)
                    {
                        ItemClickedEventArgs args1 = new ItemClickedEventArgs(item);
                        folderItemDoubleClicked(this, args1);
                        return;
                    }
                }
            }
            else if (e.ClickCount == 1)
            {
                if (folderItemClicked != null)
                {
                    if (item != null)
                    {
                        ItemClickedEventArgs args1 = new ItemClickedEventArgs(item);
                        folderItemClicked(this, args1);
                        return;
                    }
                }
            }
        }

        #endregion

        /// <summary>
        /// Straight-line distance between two points: for (0,0) and (3,4) it is sqrt(9 + 16) = 5.
        /// </summary>
        private double CalculatePointDistance(Point lastPoint, Point nextPoint)
        {
            return Math.Sqrt((lastPoint.X - nextPoint.X) * (lastPoint.X - nextPoint.X) + (lastPoint.Y - nextPoint.Y) * (lastPoint.Y - nextPoint.Y));
        }

        /// <summary>
        /// Returns true when this click lands on the same item as the previous recorded click,
        /// within twiceClickMaxTimeSpan milliseconds and twiceClickMaxDistance units of it, and
        /// then clears the record so a third click starts a new pair. Any other outcome records
        /// this click as the new first click. Example: a click at (10,10) on item A, then one 400
        /// ms later at (20,15) on A; the distance is about 11.2 and the gap is within 650 ms, so
        /// the result is true. If the second click came 700 ms later, it would be recorded and
        /// false returned.
        /// </summary>
        private bool CheckIsDoubleClickedItem(object sender, RoutedEventArgs e, BgmListItem clickitem)
        {
            bool isdclick = false;
            double distancedouble = 0.0;
            TimeSpan span = new TimeSpan();
            BgmListItem clicktmp = clickitem;

            var tmpEvent = e as MouseButtonEventArgs;

            Point point_tmp = tmpEvent.GetPosition(sender as UIElement);

            // A null time means no click is recorded, either at first use or after a double click
            // cleared the record.
            if (null != _lastClickTime)
            {
                span = DateTime.Now - (DateTime)_lastClickTime;
                if (span.TotalMilliseconds <= this.twiceClickMaxTimeSpan)
                {
                    if (null != _lastClickItem)
                    {
                        if (clicktmp.Equals(_lastClickItem))
                        {
                            distancedouble = this.CalculatePointDistance(_lastClickPosition, point_tmp);

                            // Same item but too far away: the click replaces the record, so it can
                            // still pair with a following click.
                            if (distancedouble <= this.twiceClickMaxDistance)
                            {
                                isdclick = true;
                                _lastClickItem = null;
                                _lastClickPosition.X = 0;
                                _lastClickPosition.Y = 0;
                                _lastClickTime = null;
                                return isdclick;
                            }
                            else
                            {
                                _lastClickItem = clicktmp;
                                _lastClickTime = DateTime.Now;
                                _lastClickPosition = point_tmp;
                            }
                        }
                        else
                        {
                            _lastClickItem = clicktmp;
                            _lastClickPosition = point_tmp;
                            _lastClickTime = DateTime.Now;
                        }
                    }
                    else
                    {
                        _lastClickItem = clicktmp;
                        _lastClickPosition = point_tmp;
                        _lastClickTime = DateTime.Now;
                    }
                }
                else
                {
                    _lastClickItem = clicktmp;
                    _lastClickTime = DateTime.Now;
                    _lastClickPosition = point_tmp;
                }
            }
            else
            {
                // Every branch that does not return true ends with this click stored as the
                // pending first click.
                _lastClickItem = clicktmp;
                _lastClickPosition = point_tmp;
                _lastClickTime = DateTime.Now;
            }

            return isdclick;
        }

        /// <summary>
        /// Press handler for an item container: it records the container and its selected state,
        /// plays the matching press storyboard on the container's "rootGrid", and then raises
        /// BgmSingleClick and TmpSingleClick with true. A return inside the try (no container, no
        /// storyboard, or a press outside "contentBorder") leaves the method before the events are
        /// raised, while an exception is swallowed and the events are still raised.
        /// </summary>
        private void OnPreviewMouseLeftButtonDownLvi(object sender, RoutedEventArgs e)
        {
            try
            {
                ListViewItem lvi = sender as ListViewItem;
                if (lvi == null)
                {
                    return;
                }
                // Recorded before any check, so even a press that is later ignored changes which
                // container a release will animate.
                this.sourceLvi = sender;

                Storyboard storyboard = null;

                // The storyboard comes from the container template's resources, so a template
                // without these keys makes storyboard null and the press ends with nothing played.
                if (!lvi.IsSelected)
                {
                    this.setButtonUpLvi = SetButtonUpLvi.NormalItem;
                    storyboard = (sender as ListViewItem).Template.Resources["StoryboardOnMouseDownNormalItem"] as Storyboard;
                }
                else
                {
                    this.setButtonUpLvi = SetButtonUpLvi.SelectedItem;
                    storyboard = (sender as ListViewItem).Template.Resources["StoryboardOnMouseDownSelectedItem"] as Storyboard;
                }

                if (storyboard == null)
                {
                    return;
                }

                Border contentBorder = VisualTreeUtilities.FindNodeByNameFromVisualTree(sender as ListViewItem, "contentBorder") as Border;
                // Only presses over the content border, by mouse or stylus, are animated and
                // reported.
                if (!contentBorder.IsMouseOver && !contentBorder.IsStylusOver)
                {
                    //如果鼠标按下的点没有在音频专辑征订，那不做处理。
                    return;
                }

                Grid grid = VisualTreeUtilities.FindNodeByNameFromVisualTree(sender as ListViewItem, "rootGrid") as Grid;
                if (grid != null)
                {
                    grid.BeginStoryboard(storyboard);
                }

                // Arms the leave handler so that leaving after this press plays the release
                // animation once.
                LeaveItemLvi = SetButtonUpLvi.NormalItem;
            }
            catch (System.Exception)
            {
            }
            // Reached after a played animation or after a swallowed exception; the early returns
            // above never get here.
            bool iscl = true;

            if (this.BgmSingleClick != null)
            {
                BgmSingleClick(iscl);
            }
            if (TmpSingleClick != null)
            {
                TmpSingleClick(iscl);
            }
        }

        /// <summary>
        /// Walks up the visual tree from target and returns the nearest ancestor of type T, not
        /// target itself, or null when no such ancestor exists.
        /// </summary>
        private T GetVisualTreeParent<T>(DependencyObject target) where T : Visual
        {
            if (target == null)
            {
                return null;
            }

            DependencyObject obj = null;

            obj = VisualTreeHelper.GetParent(target);

            if (obj == null)
            {
                return null;
            }
            // Each level that is not a T recurses one step higher until the root, where GetParent
            // yields null.
            if ((obj as T) == null)
            {
                return GetVisualTreeParent<T>(obj);
            }
            else
            {
                return (obj as T);
            }
        }

        /// <summary>
        /// Release handler for an item container: when the release passes the 100 ms filter, comes
        /// from the container that was pressed and is over "contentBorder", it plays the release
        /// storyboard chosen by the press-time state and then selects the container. Exceptions are
        /// swallowed.
        /// </summary>
        private void OnPreviewMouseLeftButtonUpLvi(object sender, RoutedEventArgs e)
        {
            try
            {
                //判断是否发生了鼠标抖动 
                MouseButtonEventArgs mouse = e as MouseButtonEventArgs;
                TouchEventArgs touch = e as TouchEventArgs;

                // The 100 ms filter applies only when e is mouse-button or touch args; any other
                // args pass straight through. Example: with the last accepted stamp at 1000, a
                // release stamped 1050 is dropped, while one stamped 1150 is handled and becomes
                // the new stamp.
                if (this.firstTouchId != -1)
                    this.firstTouchId = -1;

                if (mouse != null)
                {
                    if ((mouse.Timestamp - _baseEventStamp) < MIN_INTERVAL)
                    {
                        return;
                    }

                    _baseEventStamp = mouse.Timestamp;
                }
                else if (touch != null)
                {
                    if ((touch.Timestamp - _baseEventStamp) < MIN_INTERVAL)
                    {
                        return;
                    }

                    _baseEventStamp = touch.Timestamp;
                }

                // A release on a different container than the pressed one is ignored.
                if (sourceLvi == sender)
                {
                    ListViewItem lvi = sender as ListViewItem;
                    if (lvi == null)
                    {
                        return;
                    }
                    Border contentBorder = VisualTreeUtilities.FindNodeByNameFromVisualTree(sender as ListViewItem, "contentBorder") as Border;
                    if (!contentBorder.IsMouseOver && !contentBorder.IsStylusOver)
                    {
                        return;
                    }
                    Storyboard storyboard = null;

                    // Both IsSelected branches choose by setButtonUpLvi alone, so the storyboard
                    // depends only on whether the tile was selected when pressed. After it starts
                    // playing, the container is marked selected.
                    if (lvi.IsSelected)
                    {
                        if (this.setButtonUpLvi == SetButtonUpLvi.NormalItem)
                        {
                            storyboard = (sender as ListViewItem).Template.Resources["StoryboardOnMouseUpNormalItem"] as Storyboard;
                        }
                        else
                        {
                            storyboard = (sender as ListViewItem).Template.Resources["StoryboardOnMouseUpSelectedItem"] as Storyboard;
                        }
                    }
                    else
                    {
                        if (this.setButtonUpLvi == SetButtonUpLvi.NormalItem)
                        {
                            storyboard = (sender as ListViewItem).Template.Resources["StoryboardOnMouseUpNormalItem"] as Storyboard;
                        }
                        else
                        {
                            storyboard = (sender as ListViewItem).Template.Resources["StoryboardOnMouseUpSelectedItem"] as Storyboard;
                        }
                    }

                    if (storyboard == null)
                    {
                        return;
                    }
                    Grid grid = VisualTreeUtilities.FindNodeByNameFromVisualTree(sender as ListViewItem, "rootGrid") as Grid;
                    if (grid != null)
                    {
                        grid.BeginStoryboard(storyboard);
                    }

                    (sender as ListViewItem).IsSelected = true;
                }
            }
            catch (System.Exception)
            {
            }

        }

        /// <summary>
        /// Leave handler for an item container: after the same 100 ms filter as release, it plays
        /// the release storyboard for the pressed container once per press, then marks LeaveItemLvi
        /// so later leaves play nothing until another press resets it. Unlike the release handler,
        /// the pointer-over check does not stop the animation.
        /// </summary>
        private void OnMouseLeaveLvi(object sender, RoutedEventArgs e)
        {
            MouseButtonEventArgs mouse = e as MouseButtonEventArgs;
            TouchEventArgs touch = e as TouchEventArgs;

            if (this.firstTouchId != -1)
                this.firstTouchId = -1;

            // The filter runs only when e is mouse-button or touch args; other args always pass.
            if (mouse != null)
            {
                if ((mouse.Timestamp - _baseEventStamp) < MIN_INTERVAL)
                {
                    return;
                }

                _baseEventStamp = mouse.Timestamp;
            }
            else if (touch != null)
            {
                if ((touch.Timestamp - _baseEventStamp) < MIN_INTERVAL)
                {
                    return;
                }

                _baseEventStamp = touch.Timestamp;
            }

            if (sourceLvi == sender)
            {
                ListViewItem lvi = sender as ListViewItem;
                if (lvi == null)
                {
                    return;
                }
                Border contentBorder = VisualTreeUtilities.FindNodeByNameFromVisualTree(sender as ListViewItem, "contentBorder") as Border;
                if (!contentBorder.IsMouseOver && !contentBorder.IsStylusOver)
                {
                    //IsMouseOver是为了解决在使用按键导航的时候，ListViewItem时不应用动画的问题。
                }
                Storyboard storyboard = null;
                // Both setButtonUpLvi values have a storyboard here; since LeaveItem is never
                // stored in setButtonUpLvi, only NormalItem or SelectedItem is chosen.
                if (LeaveItemLvi != SetButtonUpLvi.LeaveItem)
                {
                    if (this.setButtonUpLvi == SetButtonUpLvi.NormalItem)
                    {
                        storyboard = (sender as ListViewItem).Template.Resources["StoryboardOnMouseUpNormalItem"] as Storyboard;
                    }
                    else if (this.setButtonUpLvi == SetButtonUpLvi.SelectedItem)
                    {
                        storyboard = (sender as ListViewItem).Template.Resources["StoryboardOnMouseUpSelectedItem"] as Storyboard;
                    }
                    // Set even when no storyboard is found, so the leave animation is not
                    // attempted again before the next press.
                    LeaveItemLvi = SetButtonUpLvi.LeaveItem;
                }

                if (storyboard == null)
                {
                    return;
                }
                Grid grid = VisualTreeUtilities.FindNodeByNameFromVisualTree(sender as ListViewItem, "rootGrid") as Grid;
                if (grid != null)
                {
                    grid.BeginStoryboard(storyboard);
                }

            }
        }

        /// <summary>
        /// Touch press handler: it looks up the item under the mouse (which also selects and
        /// focuses it) and raises the double-click handler when
        /// WpfUtilities.CheckIsTouchDoubleClickedItem returns true. Exceptions are swallowed.
        /// </summary>
        private void OnPreviewTouchDownLvi(object sender, TouchEventArgs e)
        {
            try
            {
                BgmListItem item = GetItemClicked();

                // The double-tap decision is made entirely by WpfUtilities, with its own state and
                // limits, not by CheckIsDoubleClickedItem.
                if (WpfUtilities.CheckIsTouchDoubleClickedItem(sender, e))
                {
                    if (folderItemDoubleClicked != null)
                    {
                        if (item != null)
                        {
                            ItemClickedEventArgs args1 = new ItemClickedEventArgs(item);
                            folderItemDoubleClicked(this, args1);
                        }
                    }
                }
                else
                {
                    if (folderItemClicked != null)
                    {
                        if (item != null)
                        {
                            ItemClickedEventArgs args1 = new ItemClickedEventArgs(item);
                        }
                    }
                }
            }
            catch (System.Exception)
            {
            }

        }

        /// <summary>
        /// Touch release counterpart of OnPreviewMouseLeftButtonUpLvi with the same 100 ms filter,
        /// same-container check, storyboard choice and final selection; exceptions are swallowed.
        /// </summary>
        private void OnPreviewTouchUpLvi(object sender, TouchEventArgs e)
        {
            try
            {
                TouchEventArgs touch = e as TouchEventArgs;

                if (this.firstTouchId != -1)
                    this.firstTouchId = -1;

                if (touch != null)
                {
                    if ((touch.Timestamp - _baseEventStamp) < MIN_INTERVAL)
                    {
                        return;
                    }

                    _baseEventStamp = touch.Timestamp;
                }
                // As with mouse release, only the container recorded at press time is animated.
                if (sourceLvi == sender)
                {
                    ListViewItem lvi = sender as ListViewItem;
                    if (lvi == null)
                    {
                        return;
                    }
                    Border contentBorder = VisualTreeUtilities.FindNodeByNameFromVisualTree(sender as ListViewItem, "contentBorder") as Border;
                    if (!contentBorder.IsMouseOver && !contentBorder.IsStylusOver)
                    {
                        return;
                    }
                    Storyboard storyboard = null;

                    if (lvi.IsSelected)
                    {
                        if (this.setButtonUpLvi == SetButtonUpLvi.NormalItem)
                        {
                            storyboard = (sender as ListViewItem).Template.Resources["StoryboardOnMouseUpNormalItem"] as Storyboard;
                        }
                        else
                        {
                            storyboard = (sender as ListViewItem).Template.Resources["StoryboardOnMouseUpSelectedItem"] as Storyboard;
                        }
                    }
                    else
                    {
                        if (this.setButtonUpLvi == SetButtonUpLvi.NormalItem)
                        {
                            storyboard = (sender as ListViewItem).Template.Resources["StoryboardOnMouseUpNormalItem"] as Storyboard;
                        }
                        else
                        {
                            storyboard = (sender as ListViewItem).Template.Resources["StoryboardOnMouseUpSelectedItem"] as Storyboard;
                        }
                    }

                    if (storyboard == null)
                    {
                        return;
                    }
                    Grid grid = VisualTreeUtilities.FindNodeByNameFromVisualTree(sender as ListViewItem, "rootGrid") as Grid;
                    if (grid != null)
                    {
                        grid.BeginStoryboard(storyboard);
                    }

                    (sender as ListViewItem).IsSelected = true;

                }
            }
            catch (System.Exception)
            {
            }
        }

        /// <summary>
        /// 资源回收。
        /// </summary>
        public void Dispose()
        {
            // Clears the static templates and styles shared by all instances, so the static
            // getters return null until another BgmListView is constructed.
            defaultMusicDataTemplate = null;
            selectedMusicDataTemplate = null;

            defaultBgmStyle = null;
            selectedBgmStyle = null;
        }
        /// <summary>
        /// Each touch whose X position inside the list is not 0 subscribes the TouchMove handler
        /// again; because that handler only marks the event handled, repeated subscriptions have
        /// the same effect as one.
        /// </summary>
        private void musicListView_TouchDown(object sender, TouchEventArgs e)
        {
            TouchPoint oPoint = e.GetTouchPoint(musicListView);
            double x = oPoint.Position.X;
            if (x != 0)
            {
                musicListView.TouchMove += new EventHandler<TouchEventArgs>(musicListView_TouchMove);
            }
        }
        /// <summary>
        /// Marking TouchMove handled stops handlers further along the route from treating the move
        /// as unhandled.
        /// </summary>
        private void musicListView_TouchMove(object sender, TouchEventArgs e)
        {
            e.Handled = true;
        }

        #region 背景音乐列表移动效果和预览按钮的排布 （Background music moves to lists and arrangements of reviewing button）
        //背景音乐键盘操作
        public void UserControl_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // Key navigation for a wrapped tile grid: Left and Right step one item, while Up and
            // Down step by the number of tiles per row, and each step is skipped if it would leave
            // the list. Tab returns at once without being handled, so focus movement still works.
            // Every other key, including keys that move nothing, scrolls the selected item into
            // view, is marked handled and is passed to On_PreviewKeyDown. With nothing selected,
            // the index is -1, the Items lookup throws, and the catch swallows it before Handled
            // is set or the handler is called.
            try
            {
                #region 排除tab键 （To remove TAB segment）
                if (e.Key == Key.Tab)//排除tab键
                    return;
                #endregion
                if (Key.Right == e.Key)
                {
                    if (this.musicListView.SelectedIndex < this.musicListView.Items.Count - 1)
                        this.musicListView.SelectedIndex += 1;
                }
                else if (Key.Left == e.Key)
                {
                    if (this.musicListView.SelectedIndex > 0)
                        this.musicListView.SelectedIndex -= 1;
                }
                else if (Key.Up == e.Key)
                {
                    if (this.musicListView.SelectedIndex >= 0)
                    {
                        // Tiles per row = (width - 28) / 140, truncated. Example: a width of 600
                        // gives 572 / 140 = 4, so Up from index 6 goes to 2, while Up from index 3
                        // stays because 3 - 4 is negative.
                        int tilesPerRow = (int)((this.musicListView.ActualWidth - 18 - 10) / 140);//10为listview的两个边距；18为listview滚动条的宽
                        if ((tilesPerRow > 0) && ((this.musicListView.SelectedIndex - tilesPerRow) >= 0))
                            this.musicListView.SelectedIndex -= tilesPerRow;
                    }
                }
                else if (Key.Down == e.Key)
                {
                    // With a width of 600 (4 per row) and 10 items, Down from index 5 goes to 9,
                    // while Down from index 6 stays because 10 is past the last index.
                    if (this.musicListView.SelectedIndex <= this.musicListView.Items.Count - 1)
                    {
                        int tilesPerRow = (int)((this.musicListView.ActualWidth - 18 - 10) / 140);
                        if ((tilesPerRow > 0) && ((this.musicListView.SelectedIndex + tilesPerRow) <= (this.musicListView.Items.Count - 1)))
                            this.musicListView.SelectedIndex += tilesPerRow;
                    }
                }
                // Uses the index after any move, so the tile just reached is scrolled into view.
                this.musicListView.ScrollIntoView(this.musicListView.Items[this.musicListView.SelectedIndex]);

                // 当命令操作时，将命令事件传递出去
                e.Handled = true;
                if (On_PreviewKeyDown != null)
                {
                    On_PreviewKeyDown(sender, e);
                }
            }
            catch (System.Exception)
            {
            }
        }

        //BGMView列表加载后的处理
        private void OnItemContainerLoaded(object sender, RoutedEventArgs e)
        {
            // Hooks the virtualizing panel's arrange and clean-up notifications so that thumbnails
            // follow tile realization, then places a hidden selection-frame adorner on the panel.
            // The adorner is created even if the panel has no adorner layer, in which case it is
            // simply not shown.
            if (null != (sender as VirtualizingWrapPanel))
            {
                (sender as VirtualizingWrapPanel).ArrangePanelChildHappened += new ArrangePanelChildEventHandler(onVirtualizingPanelArrangeChild);
                (sender as VirtualizingWrapPanel).CleanUpPanelChildHappened += new CleanUpPanelChildEventHandler(onVirtualizingPanelCleanUpChild);
            }


            #region 背景音乐框选项(Background Music choice frame)

            var panel = sender as Panel;
            var largeAdorner = AdornerLayer.GetAdornerLayer(panel);

            // Replaces any adorner from an earlier load.
            this.adorner = new ListViewAdorner(panel);
            this.adorner.IsHitTestVisible = true;

            if (null != largeAdorner)
                largeAdorner.Add(this.adorner);

            // Starts hidden; it is shown only by code that sets this rectangle visible later.
            adorner.Rectangle.Visibility = Visibility.Hidden;

            #endregion
        }

        /// <summary>
        /// Detaches the same two panel handlers that OnItemContainerLoaded attached, matched by
        /// target and method.
        /// </summary>
        private void OnItemContainerUnLoaded(object sender, RoutedEventArgs e)
        {
            if (null != (sender as VirtualizingWrapPanel))
            {
                (sender as VirtualizingWrapPanel).ArrangePanelChildHappened -= new ArrangePanelChildEventHandler(onVirtualizingPanelArrangeChild);
                (sender as VirtualizingWrapPanel).CleanUpPanelChildHappened -= new CleanUpPanelChildEventHandler(onVirtualizingPanelCleanUpChild);
            }
        }

        /// <summary>
        /// When the panel arranges a tile, a SystemIdle dispatcher callback fills that tile's
        /// ThumbImage from the shared thumbnail cache keyed by file path. Deferring to idle
        /// priority keeps cache lookups out of the layout pass.
        /// </summary>
        private void onVirtualizingPanelArrangeChild(Control changeControl, int childIndex, double posX, double posY, double childWidth, double childHeight)
        {
            this.Dispatcher.BeginInvoke(DispatcherPriority.SystemIdle,
                new System.Threading.ThreadStart(() =>
                {
                    ActiveListItem item = changeControl as ActiveListItem;
                    BgmListItem mitem = item.DataItem as BgmListItem;

                    if (null != mitem)
                    {
                        // Thumbnails already set are kept, and paths not in the cache leave
                        // ThumbImage null.
                        if (null == mitem.ThumbImage)
                        {
                            if (PbMaterialMgr.GetBGMThumbnails().ContainsKey(mitem.FilePath))
                            {
                                mitem.ThumbImage = PbMaterialMgr.GetBGMThumbnails()[mitem.FilePath];

                            }
                        }
                    }
                }));
        }

        /// <summary>
        /// When the panel cleans up a tile, its ThumbImage is cleared at idle priority, so only
        /// tiles the panel currently arranges hold a thumbnail; the image is attached again from
        /// the cache when the tile is arranged again.
        /// </summary>
        private void onVirtualizingPanelCleanUpChild(Control changeControl, int childIndex)
        {
            this.Dispatcher.BeginInvoke(DispatcherPriority.SystemIdle,
                new System.Threading.ThreadStart(() =>
                {
                    ActiveListItem item = changeControl as ActiveListItem;
                    BgmListItem mitem = item.DataItem as BgmListItem;

                    if (null != mitem)
                    {
                        mitem.ThumbImage = null;
                    }
                }));
        }

        #region 背景音乐界面的具体刷新 （Concrete refreshing background music interface）

        /// <summary>
        /// Chooses a tile image for a track: the embedded cover art if present, otherwise the
        /// Folder.jpg in the track's directory, otherwise the default thumbnail. Along the way it
        /// records first tracks with cover art in Track01List and later tracks without any art in
        /// NeedCheckForderJPGBGMList.
        /// </summary>
        private System.Windows.Media.Imaging.BitmapSource GetImage(Poolbar.DataSource.ProjectData.IMusicInfo musicdata, BgmListItem bgmitem)
        {
            System.Windows.Media.Imaging.BitmapSource musicImage = null;

            bool HavingJPG = true;
            // The folder image is used only when the track has no embedded cover art.
            if (musicdata.CoverArt == null)
            {
                // Example: for "Music\Album\song.mp3" the last backslash is at index 11, so the
                // directory is "Music\Album" and the file checked is "Music\Album\Folder.jpg". A
                // path with no backslash (-1) or one starting with a backslash (0) goes straight
                // to the default thumbnail.
                int index = bgmitem.FilePath.LastIndexOf("\\");
                if (0 < index)
                {
                    string pagedir = bgmitem.FilePath.Substring(0, index);
                    string albumpagejpg = pagedir + FOLDERIMAGE;
                    if (File.Exists(albumpagejpg))
                    {
                        Uri file = new Uri(albumpagejpg, UriKind.RelativeOrAbsolute);
                        System.Windows.Media.Imaging.BitmapImage folderImage = new BitmapImage(file);
                        musicImage = folderImage;
                    }
                    else
                    {
                        //Folder.jpg图片不存在时
                        AddNoFolderJPGBGMToList(bgmitem, musicdata.Track, NeedCheckForderJPGBGMList);
                        HavingJPG = false;
                    }
                }
                else
                {
                    HavingJPG = false;
                }
            }
            else
            {
                // Embedded art is used as is; the track number check only decides whether the item
                // is also recorded as a first track.
                musicImage = musicdata.CoverArt;
                AddTrackFirstBGMToList(bgmitem, musicdata.Track, Track01List);
            }

            // Set false both when Folder.jpg is missing and when the path has no usable directory;
            // in both cases the default thumbnail from the packaged images is used instead.
            if (!HavingJPG)
            {
                PbResource.ImageLoader imgLoader = new PbResource.ImageLoader();
                musicImage = imgLoader.GetSource("FrameUI\\music_defaultThumb.png");
            }
            return musicImage;
        }

        /// <summary>
        /// Adds bgmitem to the list when it has a non-empty album and artist that are not both the
        /// default names, and its track number is above 1. The number is the whole track text or,
        /// failing that, the part before the last "/".
        /// </summary>
        private void AddNoFolderJPGBGMToList(BgmListItem bgmitem, string track, List<BgmListItem> lsit)
        {
            // The album and artist are compared with Equals on the item's own strings, so both are
            // expected to be non-null here.
            if (!(bgmitem.AlbumName.Equals(BGMDefultAlumbName) &&
                    bgmitem.ArtistName.Equals(DefultArtistName)) &&
                    !string.IsNullOrEmpty(bgmitem.AlbumName) && !string.IsNullOrEmpty(bgmitem.ArtistName))
            {
                long longTrack = 0;
                // Plain numbers parse directly: "3" gives 3 and the item is added, while "1" gives
                // 1 and it is not.
                bool istype = Int64.TryParse(track, out longTrack);

                if (istype)
                {
                    if (1 < longTrack)
                    {
                        lsit.Add(bgmitem);
                    }
                }
                else
                {
                    // For "3/12" the last "/" is at index 1 and "3" parses to 3, so the item is
                    // added. For "/12" the index is 0, and for "a/12" the prefix does not parse,
                    // so in both cases nothing is added.
                    if (!string.IsNullOrEmpty(track) && 0 < track.LastIndexOf("/"))
                    {
                        string longT = track.Substring(0, track.LastIndexOf("/"));

                        istype = Int64.TryParse(longT, out longTrack);

                        if (istype)
                        {
                            if (1 < longTrack)
                            {
                                lsit.Add(bgmitem);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Same checks as AddNoFolderJPGBGMToList except that the track number must equal 1, so it
        /// records the first track of an album that has embedded cover art.
        /// </summary>
        private void AddTrackFirstBGMToList(BgmListItem bgmitem, string track, List<BgmListItem> lsit)
        {
            if (!(bgmitem.AlbumName.Equals(BGMDefultAlumbName) &&
                    bgmitem.ArtistName.Equals(DefultArtistName)) &&
                    !string.IsNullOrEmpty(bgmitem.AlbumName) && !string.IsNullOrEmpty(bgmitem.ArtistName))
            {
                long longTrack = 0;
                bool istype = Int64.TryParse(track, out longTrack);

                if (istype)
                {
                    // "1" adds the item, while "2" does not.
                    if (1 == longTrack)
                    {
                        lsit.Add(bgmitem);
                    }
                }
                else
                {
                    if (!string.IsNullOrEmpty(track) && 0 < track.LastIndexOf("/"))
                    {
                        // For "01/10" the prefix "01" parses to 1, so the item is added; for
                        // "2/10" the prefix parses to 2, so it is not.
                        string longT = track.Substring(0, track.LastIndexOf("/"));

                        istype = Int64.TryParse(longT, out longTrack);

                        if (istype)
                        {
                            if (1 == longTrack)
                            {
                                lsit.Add(bgmitem);
                            }
                        }
                    }
                }
            }
        }

        #endregion

        #endregion
    }
}
