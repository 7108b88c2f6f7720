// The template list: a list that scrolls so the selected template is always in view.
using System;
using System.Windows.Controls;
using System.Windows.Input;

namespace PbControls
{
    public class TemplateListView : ListView
    {
        /// <summary>
        /// A double click on a template of the list.
        /// </summary>
        public event EventHandler ListViewDoubleClick;

        protected override void OnMouseDoubleClick(MouseButtonEventArgs e)
        {
            base.OnMouseDoubleClick(e);
            if (null != ListViewDoubleClick && null != SelectedItem)
            {
                ListViewDoubleClick(this, EventArgs.Empty);
            }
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
