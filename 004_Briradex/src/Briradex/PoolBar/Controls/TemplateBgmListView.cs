// The music list on the template page: single selection that stays in view.
using System.Windows.Controls;

namespace Briradex.PoolBar.Controls
{
    public class TemplateBgmListView : ListView
    {
        public TemplateBgmListView()
        {
            SelectionMode = SelectionMode.Single;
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
