// The container the material and music lists create for each item. Besides MaterialListViewItem's
// press tracking it reports its loading and its double clicks (a double tap counts) to a
// MaterialListView owner.
using System;
using System.Windows;
using System.Windows.Input;

namespace PbControls
{
    public class ActiveListItem : MaterialListViewItem
    {
        private int m_LastTapTime;
        private Point m_LastTapPoint;

        public ActiveListItem()
        {
            Loaded += OnLoaded;
        }

        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            MaterialListView list = OwnerList;
            if (null != list)
            {
                list.OnContainerItemLoaded(this, e);
            }
        }

        protected override void OnMouseDoubleClick(MouseButtonEventArgs e)
        {
            base.OnMouseDoubleClick(e);
            MaterialListView list = OwnerList;
            if (null != list && MouseButton.Left == e.ChangedButton)
            {
                list.OnContainerItemMouseDoubleClicked(this, e);
            }
        }

        /// <summary>
        /// Two taps within the system double-click time and distance make a double tap.
        /// </summary>
        protected override void OnTouchDown(TouchEventArgs e)
        {
            base.OnTouchDown(e);
            Point point = e.GetTouchPoint(this).Position;
            int now = Environment.TickCount;
            bool isDoubleTap = 0 != m_LastTapTime
                && unchecked(now - m_LastTapTime) <= System.Windows.Forms.SystemInformation.DoubleClickTime
                && Math.Abs(point.X - m_LastTapPoint.X) <= SystemParameters.MinimumHorizontalDragDistance * 4
                && Math.Abs(point.Y - m_LastTapPoint.Y) <= SystemParameters.MinimumVerticalDragDistance * 4;
            m_LastTapTime = isDoubleTap ? 0 : now;
            m_LastTapPoint = point;
            MaterialListView list = OwnerList;
            if (isDoubleTap && null != list)
            {
                list.OnContainerItemMouseDoubleClicked(this, e);
            }
        }
    }
}
