// Moves a marker border so that its middle sits on a point of its parent canvas or grid.
using System.Windows;
using System.Windows.Controls;

namespace PbControls
{
    public class FocusReplaceObject : IFocusReplaceObject
    {
        private readonly Border m_Marker;

        public FocusReplaceObject(Border marker)
        {
            m_Marker = marker;
            // Not hit-testable, so presses on the marker reach the element below it.
            m_Marker.IsHitTestVisible = false;
            // With Left and Top alignment a margin offsets the marker from its parent's top left
            // corner.
            m_Marker.HorizontalAlignment = HorizontalAlignment.Left;
            m_Marker.VerticalAlignment = VerticalAlignment.Top;
        }

        public void MoveTo(Point center)
        {
            // A 20 x 20 marker centred on (150, 50) gets left 140 and top 40; before its first
            // layout ActualWidth is 0, so its corner sits on the point.
            double left = center.X - m_Marker.ActualWidth / 2;
            double top = center.Y - m_Marker.ActualHeight / 2;
            if (m_Marker.Parent is Canvas)
            {
                Canvas.SetLeft(m_Marker, left);
                Canvas.SetTop(m_Marker, top);
            }
            else
            {
                m_Marker.Margin = new Thickness(left, top, 0, 0);
            }
        }

        public void Show()
        {
            m_Marker.Visibility = Visibility.Visible;
        }

        public void Hide()
        {
            // Hidden rather than Collapsed keeps the marker laid out, so its size stays known for
            // MoveTo.
            m_Marker.Visibility = Visibility.Hidden;
        }
    }
}
