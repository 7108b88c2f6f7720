/*
 * Wraps a WPF ListView of BgmListItem tiles (tempaltemusicListView) and turns mouse, touch and
 * keyboard input on it into selection changes, press and release animations, and click callbacks.
 * On load, the Grid returned by VisualTreeUtilities.FindTNodeFromVisualTree gets preview
 * mouse-down and touch-down handlers; these find the hovered item with GetItemClicked, select it,
 * and raise templateItemClicked or templateItemDoubleClicked. The per-item handlers share
 * sourceLvi, setButtonUpLvi, LeaveItemLvi and _baseEventStamp. A press records the item and its
 * selection state and starts a press storyboard, and a later release or leave on that same item
 * starts the matching release storyboard; a release less than MIN_INTERVAL after the last handled
 * one is dropped. Arrow keys move SelectedIndex through a tile grid whose column count comes from
 * the list's width, and the templates and styles read in the constructor live in static fields
 * shared by every instance.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using Sony.PELVOVAN.VMC.FrameUI;
using BgmListItem = Sony.Pelvovan.MusicProvider.DataClasses.BgmListItem;


namespace Sony.PELVOVAN.VMC.FrameUI
{
    /// <summary>
    /// TemplateBGmListView.xaml の相互作用ロジック
    /// </summary>
    public partial class TemplateBgmListView : UserControl
    {

        /// <summary>
        /// Minimum gap, in the millisecond units of input event Timestamp values, between two
        /// handled release or leave events. For example, a release at 5000 followed by a leave at
        /// 5060 gives 60 &lt; 100, so the leave is dropped.
        /// </summary>
        const int MIN_INTERVAL = 100;
        /// <summary>
        /// Both events are raised with true at the end of the item press handler, and only when its
        /// try block ran to the end or threw. A null field means no subscriber and nothing is
        /// called.
        /// </summary>
        public event BgmSingleClickHandler BgmSingleClick = null;
        public event BgmSingleClickHandler TmpSingleClick = null;




        /// <summary>
        /// Position of the last click relative to the clicked element, used by
        /// CheckIsDoubleClickedItem together with _lastClickTime and _lastClickItem; it is reset to
        /// (0,0) once a double click is recognised.
        /// </summary>
        private Point _lastClickPosition = new Point();


        /// <summary>
        /// Time of the last click that could start a double click. Null means none is pending, so
        /// the next click only becomes the new baseline.
        /// </summary>
        private DateTime? _lastClickTime = null;

        /// <summary>
        /// Largest distance, in device-independent units, between two clicks on the same item that
        /// still counts as a double click.
        /// </summary>
        private int twiceClickMaxDistance = 30;

        /// <summary>
        /// Largest gap in milliseconds, measured with DateTime.Now, between the two clicks of a
        /// double click.
        /// </summary>
        private int twiceClickMaxTimeSpan = 650;

        /// <summary>
        /// -1 means no touch is recorded; the release, leave and touch-up handlers set it back to
        /// -1 whenever it holds another value.
        /// </summary>
        private int firstTouchId = -1;

        /// <summary>
        /// InitializeComponent must run before the four lookups, since it loads the resources they
        /// read. Each lookup yields null when its key is absent or maps to another type, and every
        /// new instance overwrites the shared static fields.
        /// </summary>
        public TemplateBgmListView()
        {
            this.InitializeComponent();

            defaultMusicDataTemplate = this.Resources["TempalteTabmusicDefualtTemplate"] as DataTemplate;
            selectedMusicDataTemplate = this.Resources["musicSelectedTemplate"] as DataTemplate;

            defaultBgmStyle = this.Resources["TemplateBgmListViewStyle"] as Style;
            selectedBgmStyle = this.Resources["BgmListViewSelectedStyle"] as Style;
        }

        /// <summary>
        /// Shared by every instance: each field holds what the most recently constructed instance
        /// loaded, and is null before the first construction or after Dispose.
        /// </summary>
        private static DataTemplate defaultMusicDataTemplate;

        private static DataTemplate selectedMusicDataTemplate;

        private static Style defaultBgmStyle;

        private static Style selectedBgmStyle;

        /// <summary>
        /// Button named MusicSelectedButton inside the list's visual tree, found in Grid_Loaded.
        /// While it is null, the Tab handling in templatemusicListView_KeyDown does nothing.
        /// </summary>
        private Button m_MusicSelectedButton = null;

        /// <summary>
        /// These static accessors need no instance, but they return null until some instance has
        /// been constructed.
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
        /// These are plain delegate fields behind properties rather than events, so assigning a
        /// property replaces any earlier handler instead of adding one.
        /// </summary>
        private EventHandler<ItemClickedEventArgs> folderItemClicked;
        private EventHandler<ItemClickedEventArgs> folderItemDoubleClicked;
        /// <summary>
        /// The mouse preview handler invokes templateItemClicked on a single click and
        /// templateItemDoubleClicked on ClickCount 2. The touch handler also invokes
        /// templateItemDoubleClicked when WpfUtilities.CheckIsTouchDoubleClickedItem returns true.
        /// </summary>
        private EventHandler<ItemClickedEventArgs> templateItemClicked;
        private EventHandler<ItemClickedEventArgs> templateItemDoubleClicked;

        public EventHandler<ItemClickedEventArgs> FolderItemClicked
        {
            get { return folderItemClicked; }
            set { folderItemClicked = value; }

        }

        public EventHandler<ItemClickedEventArgs> FolderItemDoubleClicked
        {
            get { return folderItemDoubleClicked; }
            set { folderItemDoubleClicked = value; }

        }
        public EventHandler<ItemClickedEventArgs> TemplateItemDoubleClicked
        {
            get { return templateItemDoubleClicked; }
            set { templateItemDoubleClicked = value; }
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
        /// bgmListView
        /// </summary>
        public System.Collections.IEnumerable ItemsSource
        {
            // Write-only setter: it builds a Binding whose Source is the given collection and has
            // no Path, so the list's ItemsSource is the collection itself. Each set replaces the
            // previous binding.
            set
            {
                Binding binding = new Binding();
                binding.Source = value;

                BindingOperations.SetBinding(tempaltemusicListView, ListView.ItemsSourceProperty, binding);
            }
        }

        public BgmListItem SelectedItem
        {
            get
            {
                // Null when nothing is selected or the selected item is not a BgmListItem.
                BgmListItem selectI = tempaltemusicListView.SelectedItem as BgmListItem;
                return selectI;
            }
        }
        /// <summary>
        /// -1 means no selection; both accessors go straight to the ListView.
        /// </summary>
        public int SelectedIndex
        {
            get
            {
                return tempaltemusicListView.SelectedIndex;
            }
            set
            {
                tempaltemusicListView.SelectedIndex = value;
            }
        }

        /// <summary>
        /// Walks the items in order and returns the first one whose generated container is under
        /// the mouse, also selecting and focusing that container. Items without a container are
        /// skipped, and null comes back when none is hovered. Every item must be a BgmListItem,
        /// because the foreach casts each one and otherwise throws InvalidCastException.
        /// </summary>
        private BgmListItem GetItemClicked()
        {
            BgmListItem clickitem = null;
            ListViewItem lvi = null;
            foreach (BgmListItem bli in tempaltemusicListView.Items)
            {
                lvi = this.tempaltemusicListView.ItemContainerGenerator.ContainerFromItem(bli) as ListViewItem;
                if (lvi != null && lvi.IsMouseOver)
                {
                    clickitem = bli;
                    lvi.IsSelected = true;
                    lvi.Focus();
                    break;
                }
            }
            return clickitem;
        }

        /// <summary>
        /// event change handler.
        /// </summary>
        private EventHandler<KeyEventArgs> _PreviewKeyDown;

        /// <summary>
        /// Called by UserControl_PreviewKeyDown after it has moved the selection and marked the key
        /// handled. Like the click properties, assigning it replaces the earlier handler.
        /// </summary>
        public EventHandler<KeyEventArgs> On_PreviewKeyDown
        {
            get { return this._PreviewKeyDown; }
            set { this._PreviewKeyDown = value; }
        }

        /// <summary>
        /// Target of OnMusicSelected, which forwards the routed args with this control as sender.
        /// </summary>
        private EventHandler<RoutedEventArgs> musicSelectedClicked;

        private EventHandler<RoutedEventArgs> musicSelectedClickedNew;

        /// <summary>
        /// OnMusicSelected event handler.
        /// </summary>
        private void OnMusicSelected(object sender, RoutedEventArgs e)
        {
            // With no handler assigned, the event is dropped.
            if (musicSelectedClicked != null)
            {
                musicSelectedClicked(this, e);
            }
        }



        /// <summary>
        /// Signature of BgmSingleClick and TmpSingleClick; the press handler always passes true.
        /// </summary>
        public delegate void BgmSingleClickHandler(bool isclick);


        /// <summary>
        /// Records how the release animation is chosen for each press. NormalItem and SelectedItem
        /// give the item's selection state when pressed, and LeaveItem marks that the leave handler
        /// has already played its release storyboard.
        /// </summary>
        private enum SetButtonUpLvi
        {
            NormalItem,
            SelectedItem,
            LeaveItem,
        }



        /// <summary>
        /// Container of the last pressed item. The release and leave handlers act only when their
        /// sender is this same object, so pressing one item and releasing on another plays nothing
        /// and selects nothing.
        /// </summary>
        private object sourceLvi = null;

        /// <summary>
        /// Selection state of sourceLvi at press time, which picks between the normal and selected
        /// release storyboards.
        /// </summary>
        private SetButtonUpLvi setButtonUpLvi = SetButtonUpLvi.NormalItem;

        /// <summary>
        /// Set to LeaveItem by the first leave after a press, and back to NormalItem by the next
        /// press that starts its storyboard, so the leave storyboard plays at most once per press.
        /// </summary>
        private SetButtonUpLvi LeaveItemLvi = SetButtonUpLvi.NormalItem;

        /// <summary>
        /// Timestamp of the last release or leave event that passed the MIN_INTERVAL check. The
        /// mouse-up, leave and touch-up handlers all share it, so a leave soon after an up is
        /// ignored too.
        /// </summary>
        private int _baseEventStamp = 0;



        /// <summary>
        /// Tab without either Shift key moves focus from the list to m_MusicSelectedButton and
        /// marks the key handled, unless that button already has focus. Shift+Tab and all other
        /// keys pass through untouched.
        /// </summary>
        void templatemusicListView_KeyDown(object sender, KeyEventArgs e)
        {
            if (m_MusicSelectedButton != null &&
                e.Key == Key.Tab &&
                !m_MusicSelectedButton.IsFocused &&
                (Keyboard.GetKeyStates(Key.LeftShift) & KeyStates.Down) != KeyStates.Down &&
                (Keyboard.GetKeyStates(Key.RightShift) & KeyStates.Down) != KeyStates.Down)
            {
                m_MusicSelectedButton.Focus();
                e.Handled = true;
            }
        }

        private void Grid_Loaded(object sender, RoutedEventArgs e)
        {
            // This searches the ListView's visual tree, so it finds the button only once the
            // template has been built. The as cast leaves m_MusicSelectedButton null if the named
            // element is not a Button.
            var objbutton = FindChildElementByName(tempaltemusicListView, "MusicSelectedButton");
            if (objbutton != null)
            {
                m_MusicSelectedButton = objbutton as Button;
            }
        }

        private void OnLoadedMusicListView(object sender, RoutedEventArgs e)
        {
            Grid grd = VisualTreeUtilities.FindTNodeFromVisualTree<Grid>(this);
            // Only the instance named TemplatebgmListView hooks the grid. Unloaded removes the
            // same handlers from a grid found the same way, so load and unload cycles do not stack
            // subscriptions.
            if (grd != null && this.Name == "TemplatebgmListView")
            {
                grd.PreviewMouseLeftButtonDown += OnTemplatePreviewMouseLeftButtonDown;
                grd.PreviewTouchDown += this.OnTemplatePreviewTouchDownLvi;
            }
        }

        private void OnUnLoadedMusicListView(object sender, RoutedEventArgs e)
        {
            Grid grd = VisualTreeUtilities.FindTNodeFromVisualTree<Grid>(this);
            if (grd != null && this.Name == "TemplatebgmListView")
            {
                grd.PreviewMouseLeftButtonDown -= OnTemplatePreviewMouseLeftButtonDown;
                grd.PreviewTouchDown -= this.OnTemplatePreviewTouchDownLvi;
            }
        }

        /// <summary>
        /// Depth-first, pre-order search: it checks obj itself before its visual children and
        /// returns the first element whose Name equals name by case-sensitive comparison. It
        /// returns null when obj is null or nothing matches.
        /// </summary>
        private object FindChildElementByName(DependencyObject obj, string name)
        {
            if (obj == null)
            {
                return null;
            }

            object objName = obj.GetValue(FrameworkElement.NameProperty);
            if (objName != null && objName.ToString().Equals(name))
            {
                return obj;
            }

            for (int nI = 0; nI < VisualTreeHelper.GetChildrenCount(obj); nI++)
            {
                object child = FindChildElementByName(VisualTreeHelper.GetChild(obj, nI), name);
                if (child != null)
                {
                    return child;
                }
            }

            return null;
        }

        /// <summary>
        /// OnPreviewMouseLeftButtonDown event handler.
        /// </summary>
        private void OnTemplatePreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // This runs before ClickCount is checked, so the hovered item is selected and focused
            // even on a third or later click, which raises neither callback.
            BgmListItem clickitem = GetItemClicked();
            // ClickCount 2 raises only the double-click callback; the first click of the pair
            // already raised the single-click one.
            if (e.ClickCount == 2)
            {
                if (templateItemDoubleClicked != null && clickitem != null)
                {
                    ItemClickedEventArgs clickedArgs = new ItemClickedEventArgs(clickitem);
                    templateItemDoubleClicked(this, clickedArgs);
                }
            }
            else if (e.ClickCount == 1)
            {
                if (templateItemClicked != null && clickitem != null)
                {
                    ItemClickedEventArgs clickedArgs = new ItemClickedEventArgs(clickitem);
                    templateItemClicked(this, clickedArgs);
                }
            }
        }

        /// <summary>
        /// Straight-line distance; for example, (0,0) and (3,4) give 5.
        /// </summary>
        private double CalculatePointDistance(Point lastPoint, Point nextPoint)
        {
            return Math.Sqrt((lastPoint.X - nextPoint.X) * (lastPoint.X - nextPoint.X) + (lastPoint.Y - nextPoint.Y) * (lastPoint.Y - nextPoint.Y));
        }


        /// <summary>
        /// Decides a double click by its own timing rather than ClickCount. It returns true only
        /// when a previous click is pending within twiceClickMaxTimeSpan, was on an item equal to
        /// clickitem, and lay within twiceClickMaxDistance of this press, measured relative to
        /// sender. For example, a click at (10,10) followed 400 ms later by one at (30,25) on the
        /// same item gives 400 ≤ 650 and distance 25 ≤ 30, so it returns true and clears the state,
        /// and a third click starts over. Any other outcome stores this click as the new baseline
        /// and returns false; e must be a MouseButtonEventArgs, since args is dereferenced without
        /// a null check.
        /// </summary>
        private bool CheckIsDoubleClickedItem(object sender, RoutedEventArgs e, BgmListItem clickitem)
        {

            bool IsDoubleClickedItem = false;


            double distance = 0;
            TimeSpan timeSpan = new TimeSpan();

            BgmListItem ClickedItem = clickitem;
            MouseButtonEventArgs args = e as MouseButtonEventArgs;
            Point presspoint = args.GetPosition((UIElement)sender);

            if (_lastClickTime.HasValue == true)
            {
                timeSpan = DateTime.Now - _lastClickTime.Value;
                if (timeSpan.TotalMilliseconds <= twiceClickMaxTimeSpan)
                {
                    if (_lastClickItem != null)
                    {

                        // clickitem must be non-null whenever this is reached, because Equals is
                        // called on it.
                        if (ClickedItem.Equals(_lastClickItem))
                        {
                            distance = CalculatePointDistance(_lastClickPosition, presspoint);
                            if (distance <= twiceClickMaxDistance)
                            {
                                IsDoubleClickedItem = true;
                                _lastClickItem = null;
                                _lastClickPosition.X = 0;
                                _lastClickPosition.Y = 0;
                                _lastClickTime = null;
                                return IsDoubleClickedItem;
                            }
                            else
                            {
                                _lastClickItem = ClickedItem;
                                _lastClickTime = DateTime.Now;
                                _lastClickPosition = presspoint;
                            }
                        }
                        else
                        {
                            _lastClickItem = ClickedItem;
                            _lastClickPosition = presspoint;
                            _lastClickTime = DateTime.Now;

                        }
                    }
                    else
                    {
                        _lastClickItem = ClickedItem;
                        _lastClickPosition = presspoint;
                        _lastClickTime = DateTime.Now;
                    }

                }
                else
                {
                    _lastClickItem = ClickedItem;
                    _lastClickTime = DateTime.Now;
                    _lastClickPosition = presspoint;
                }
            }
            else
            {
                _lastClickItem = ClickedItem;
                _lastClickPosition = presspoint;
                _lastClickTime = DateTime.Now;
            }
            return IsDoubleClickedItem;

        }
        /// <summary>
        /// Item of the pending first click; null when no click is pending or after a double click
        /// was recognised.
        /// </summary>
        private BgmListItem _lastClickItem = null;


        /// <summary>
        /// Press handler for one list item. It records the item in sourceLvi and its selection
        /// state in setButtonUpLvi, then starts the matching press storyboard on its rootGrid, but
        /// only while the pointer or stylus is over its contentBorder.
        /// </summary>
        private void OnTemplatePreviewMouseLeftButtonDownLvi(object sender, RoutedEventArgs e)
        {
            try
            {
                ListViewItem realsender = sender as ListViewItem;
                if (realsender == null)
                {
                    // Returning here, or at the storyboard and hover checks below, also skips the
                    // BgmSingleClick and TmpSingleClick calls after the try block. An exception
                    // does not skip them, because the empty catch falls through to those calls.
                    return;
                }



                // This is set before the hover check, so a press outside the border still makes
                // this item the one a later release must come from.
                sourceLvi = sender;
                Storyboard storyboard = null;
                if (!realsender.IsSelected)
                {
                    setButtonUpLvi = SetButtonUpLvi.NormalItem;
                    storyboard = ((sender as ListViewItem).Template.Resources["StoryboardOnMouseDownNormalItem"] as Storyboard);
                }
                else
                {
                    setButtonUpLvi = SetButtonUpLvi.SelectedItem;
                    storyboard = ((sender as ListViewItem).Template.Resources["StoryboardOnMouseDownSelectedItem"] as Storyboard);
                }


                if (storyboard == null)
                {
                    return;
                }

                var border = VisualTreeUtilities.FindNodeByNameFromVisualTree(sender as ListViewItem, "contentBorder") as Border;
                if (!border.IsMouseOver && !border.IsStylusOver)
                {
                    return;
                }

                var grid = VisualTreeUtilities.FindNodeByNameFromVisualTree(sender as ListViewItem, "rootGrid") as Grid;
                if (grid != null)
                {
                    grid.BeginStoryboard(storyboard);
                }
                // Only a press that reaches this point re-arms the leave animation.
                LeaveItemLvi = SetButtonUpLvi.NormalItem;
            }
            catch (Exception)
            { }

            if (BgmSingleClick != null) BgmSingleClick(true);
            if (TmpSingleClick != null) TmpSingleClick(true);
        }
        /// <summary>
        /// Returns the nearest ancestor of type T, excluding target itself, by recursing through
        /// VisualTreeHelper.GetParent. It returns null when target is null or the root is reached
        /// first.
        /// </summary>
        private T GetVisualTreeParent<T>(DependencyObject target) where T : Visual
        {
            if (target == null)
            {
                return null;
            }

            DependencyObject parent = null;
            parent = VisualTreeHelper.GetParent(target);

            if (parent == null)
            {
                return null;
            }

            if (parent as T == null)
            {
                return GetVisualTreeParent<T>(parent);
            }
            else
            {
                return parent as T;
            }

        }

        /// <summary>
        /// Release handler for one list item. After the interval and same-item checks, and only
        /// while the pointer or stylus is still over contentBorder, it starts the release
        /// storyboard and selects the item; any exception is swallowed.
        /// </summary>
        private void OnTemplatePreviewMouseLeftButtonUpLvi(object sender, RoutedEventArgs e)
        {
            try
            {



                MouseButtonEventArgs args = e as MouseButtonEventArgs;
                TouchEventArgs touchargs = e as TouchEventArgs;

                if (this.firstTouchId != -1)
                {
                    this.firstTouchId = -1;
                }



                // Argument types other than MouseButtonEventArgs and TouchEventArgs skip the
                // interval check and leave _baseEventStamp unchanged.
                if (args != null)
                {
                    if (args.Timestamp - _baseEventStamp < MIN_INTERVAL)
                    {
                        return;
                    }
                    _baseEventStamp = args.Timestamp;
                }
                else if (touchargs != null)
                {
                    if (touchargs.Timestamp - _baseEventStamp < MIN_INTERVAL)
                    {
                        return;
                    }
                    _baseEventStamp = touchargs.Timestamp;
                }

                if (sourceLvi != sender)
                {
                    return;
                }
                var realsender = sender as ListViewItem;
                if (realsender == null)
                {
                    return;
                }

                var border = VisualTreeUtilities.FindNodeByNameFromVisualTree(sender as ListViewItem, "contentBorder") as Border;

                if (!border.IsMouseOver && !border.IsStylusOver)
                {
                    return;
                }

                Storyboard storyboard = null;
                // Both branches choose by setButtonUpLvi alone, so the release storyboard follows
                // the item's state at press time. For example, an item unselected when pressed
                // gets StoryboardOnMouseUpNormalItem.
                if (realsender.IsSelected)
                {
                    if (setButtonUpLvi == SetButtonUpLvi.NormalItem)
                    {
                        storyboard = ((sender as ListViewItem).Template.Resources["StoryboardOnMouseUpNormalItem"] as Storyboard);
                    }
                    else
                    {
                        storyboard = ((sender as ListViewItem).Template.Resources["StoryboardOnMouseUpSelectedItem"] as Storyboard);
                    }
                }
                else
                {
                    if (setButtonUpLvi == SetButtonUpLvi.NormalItem)
                    {
                        storyboard = ((sender as ListViewItem).Template.Resources["StoryboardOnMouseUpNormalItem"] as Storyboard);
                    }
                    else
                    {
                        storyboard = ((sender as ListViewItem).Template.Resources["StoryboardOnMouseUpSelectedItem"] as Storyboard);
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
            catch (Exception)
            {
            }
        }


        /// <summary>
        /// Leave handler: it plays the release storyboard chosen by setButtonUpLvi for the pressed
        /// item. Unlike the release handler, it neither checks hover nor selects the item, and an
        /// exception here is not caught.
        /// </summary>
        private void OnTemplateMouseLeaveLvi(object sender, RoutedEventArgs e)
        {
            MouseButtonEventArgs args = e as MouseButtonEventArgs;
            TouchEventArgs touchargs = e as TouchEventArgs;

            if (this.firstTouchId != -1)
            {
                this.firstTouchId = -1;
            }



            // Argument types other than MouseButtonEventArgs and TouchEventArgs skip this check.
            if (args != null)
            {
                if (args.Timestamp - _baseEventStamp < MIN_INTERVAL)
                {
                    return;
                }
                _baseEventStamp = args.Timestamp;
            }
            else if (touchargs != null)
            {
                if (touchargs.Timestamp - _baseEventStamp < MIN_INTERVAL)
                {
                    return;
                }
                _baseEventStamp = touchargs.Timestamp;
            }


            if (sourceLvi != sender)
            {
                return;
            }
            var realsender = sender as ListViewItem;
            if (realsender == null)
            {
                return;
            }



            Storyboard storyboard = null;
            // After the first leave since the last press that started its storyboard, LeaveItemLvi
            // is LeaveItem. The storyboard then stays null and the method returns below, so a
            // second leave plays nothing.
            if (LeaveItemLvi != SetButtonUpLvi.LeaveItem)
            {
                if (setButtonUpLvi == SetButtonUpLvi.NormalItem)
                {
                    storyboard = ((sender as ListViewItem).Template.Resources["StoryboardOnMouseUpNormalItem"] as Storyboard);
                }
                else if (setButtonUpLvi == SetButtonUpLvi.SelectedItem)
                {
                    storyboard = ((sender as ListViewItem).Template.Resources["StoryboardOnMouseUpSelectedItem"] as Storyboard);
                }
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

        /// <summary>
        /// Touch counterpart of the mouse preview handler. It selects and focuses the item
        /// GetItemClicked finds and raises templateItemDoubleClicked when
        /// WpfUtilities.CheckIsTouchDoubleClickedItem returns true; exceptions are swallowed.
        /// </summary>
        private void OnTemplatePreviewTouchDownLvi(object sender, TouchEventArgs e)
        {
            try
            {
                BgmListItem clickitem = GetItemClicked();

                if (WpfUtilities.CheckIsTouchDoubleClickedItem(sender, e))
                {
                    if (templateItemDoubleClicked != null && clickitem != null)
                    {
                        ItemClickedEventArgs clickedArgs = new ItemClickedEventArgs(clickitem);
                        templateItemDoubleClicked(this, clickedArgs);
                    }
                }
                else
                {
                    if (templateItemClicked != null && clickitem != null)
                    {
                        ItemClickedEventArgs clickedArgs = new ItemClickedEventArgs(clickitem);
                    }
                }



            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Touch-up version of the release handler, with the same interval, same-item, hover and
        /// storyboard rules; only TouchEventArgs stamps count here.
        /// </summary>
        private void OnTemplatePreviewTouchUpLvi(object sender, TouchEventArgs e)
        {
            try
            {
                TouchEventArgs touchargs = e as TouchEventArgs;
                if (this.firstTouchId != -1)
                {
                    this.firstTouchId = -1;
                }



                if (touchargs != null)
                {
                    if (touchargs.Timestamp - _baseEventStamp < MIN_INTERVAL)
                    {
                        return;
                    }
                    _baseEventStamp = touchargs.Timestamp;
                }

                if (sourceLvi != sender)
                {
                    return;
                }
                var realsender = sender as ListViewItem;
                if (realsender == null)
                {
                    return;
                }

                var border = VisualTreeUtilities.FindNodeByNameFromVisualTree(sender as ListViewItem, "contentBorder") as Border;

                if (!border.IsMouseOver && !border.IsStylusOver)
                {
                    return;
                }

                Storyboard storyboard = null;
                if (realsender.IsSelected)
                {
                    if (setButtonUpLvi == SetButtonUpLvi.NormalItem)
                    {
                        storyboard = ((sender as ListViewItem).Template.Resources["StoryboardOnMouseUpNormalItem"] as Storyboard);
                    }
                    else
                    {
                        storyboard = ((sender as ListViewItem).Template.Resources["StoryboardOnMouseUpSelectedItem"] as Storyboard);
                    }
                }
                else
                {
                    if (setButtonUpLvi == SetButtonUpLvi.NormalItem)
                    {
                        storyboard = ((sender as ListViewItem).Template.Resources["StoryboardOnMouseUpNormalItem"] as Storyboard);
                    }
                    else
                    {
                        storyboard = ((sender as ListViewItem).Template.Resources["StoryboardOnMouseUpSelectedItem"] as Storyboard);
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
            catch (Exception)
            {
            }
        }


        /// <summary>
        /// Clears the static templates and styles shared by all instances, so every static accessor
        /// returns null until another instance is constructed.
        /// </summary>
        public void Dispose()
        {
            defaultMusicDataTemplate = null;
            selectedMusicDataTemplate = null;
            defaultBgmStyle = null;
            selectedBgmStyle = null;

        }

        /// <summary>
        /// A touch at a nonzero X relative to the list subscribes musicListView_TouchMove, and a
        /// touch at exactly X = 0 adds nothing. Each such touch adds one more subscription, and the
        /// result is the same because the handler only sets Handled.
        /// </summary>
        private void templatemusicListView_TouchDown(object sender, TouchEventArgs e)
        {

            TouchPoint p = e.GetTouchPoint(tempaltemusicListView);
            double px = p.Position.X;
            if (px != 0)
            {
                tempaltemusicListView.TouchMove += new EventHandler<TouchEventArgs>(musicListView_TouchMove);
            }
        }
        private void musicListView_TouchMove(object sender, TouchEventArgs e)
        {
            // Marking TouchMove handled stops it reaching ordinary handlers further along its
            // route.
            e.Handled = true;
        }


        /// <summary>
        /// Arrow keys move the selection through a grid of tiles. Every key except Tab then scrolls
        /// the selected item into view, is marked handled, and is passed to On_PreviewKeyDown.
        /// </summary>
        public void UserControl_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            try
            {



                // Tab returns without setting Handled, so normal focus navigation still acts on
                // it.
                if (e.Key == Key.Tab)
                {
                    return;
                }
                else if (Key.Right == e.Key)
                {
                    // Right and Left step by one within 0..Count-1 and stop at the ends without
                    // wrapping.
                    if (tempaltemusicListView.SelectedIndex < tempaltemusicListView.Items.Count - 1)
                    {
                        ++tempaltemusicListView.SelectedIndex;
                    }

                }
                else if (Key.Left == e.Key)
                {
                    if (tempaltemusicListView.SelectedIndex > 0)
                    {
                        --tempaltemusicListView.SelectedIndex;
                    }
                }
                else if (Key.Up == e.Key)
                {
                    if (tempaltemusicListView.SelectedIndex >= 0)
                    {
                        // Columns are (width - 28) / 140 with the fraction dropped. For example, a
                        // width of 600 gives 572 / 140 = 4, so Up from index 5 goes to 1.
                        int tilesPerRow = (int)(tempaltemusicListView.ActualWidth - 28) / 140;
                        // tilesPerRow is 0 when the list is narrower than 168 units, and then Up does
                        // nothing rather than staying on the same index.
                        if (tilesPerRow > 0 && tempaltemusicListView.SelectedIndex - tilesPerRow >= 0)
                        {
                            tempaltemusicListView.SelectedIndex = tempaltemusicListView.SelectedIndex - tilesPerRow;
                        }
                    }
                }
                else if (Key.Down == e.Key)
                {
                    // This is also true with no selection (-1), so with 4 columns Down from -1
                    // selects index 3. A move past the last item does nothing; for example, index
                    // 9 of 12 items stays at 9, because 13 > 11.
                    if (tempaltemusicListView.SelectedIndex <= tempaltemusicListView.Items.Count - 1)
                    {
                        int tilesPerRow = (int)(tempaltemusicListView.ActualWidth - 28) / 140;
                        if (tilesPerRow > 0)
                        {
                            if (tempaltemusicListView.SelectedIndex + tilesPerRow <= tempaltemusicListView.Items.Count - 1)
                            {
                                tempaltemusicListView.SelectedIndex = tempaltemusicListView.SelectedIndex + tilesPerRow;
                            }
                        }
                    }
                }

                // With no selection, Items[-1] throws ArgumentOutOfRangeException. The empty catch
                // swallows it, so the key is then neither handled nor forwarded.
                tempaltemusicListView.ScrollIntoView(tempaltemusicListView.Items[tempaltemusicListView.SelectedIndex]);
                e.Handled = true;
                if (On_PreviewKeyDown != null)
                {
                    On_PreviewKeyDown(sender, e);
                }
            }
            catch (Exception)
            {
            }
        }
    }
}
