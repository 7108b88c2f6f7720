// The template list: a list that scrolls so the selected template is always in view.
using System.Windows.Controls;

namespace PbControls
{
    public class TemplateListView : ListView
    {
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
