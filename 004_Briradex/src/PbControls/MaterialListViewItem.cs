// An item container of a MaterialListView. It tells its list when the left button (or a finger)
// goes down on it, so the list knows a drag may start from an item.
using System.Windows.Controls;
using System.Windows.Input;

namespace PbControls
{
    public class MaterialListViewItem : ListViewItem
    {
        /// <summary>
        /// The material shown by this container.
        /// </summary>
        public object DataItem
        {
            get { return DataContext; }
        }

        protected MaterialListView OwnerList
        {
            get { return ItemsControl.ItemsControlFromItemContainer(this) as MaterialListView; }
        }

        protected override void OnPreviewMouseLeftButtonDown(MouseButtonEventArgs e)
        {
            MaterialListView list = OwnerList;
            if (null != list)
            {
                list.IsItemClicked = true;
            }
            base.OnPreviewMouseLeftButtonDown(e);
        }

        protected override void OnPreviewTouchDown(TouchEventArgs e)
        {
            MaterialListView list = OwnerList;
            if (null != list)
            {
                list.IsItemClicked = true;
                list.TouchSelectedItem = this;
            }
            base.OnPreviewTouchDown(e);
        }
    }
}
