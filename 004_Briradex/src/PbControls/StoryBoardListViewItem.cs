// An item container of a StoryBoardListView (one scene). It raises the list's item events
// (loaded, press, click, right click, double click) with itself as the source, and shows a split
// line on its left or right side while a scene is dragged over it (LineShow).
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using PbCore;

namespace PbControls
{
    public class StoryBoardListViewItem : ListViewItem
    {
        /// <summary>
        /// Width in device-independent units of the highlighted left or right border edge that
        /// serves as the split line.
        /// </summary>
        private const double SPLITTER_WIDTH = 3;
        /// <summary>
        /// Current split line state; zero means no line is shown.
        /// </summary>
        private LineShowType m_LineShow;
        /// <summary>
        /// The border thickness and brush the item had before a split line appeared; they are put
        /// back when LineShow returns to no line.
        /// </summary>
        private Thickness m_NormalBorderThickness;
        private Brush m_NormalBorderBrush;

        public StoryBoardListViewItem()
        {
            // Raises ItemLoadedEvent with this container as its source, so list handlers can tell
            // which item finished loading.
            Loaded += delegate { RaiseEvent(new RoutedEventArgs(StoryBoardListView.ItemLoadedEvent, this)); };
        }

        /// <summary>
        /// The scene shown by this container.
        /// </summary>
        public object DataItem
        {
            get { return DataContext; }
        }

        public LineShowType LineShow
        {
            get { return m_LineShow; }
            set
            {
                // The normal border is saved only on the step from no line to some line. While a
                // line is shown the border is already the splitter one, so saving then would keep
                // the splitter look. Going Left, then Right, then none restores the border from
                // before Left.
                if (0 == (int)m_LineShow && 0 != (int)value)
                {
                    m_NormalBorderThickness = BorderThickness;
                    m_NormalBorderBrush = BorderBrush;
                }
                m_LineShow = value;
                if (IsShowLeftSplitter || IsShowRightSplitter)
                {
                    BorderBrush = SystemColors.HighlightBrush;
                    // Only the sides whose bit is set get SPLITTER_WIDTH. Left alone gives
                    // Thickness(3, 0, 0, 0), both bits give 3 on each side, and top and bottom
                    // stay 0.
                    BorderThickness = new Thickness(IsShowLeftSplitter ? SPLITTER_WIDTH : 0, 0, IsShowRightSplitter ? SPLITTER_WIDTH : 0, 0);
                }
                else
                {
                    BorderBrush = m_NormalBorderBrush;
                    BorderThickness = m_NormalBorderThickness;
                }
            }
        }

        public bool IsShowLeftSplitter
        {
            // LineShow is tested bit by bit, so the left and right lines can be on at the same
            // time.
            get { return 0 < (int)(m_LineShow & LineShowType.LineShow_Left); }
        }

        public bool IsShowRightSplitter
        {
            get { return 0 < (int)(m_LineShow & LineShowType.LineShow_Right); }
        }

        private StoryBoardListView OwnerList
        {
            // Null when this container is not hosted by a StoryBoardListView; each caller below
            // checks for null and then skips only the owner call.
            get { return ItemsControl.ItemsControlFromItemContainer(this) as StoryBoardListView; }
        }

        protected override void OnPreviewMouseLeftButtonDown(MouseButtonEventArgs e)
        {
            StoryBoardListView list = OwnerList;
            if (null != list)
            {
                // The owner hears of the press before any item event is raised and before the base
                // ListViewItem handling runs.
                list.OnItemPressed();
            }
            RaiseEvent(new RoutedEventArgs(StoryBoardListView.PreviewItemMouseLeftButtonDownEvent, this));
            // On the second press of a double click, both the press event and the double click
            // event are raised, in that order.
            if (2 == e.ClickCount)
            {
                RaiseEvent(new RoutedEventArgs(StoryBoardListView.PreviewItemDbClickEvent, this));
            }
            base.OnPreviewMouseLeftButtonDown(e);
        }

        protected override void OnPreviewMouseLeftButtonUp(MouseButtonEventArgs e)
        {
            // Order on release: base handling first, then the click event, then the owner's
            // OnItemReleased, the counterpart of OnItemPressed.
            base.OnPreviewMouseLeftButtonUp(e);
            RaiseEvent(new RoutedEventArgs(StoryBoardListView.PreviewItemClickEvent, this));
            StoryBoardListView list = OwnerList;
            if (null != list)
            {
                list.OnItemReleased();
            }
        }

        protected override void OnMouseRightButtonUp(MouseButtonEventArgs e)
        {
            base.OnMouseRightButtonUp(e);
            RaiseEvent(new RoutedEventArgs(StoryBoardListView.PreviewItemRClickEvent, this));
        }

        protected override void OnDragOver(DragEventArgs e)
        {
            base.OnDragOver(e);
            StoryBoardListView list = OwnerList;
            if (null != list)
            {
                // Drag over and drop are handed to the owner together with this container, so the
                // owner knows which item is under the pointer.
                list.OnItemDragOver(this, e);
            }
        }

        protected override void OnDrop(DragEventArgs e)
        {
            base.OnDrop(e);
            StoryBoardListView list = OwnerList;
            if (null != list)
            {
                list.OnItemDrop(this, e);
            }
        }
    }
}
