// The template list: a row of templates in a paging VmcScrollViewer (the template area looks it up
// to page by category) that scrolls so the selected template is always in view.
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Briradex.PoolBar.FrameUI.CustomControls;

namespace PbControls
{
    public class TemplateListView : ListView
    {
        /// <summary>
        /// A double click on a template of the list.
        /// </summary>
        public event EventHandler ListViewDoubleClick;

        public TemplateListView()
        {
            FrameworkElementFactory viewer = new FrameworkElementFactory(typeof(VmcScrollViewer));
            viewer.SetValue(ScrollViewer.HorizontalScrollBarVisibilityProperty, ScrollBarVisibility.Auto);
            viewer.SetValue(ScrollViewer.VerticalScrollBarVisibilityProperty, ScrollBarVisibility.Disabled);
            viewer.AppendChild(new FrameworkElementFactory(typeof(ItemsPresenter)));
            ControlTemplate template = new ControlTemplate(typeof(TemplateListView));
            template.VisualTree = viewer;
            Template = template;
            FrameworkElementFactory panel = new FrameworkElementFactory(typeof(StackPanel));
            panel.SetValue(StackPanel.OrientationProperty, Orientation.Horizontal);
            ItemsPanel = new ItemsPanelTemplate(panel);
        }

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
