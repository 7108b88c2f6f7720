// Rubber-band selection over the items panel of a list. The owner records the press point
// (SetStartPoint), hands over the list's scroll viewer (SetScrollBar), then captures the mouse or a
// touch for the adorner and calls StartSelection. Moving draws the rectangle and selects the
// realized items it touches, scrolling when the pointer leaves the view; releasing ends it.
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;

namespace PbCore
{
    public class ListViewAdorner : Adorner
    {
        private readonly Panel m_Panel;
        private readonly Rectangle m_Rectangle;
        private ScrollViewer m_ScrollViewer;
        private Point m_StartPoint;
        private Point m_StartOffset;
        private Rect m_SelectionRect;
        private bool m_IsSelectionStarted;
        private bool m_IsDragSelecting;

        public ListViewAdorner(Panel panel)
            : base(panel)
        {
            m_Panel = panel;
            m_Rectangle = new Rectangle
            {
                Stroke = SystemColors.HighlightBrush,
                StrokeThickness = 1,
                Fill = new SolidColorBrush(Color.FromArgb(0x40, SystemColors.HighlightColor.R, SystemColors.HighlightColor.G, SystemColors.HighlightColor.B)),
                IsHitTestVisible = false,
            };
            AddVisualChild(m_Rectangle);
        }

        /// <summary>
        /// True once the pointer moved far enough from the press point to draw a rectangle.
        /// </summary>
        public bool IsDragSelecting
        {
            get { return m_IsDragSelecting; }
        }

        public Rectangle Rectangle
        {
            get { return m_Rectangle; }
        }

        public void SetScrollBar(ScrollViewer scrollViewer)
        {
            m_ScrollViewer = scrollViewer;
        }

        public void SetStartPoint(Point startPoint)
        {
            m_StartPoint = startPoint;
            m_StartOffset = CurrentOffset();
        }

        public void StartSelection()
        {
            m_IsSelectionStarted = true;
            m_IsDragSelecting = false;
        }

        protected override int VisualChildrenCount
        {
            get { return 1; }
        }

        protected override Visual GetVisualChild(int index)
        {
            return m_Rectangle;
        }

        protected override Size ArrangeOverride(Size finalSize)
        {
            m_Rectangle.Arrange(m_IsDragSelecting ? m_SelectionRect : new Rect());
            return finalSize;
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);
            if (MouseButtonState.Pressed == e.LeftButton)
            {
                UpdateSelection(e.GetPosition(m_Panel));
            }
        }

        protected override void OnMouseLeftButtonUp(MouseButtonEventArgs e)
        {
            base.OnMouseLeftButtonUp(e);
            EndSelection();
            ReleaseMouseCapture();
        }

        protected override void OnLostMouseCapture(MouseEventArgs e)
        {
            base.OnLostMouseCapture(e);
            EndSelection();
        }

        protected override void OnTouchMove(TouchEventArgs e)
        {
            base.OnTouchMove(e);
            UpdateSelection(e.GetTouchPoint(m_Panel).Position);
        }

        protected override void OnTouchUp(TouchEventArgs e)
        {
            base.OnTouchUp(e);
            EndSelection();
            ReleaseTouchCapture(e.TouchDevice);
        }

        private void UpdateSelection(Point current)
        {
            if (!m_IsSelectionStarted)
            {
                return;
            }
            AutoScroll(current);
            Vector scrolled = CurrentOffset() - m_StartOffset;
            Point start = m_StartPoint - scrolled;
            if (!m_IsDragSelecting)
            {
                if (Math.Abs(current.X - start.X) < SystemParameters.MinimumHorizontalDragDistance
                    && Math.Abs(current.Y - start.Y) < SystemParameters.MinimumVerticalDragDistance)
                {
                    return;
                }
                m_IsDragSelecting = true;
                m_Rectangle.Visibility = Visibility.Visible;
            }
            m_SelectionRect = new Rect(start, current);
            InvalidateArrange();
            SelectItemsInRect();
        }

        private void EndSelection()
        {
            m_IsSelectionStarted = false;
            if (m_IsDragSelecting)
            {
                m_IsDragSelecting = false;
                m_Rectangle.Visibility = Visibility.Hidden;
                InvalidateArrange();
            }
        }

        /// <summary>
        /// With Ctrl held the touched items are added to the selection; otherwise the selection
        /// becomes exactly the touched items.
        /// </summary>
        private void SelectItemsInRect()
        {
            ItemsControl owner = ItemsControl.GetItemsOwner(m_Panel);
            if (null == owner)
            {
                return;
            }
            bool isAdding = 0 != (Keyboard.Modifiers & ModifierKeys.Control);
            foreach (UIElement child in m_Panel.Children)
            {
                FrameworkElement container = child as FrameworkElement;
                if (null == container || !container.IsVisible)
                {
                    continue;
                }
                Rect bounds = container.TransformToAncestor(m_Panel).TransformBounds(new Rect(container.RenderSize));
                bool isInside = bounds.IntersectsWith(m_SelectionRect);
                if (isInside || !isAdding)
                {
                    Selector.SetIsSelected(container, isInside);
                }
            }
        }

        private void AutoScroll(Point current)
        {
            if (null == m_ScrollViewer)
            {
                return;
            }
            if (current.Y < 0)
            {
                m_ScrollViewer.LineUp();
            }
            else if (current.Y > m_Panel.ActualHeight)
            {
                m_ScrollViewer.LineDown();
            }
            if (current.X < 0)
            {
                m_ScrollViewer.LineLeft();
            }
            else if (current.X > m_Panel.ActualWidth)
            {
                m_ScrollViewer.LineRight();
            }
        }

        /// <summary>
        /// The scroll position in panel units, so the press point keeps its place in the content.
        /// A panel that scrolls itself (IScrollInfo) reports pixels; a physically scrolled panel
        /// moves with its content and needs no correction.
        /// </summary>
        private Point CurrentOffset()
        {
            IScrollInfo info = m_Panel as IScrollInfo;
            if (null == info || null == info.ScrollOwner)
            {
                return new Point();
            }
            return new Point(info.HorizontalOffset, info.VerticalOffset);
        }
    }
}
