// The context menu of a file in the add-material folder view: add the selected files to the
// material tray, or preview the file.
using System.Windows;
using System.Windows.Controls;

namespace PbCore
{
    public class FolderMaterialContextMenu : ContextMenu
    {
        public event RoutedEventHandler ForContent;
        public event RoutedEventHandler ForPreview;

        public FolderMaterialContextMenu()
        {
            MenuItem addMenu = new MenuItem();
            addMenu.Header = "Add";
            addMenu.Click += OnAddClick;
            MenuItem previewMenu = new MenuItem();
            previewMenu.Header = "Preview";
            previewMenu.Click += OnPreviewClick;
            Items.Add(addMenu);
            Items.Add(previewMenu);
        }

        private void OnAddClick(object sender, RoutedEventArgs e)
        {
            if (null != ForContent)
            {
                ForContent(this, e);
            }
        }

        private void OnPreviewClick(object sender, RoutedEventArgs e)
        {
            if (null != ForPreview)
            {
                ForPreview(this, e);
            }
        }
    }
}
