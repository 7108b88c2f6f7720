// The scene strip of the story board. Its containers are StoryBoardListViewItems, whose item events
// it exposes as routed events. While a scene dragged from this strip (PrepareDragItem) is over a
// scene, the near side of that scene shows a split line (drop = insert there); over its middle no
// line shows (drop = exchange). A drag from the list set as OutDragOutItemsControl (materials) frames
// the scene it would replace. Near the strip's ends DragOutLine asks the owner to scroll. It also
// tells whether a selection change comes from the user (IsItemClickRaise, IsKeyDownRaise) or from
// the player, and whether the scroll bar thumb is being dragged (IsDragThumb).
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;
using PbCore;

namespace PbControls
{
    public class StoryBoardListView : ListView
    {
        private const double OUTLINE_WIDTH = 24;

        public static readonly RoutedEvent ItemLoadedEvent = Register("ItemLoaded");
        public static readonly RoutedEvent PreviewItemClickEvent = Register("PreviewItemClick");
        public static readonly RoutedEvent PreviewItemMouseLeftButtonDownEvent = Register("PreviewItemMouseLeftButtonDown");
        public static readonly RoutedEvent PreviewItemRClickEvent = Register("PreviewItemRClick");
        public static readonly RoutedEvent PreviewItemDbClickEvent = Register("PreviewItemDbClick");

        private bool m_IsDragThumb;
        private bool m_IsItemClicked;
        private bool m_IsItemClickRaise;
        private bool m_IsKeyDownRaise;
        private bool m_PrepareDragItem;
        private bool m_IsScrollAvail = true;
        private StoryBoardListViewItem m_LastDragItem;
        private IAllowDragOutItemsControls m_OutDragOutItemsControl;
        private StoryBoardDragTypeEnum m_StoryBoardDragType = StoryBoardDragTypeEnum.StoryBoardDragType_None;

        public event EventHandler<DragOutLineEventArgs> DragOutLine;
        public event EventHandler<ItemDragEventArgs> ItemDrop;

        public StoryBoardListView()
        {
            SelectionMode = SelectionMode.Single;
            AllowDrop = true;
            AddHandler(Thumb.DragStartedEvent, new DragStartedEventHandler(delegate { m_IsDragThumb = true; }), true);
            AddHandler(Thumb.DragCompletedEvent, new DragCompletedEventHandler(delegate { m_IsDragThumb = false; }), true);
            AddHandler(ScrollBar.ScrollEvent, new ScrollEventHandler(delegate { m_IsScrollAvail = false; }), true);
            PreviewMouseWheel += delegate { m_IsScrollAvail = false; };
        }

        private static RoutedEvent Register(string name)
        {
            return EventManager.RegisterRoutedEvent(name, RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(StoryBoardListView));
        }

        public event RoutedEventHandler ItemLoaded
        {
            add { AddHandler(ItemLoadedEvent, value); }
            remove { RemoveHandler(ItemLoadedEvent, value); }
        }

        public event RoutedEventHandler PreviewItemClick
        {
            add { AddHandler(PreviewItemClickEvent, value); }
            remove { RemoveHandler(PreviewItemClickEvent, value); }
        }

        public event RoutedEventHandler PreviewItemMouseLeftButtonDown
        {
            add { AddHandler(PreviewItemMouseLeftButtonDownEvent, value); }
            remove { RemoveHandler(PreviewItemMouseLeftButtonDownEvent, value); }
        }

        public event RoutedEventHandler PreviewItemRClick
        {
            add { AddHandler(PreviewItemRClickEvent, value); }
            remove { RemoveHandler(PreviewItemRClickEvent, value); }
        }

        public event RoutedEventHandler PreviewItemDbClick
        {
            add { AddHandler(PreviewItemDbClickEvent, value); }
            remove { RemoveHandler(PreviewItemDbClickEvent, value); }
        }

        public bool IsDragThumb
        {
            get { return m_IsDragThumb; }
        }

        /// <summary>
        /// Set when the left button goes down on a scene, cleared when it is released; the owner
        /// clears it when it starts a drag.
        /// </summary>
        public bool IsItemClicked
        {
            get { return m_IsItemClicked; }
            set { m_IsItemClicked = value; }
        }

        /// <summary>
        /// True from a press on a scene until the click has been handled.
        /// </summary>
        public bool IsItemClickRaise
        {
            get { return m_IsItemClickRaise; }
        }

        /// <summary>
        /// True while an arrow key press on the strip is being handled.
        /// </summary>
        public bool IsKeyDownRaise
        {
            get { return m_IsKeyDownRaise; }
        }

        /// <summary>
        /// Whether the strip may scroll the played scene into view. Cleared when the user scrolls the
        /// strip (scroll bar or wheel), so the player does not pull it back; the owner sets it again
        /// when a playback ends.
        /// </summary>
        public bool IsScrollAvail
        {
            get { return m_IsScrollAvail; }
            set { m_IsScrollAvail = value; }
        }

        /// <summary>
        /// The scene the last drag was over (kept after the drop).
        /// </summary>
        public StoryBoardListViewItem LastDragItem
        {
            get { return m_LastDragItem; }
        }

