// A menu item that is checked as one of a group: the SingleSelectedMenuItems under the same parent
// menu form the group, and setting IsGroupChecked on one clears it on the others.
using System.Windows;
using System.Windows.Controls;

namespace PbControls
{
    public class SingleSelectedMenuItem : MenuItem
    {
        public static readonly DependencyProperty IsGroupCheckedProperty =
            DependencyProperty.Register("IsGroupChecked", typeof(bool), typeof(SingleSelectedMenuItem),
            new FrameworkPropertyMetadata(false, OnIsGroupCheckedChanged));

        public bool IsGroupChecked
        {
            get { return (bool)GetValue(IsGroupCheckedProperty); }
            set { SetValue(IsGroupCheckedProperty, value); }
        }

        private static void OnIsGroupCheckedChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            SingleSelectedMenuItem item = (SingleSelectedMenuItem)d;
            bool isChecked = (bool)e.NewValue;
            item.IsChecked = isChecked;
            if (!isChecked)
            {
                return;
            }
            ItemsControl parent = ItemsControl.ItemsControlFromItemContainer(item) ?? (item.Parent as ItemsControl);
            if (null == parent)
            {
                return;
            }
            foreach (object sibling in parent.Items)
            {
                SingleSelectedMenuItem other = sibling as SingleSelectedMenuItem;
                if (null != other && !ReferenceEquals(other, item))
                {
                    other.IsGroupChecked = false;
                }
            }
        }
    }
}
