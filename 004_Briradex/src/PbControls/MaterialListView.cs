// The list of materials (the folder view and the material tray). Its containers are ActiveListItems;
// it keeps track of a press on an item (IsItemClicked, TouchSelectedItem), reports loaded containers
// and double clicks, and draws the drag picture that follows the pointer while materials are
// dragged over it (PrepareDragItemBrushForItem / UpdateDragItemLocation / ReleaseDragItem).
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using PbCore;

namespace PbControls
{
    public class MaterialListView : ListView, IAllowDragOutItemsControls
    {
        private const double DRAG_ITEM_SIZE = 90;

        [StructLayout(LayoutKind.Sequential)]
        private struct POINT
        {
            public int X;
            public int Y;
        }

        [DllImport("user32.dll")]
        private static extern bool GetCursorPos(out POINT point);

        private bool m_AllowDragOut;
        private bool m_IsFolderViewTray;
        private bool m_IsItemClicked;
        private bool m_PrepareDragItem;
        private IList m_SelectedRemoveItems;
        private MaterialListViewItem m_TouchSelectedItem;
        private DragItemAdorner m_DragItem;

        public event RoutedEventHandler ContainerItemLoaded;
        public event EventHandler<ContainerItemMouseDoubleClickEventArgs> ContainerItemMouseDoubleClicked;

        public MaterialListView()
        {
            SelectionMode = SelectionMode.Extended;
            AllowDrop = true;
            PreviewMouseLeftButtonUp += delegate { m_IsItemClicked = false; };
        }

        /// <summary>
        /// Whether materials may be dragged out of this list.
        /// </summary>
        public bool AllowDragOut
        {
            get { return m_AllowDragOut; }
            set { m_AllowDragOut = value; }
        }

        /// <summary>
        /// The scroll viewer of the list's template (null before the template is applied).
        /// </summary>
        public ScrollViewer InnerScroll
        {
            get { return FindScrollViewer(this); }
        }

        /// <summary>
        /// The folder view tray selects like check boxes: a click adds or removes one item.
        /// </summary>
        public bool IsFolderViewTray
        {
            get { return m_IsFolderViewTray; }
            set
            {
                m_IsFolderViewTray = value;
                SelectionMode = value ? SelectionMode.Multiple : SelectionMode.Extended;
            }
        }

        /// <summary>
        /// Set when the left button or a finger goes down on an item, cleared when the button is
        /// released; the caller clears it when it starts a drag.
        /// </summary>
        public bool IsItemClicked
        {
            get { return m_IsItemClicked; }
            set { m_IsItemClicked = value; }
        }

        public bool PrepareDragItem
        {
            get { return m_PrepareDragItem; }
            set
            {
                m_PrepareDragItem = value;
                if (!value)
                {
                    ReleaseDragItem();
                }
            }
        }

        /// <summary>
        /// The items the last selection change removed from the selection; null clears it.
        /// </summary>
        public IList SelectedRemoveItems
        {
            get { return m_SelectedRemoveItems; }
            set { m_SelectedRemoveItems = value; }
        }

        /// <summary>
        /// The container last touched with a finger; the caller clears it after use.
        /// </summary>
        public MaterialListViewItem TouchSelectedItem
        {
            get { return m_TouchSelectedItem; }
            set { m_TouchSelectedItem = value; }
        }

        /// <summary>
        /// The realized containers, in item order. Items scrolled out of view have none.
        /// </summary>
        public List<MaterialListViewItem> UIChildren
        {
            get
            {
                List<MaterialListViewItem> children = new List<MaterialListViewItem>();
                for (int i = 0; i < Items.Count; i++)
                {
                    MaterialListViewItem container = ItemContainerGenerator.ContainerFromIndex(i) as MaterialListViewItem;
                    if (null != container)
                    {
                        children.Add(container);
                    }
                }
                return children;
            }
        }

        protected override DependencyObject GetContainerForItemOverride()
        {
            return new ActiveListItem();
        }

        protected override bool IsItemItsOwnContainerOverride(object item)
        {
            return item is MaterialListViewItem;
        }

        protected override void OnSelectionChanged(SelectionChangedEventArgs e)
        {
            m_SelectedRemoveItems = 0 < e.RemovedItems.Count ? e.RemovedItems : null;
            base.OnSelectionChanged(e);
        }

        internal void OnContainerItemLoaded(MaterialListViewItem container, RoutedEventArgs e)
        {
            RoutedEventHandler handler = ContainerItemLoaded;
            if (null != handler)
            {
                handler(container, e);
            }
        }

        internal void OnContainerItemMouseDoubleClicked(MaterialListViewItem container, RoutedEventArgs e)
        {
            EventHandler<ContainerItemMouseDoubleClickEventArgs> handler = ContainerItemMouseDoubleClicked;
            if (null != handler)
            {
                handler(this, new ContainerItemMouseDoubleClickEventArgs(container, e));
            }
        }