        /// <summary>
        /// The list whose items (materials) can be dropped on a scene to replace it.
        /// </summary>
        public IAllowDragOutItemsControls OutDragOutItemsControl
        {
            get { return m_OutDragOutItemsControl; }
            set { m_OutDragOutItemsControl = value; }
        }

        public bool PrepareDragItem
        {
            get { return m_PrepareDragItem; }
            set { m_PrepareDragItem = value; }
        }

        public StoryBoardDragTypeEnum StoryBoardDragType
        {
            get { return m_StoryBoardDragType; }
            set { m_StoryBoardDragType = value; }
        }

        /// <summary>
        /// Ends the drag: the split line goes away and the drag state is reset. LastDragItem stays.
        /// </summary>
        public void RelaseOnDrop()
        {
            if (null != m_LastDragItem)
            {
                m_LastDragItem.LineShow = (LineShowType)0;
            }
            m_PrepareDragItem = false;
            m_StoryBoardDragType = StoryBoardDragTypeEnum.StoryBoardDragType_None;
        }

        protected override DependencyObject GetContainerForItemOverride()
        {
            return new StoryBoardListViewItem();
        }

        protected override bool IsItemItsOwnContainerOverride(object item)
        {
            return item is StoryBoardListViewItem;
        }

        protected override void OnPreviewKeyDown(KeyEventArgs e)
        {
            if (Key.Left == e.Key || Key.Right == e.Key || Key.Up == e.Key || Key.Down == e.Key)
            {
                m_IsKeyDownRaise = true;
                Dispatcher.BeginInvoke(DispatcherPriority.Input, new Action(delegate { m_IsKeyDownRaise = false; }));
            }
            base.OnPreviewKeyDown(e);
        }

        protected override void OnPreviewMouseLeftButtonUp(MouseButtonEventArgs e)
        {
            base.OnPreviewMouseLeftButtonUp(e);
            m_IsItemClicked = false;
        }

        protected override void OnDragOver(DragEventArgs e)
        {
            base.OnDragOver(e);
            Point point = e.GetPosition(this);
            ScrollViewer viewer = InnerScroll;
            EventHandler<DragOutLineEventArgs> handler = DragOutLine;
            if (null != handler && null != viewer)
            {
                if (point.X < OUTLINE_WIDTH)
                {
                    handler(this, new DragOutLineEventArgs(OutLineType.Left, viewer));
                }
                else if (point.X > ActualWidth - OUTLINE_WIDTH)
                {
                    handler(this, new DragOutLineEventArgs(OutLineType.Right, viewer));
                }
            }
        }

        protected override void OnDragLeave(DragEventArgs e)
        {
            base.OnDragLeave(e);
            Point point = e.GetPosition(this);
            bool isOutside = point.X < 0 || point.Y < 0 || point.X >= ActualWidth || point.Y >= ActualHeight;
            if (isOutside && null != m_LastDragItem)
            {
                m_LastDragItem.LineShow = (LineShowType)0;
            }
        }

        internal void OnItemPressed()
        {
            m_IsItemClicked = true;
            m_IsItemClickRaise = true;
        }

        internal void OnItemReleased()
        {
            // Cleared once the selection change caused by the click has been handled.
            Dispatcher.BeginInvoke(DispatcherPriority.Background, new Action(delegate { m_IsItemClickRaise = false; }));
        }

        internal void OnItemDragOver(StoryBoardListViewItem item, DragEventArgs e)
        {
            if (null != m_LastDragItem && !ReferenceEquals(m_LastDragItem, item))
            {
                m_LastDragItem.LineShow = (LineShowType)0;
            }
            m_LastDragItem = item;
            LineShowType line = (LineShowType)0;
            if (m_PrepareDragItem && StoryBoardDragTypeEnum.StoryBoardDragType_LocalAIO == m_StoryBoardDragType)
            {
                double x = e.GetPosition(item).X;
                if (x < item.ActualWidth / 3)
                {
                    line = LineShowType.LineShow_Left;
                }
                else if (x > item.ActualWidth * 2 / 3)
                {
                    line = LineShowType.LineShow_Right;
                }
            }
            else if (!m_PrepareDragItem && null != m_OutDragOutItemsControl && m_OutDragOutItemsControl.AllowDragOut)
            {
                line = LineShowType.LineShow_Left | LineShowType.LineShow_Right;
            }
            item.LineShow = line;
        }

        internal void OnItemDrop(StoryBoardListViewItem item, DragEventArgs e)
        {
            m_LastDragItem = item;
            EventHandler<ItemDragEventArgs> handler = ItemDrop;
            if (null != handler)
            {
                handler(this, new ItemDragEventArgs(item, e));
            }
        }

        private ScrollViewer InnerScroll
        {
            get { return FindScrollViewer(this); }
        }

        private static ScrollViewer FindScrollViewer(DependencyObject parent)
        {
            for (int i = 0; i < VisualTreeHelper.GetChildrenCount(parent); i++)
            {
                DependencyObject child = VisualTreeHelper.GetChild(parent, i);
                ScrollViewer viewer = child as ScrollViewer ?? FindScrollViewer(child);
                if (null != viewer)
                {
                    return viewer;
                }
            }
            return null;
        }
    }
}
