// The music list of the BGM page: tiles in a VirtualizingWrapPanel, one ActiveListItem per music,
// single selection that stays in view.
using System.Windows;
using System.Windows.Controls;
using PbControls;

namespace Briradex.PoolBar.Controls
{
    public class BgmListView : ListView
    {
        public BgmListView()
        {
            SelectionMode = SelectionMode.Single;
        }

        protected override DependencyObject GetContainerForItemOverride()
        {
            return new ActiveListItem();
        }

        protected override bool IsItemItsOwnContainerOverride(object item)
        {
            return item is ActiveListItem;
        }

        protected override void OnSelectionChanged(SelectionChangedEventArgs e)
        {
            base.OnSelectionChanged(e);
            if (null != SelectedItem)
            {
                ScrollIntoView(SelectedItem);
            }
        }
    }
}
