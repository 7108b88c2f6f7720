// Picks the centre point of the picture shown in a ReleaseableImage: a click (or touch) on the
// picture inside the play area moves the focus marker there and reports the point relative to the
// picture.
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace PbControls
{
    public class CenterPointControl : ICenterPointControl
    {
        private readonly ReleaseableImage m_Image;
        private readonly Border m_PlayArea;
        private readonly Border m_MarkerBorder;
        private readonly FocusReplaceObject m_Marker;
        /// <summary>
        /// The point is stored as fractions of the picture's width and height, so the default (0.5,
        /// 0.5) is the middle of the picture whatever its size.
        /// </summary>
        private Point m_CenterPoint = new Point(0.5, 0.5);

        public event EventHandler CenterPointChanged;

        public CenterPointControl(ReleaseableImage image, Border playArea, Border focusMarker)
        {
            m_Image = image;
            m_PlayArea = playArea;
            m_MarkerBorder = focusMarker;
            m_Marker = new FocusReplaceObject(focusMarker);
            // Positions are measured relative to m_Image, so a press on the play area outside the
            // picture gives negative or too large coordinates, which PickAt then ignores.
            m_PlayArea.MouseLeftButtonDown += OnPlayAreaMouseLeftButtonDown;
            m_PlayArea.TouchDown += OnPlayAreaTouchDown;
            m_PlayArea.SizeChanged += OnPlayAreaSizeChanged;
        }

        public Point CenterPoint
        {
            get { return m_CenterPoint; }
            set
            {
                // Each coordinate is clamped to 0..1, so (1.4, -0.2) becomes (1, 0); setting the
                // point from code moves the marker but does not raise CenterPointChanged.
                m_CenterPoint = new Point(Clamp(value.X), Clamp(value.Y));
                UpdateMarker();
            }
        }

        /// <summary>
        /// Detaches the three handlers attached in the constructor, hides the marker and releases
        /// the image; call it once the control is no longer needed.
        /// </summary>
        public void Release()
        {
            m_PlayArea.MouseLeftButtonDown -= OnPlayAreaMouseLeftButtonDown;
            m_PlayArea.TouchDown -= OnPlayAreaTouchDown;
            m_PlayArea.SizeChanged -= OnPlayAreaSizeChanged;
            m_Marker.Hide();
            m_Image.Release();
        }

        private void OnPlayAreaMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // The press is marked handled only when it landed on the picture, so presses elsewhere
            // keep routing.
            e.Handled = PickAt(e.GetPosition(m_Image));
        }

        private void OnPlayAreaTouchDown(object sender, TouchEventArgs e)
        {
            e.Handled = PickAt(e.GetTouchPoint(m_Image).Position);
        }

        private void OnPlayAreaSizeChanged(object sender, SizeChangedEventArgs e)
        {
            // Keeps the marker on the same relative spot of the picture when the layout resizes.
            UpdateMarker();
        }

        /// <summary>
        /// A point outside the picture is ignored.
        /// </summary>
        private bool PickAt(Point onImage)
        {
            // The edges count as inside, so a press exactly on the right edge gives X = 1.
            if (m_Image.IsReleased || m_Image.ActualWidth <= 0 || m_Image.ActualHeight <= 0
                || onImage.X < 0 || onImage.Y < 0 || onImage.X > m_Image.ActualWidth || onImage.Y > m_Image.ActualHeight)
            {
                return false;
            }
            // A press at (150, 50) on a 300 x 200 picture gives (0.5, 0.25).
            m_CenterPoint = new Point(onImage.X / m_Image.ActualWidth, onImage.Y / m_Image.ActualHeight);
            UpdateMarker();
            EventHandler handler = CenterPointChanged;
            if (null != handler)
            {
                handler(this, EventArgs.Empty);
            }
            return true;
        }

        private void UpdateMarker()
        {
            if (m_Image.IsReleased || m_Image.ActualWidth <= 0 || null == m_Image.Parent)
            {
                m_Marker.Hide();
                return;
            }
            // The marker is placed in the coordinates of its visual parent; until it has one it is
            // left where it is.
            UIElement markerParent = VisualTreeHelper.GetParent(m_MarkerBorder) as UIElement;
            if (null == markerParent)
            {
                return;
            }
            // This reverses PickAt: (0.5, 0.25) on a 300 x 200 picture gives (150, 50), which is
            // then translated into the marker parent's coordinates.
            Point onImage = new Point(m_CenterPoint.X * m_Image.ActualWidth, m_CenterPoint.Y * m_Image.ActualHeight);
            m_Marker.MoveTo(m_Image.TranslatePoint(onImage, markerParent));
            m_Marker.Show();
        }

        private static double Clamp(double value)
        {
            return Math.Max(0.0, Math.Min(1.0, value));
        }
    }
}