        /// <summary>
        /// The drag picture of the selected items: the first selected container, with the number of
        /// selected items when there are several.
        /// </summary>
        public void PrepareDragItemBrushForItem()
        {
            Visual first = null;
            foreach (object item in SelectedItems)
            {
                first = ItemContainerGenerator.ContainerFromItem(item) as Visual;
                if (null != first)
                {
                    break;
                }
            }
            FrameworkElement picture;
            if (null != first)
            {
                picture = new Border { Width = DRAG_ITEM_SIZE, Height = DRAG_ITEM_SIZE, Background = new VisualBrush(first) { Stretch = Stretch.Uniform } };
            }
            else
            {
                picture = new Border { Width = DRAG_ITEM_SIZE, Height = DRAG_ITEM_SIZE, Background = Brushes.Gray };
            }
            ShowDragItem(picture, SelectedItems.Count > 1 ? SelectedItems.Count : 0);
        }

        /// <summary>
        /// The drag picture of files dragged in from outside: the first file's name, with the
        /// number of files when showCount is set.
        /// </summary>
        public void PrepareDragItemBrushForItem(string firstPath, bool showCount, object count)
        {
            TextBlock name = new TextBlock
            {
                Text = string.IsNullOrEmpty(firstPath) ? string.Empty : Path.GetFileName(firstPath),
                Foreground = Brushes.White,
                TextTrimming = TextTrimming.CharacterEllipsis,
                TextWrapping = TextWrapping.Wrap,
                VerticalAlignment = VerticalAlignment.Center,
                TextAlignment = TextAlignment.Center,
                Margin = new Thickness(4),
            };
            Border picture = new Border { Width = DRAG_ITEM_SIZE, Height = DRAG_ITEM_SIZE, Background = Brushes.DimGray, Child = name };
            ShowDragItem(picture, showCount && null != count ? Convert.ToInt32(count) : 0);
        }

        /// <summary>
        /// Moves the drag picture to a point of this list, or to the mouse pointer when the point
        /// is null (during a drag WPF does not update the mouse position, so the cursor is read).
        /// </summary>
        public void UpdateDragItemLocation(object point)
        {
            if (null == m_DragItem)
            {
                return;
            }
            Point location;
            if (point is Point)
            {
                location = (Point)point;
            }
            else
            {
                POINT cursor;
                if (!GetCursorPos(out cursor) || null == PresentationSource.FromVisual(this))
                {
                    return;
                }
                location = PointFromScreen(new Point(cursor.X, cursor.Y));
            }
            m_DragItem.Location = location;
        }

        public void ReleaseDragItem()
        {
            if (null == m_DragItem)
            {
                return;
            }
            AdornerLayer layer = AdornerLayer.GetAdornerLayer(this);
            if (null != layer)
            {
                layer.Remove(m_DragItem);
            }
            m_DragItem = null;
        }

        private void ShowDragItem(FrameworkElement picture, int count)
        {
            if (count > 1)
            {
                Grid grid = new Grid();
                grid.Children.Add(picture);
                grid.Children.Add(new Border
                {
                    Background = Brushes.OrangeRed,
                    CornerRadius = new CornerRadius(9),
                    MinWidth = 18,
                    Padding = new Thickness(4, 0, 4, 0),
                    HorizontalAlignment = HorizontalAlignment.Right,
                    VerticalAlignment = VerticalAlignment.Top,
                    Child = new TextBlock { Text = count.ToString(), Foreground = Brushes.White, TextAlignment = TextAlignment.Center },
                });
                picture = grid;
            }
            picture.Opacity = 0.7;
            picture.IsHitTestVisible = false;
            ReleaseDragItem();
            AdornerLayer layer = AdornerLayer.GetAdornerLayer(this);
            if (null == layer)
            {
                return;
            }
            m_DragItem = new DragItemAdorner(this, picture);
            layer.Add(m_DragItem);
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

        /// <summary>
        /// Draws the drag picture with its top left corner just below and right of the pointer.
        /// </summary>
        private class DragItemAdorner : Adorner
        {
            private const double POINTER_OFFSET = 12;
            private readonly FrameworkElement m_Picture;
            private Point m_Location;

            public DragItemAdorner(UIElement adornedElement, FrameworkElement picture)
                : base(adornedElement)
            {
                m_Picture = picture;
                IsHitTestVisible = false;
                AddVisualChild(m_Picture);
            }

            public Point Location
            {
                set
                {
                    m_Location = value;
                    InvalidateArrange();
                }
            }

            protected override int VisualChildrenCount
            {
                get { return 1; }
            }

            protected override Visual GetVisualChild(int index)
            {
                return m_Picture;
            }

            protected override Size MeasureOverride(Size constraint)
            {
                m_Picture.Measure(new Size(double.PositiveInfinity, double.PositiveInfinity));
                return base.MeasureOverride(constraint);
            }

            protected override Size ArrangeOverride(Size finalSize)
            {
                m_Picture.Arrange(new Rect(new Point(m_Location.X + POINTER_OFFSET, m_Location.Y + POINTER_OFFSET), m_Picture.DesiredSize));
                return finalSize;
            }
        }
    }
}
