// The folder side of the add-material overlay: the folder chosen (at first the last one chosen,
// else My Pictures), the sort order, and the files of the folder in a FolderView to pick from.
using System;
using System.IO;
using System.Windows.Controls;

namespace Briradex.PoolBar.Area.Material
{
    public partial class FolderArea : UserControl
    {
        /// <summary>
        /// The folder last shown, so the overlay opens there again.
        /// </summary>
        private static string s_LastFolder;

        public FolderArea()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Shows the files of the start folder.
        /// </summary>
        public void PrepareData()
        {
            string folder = s_LastFolder;
            if (string.IsNullOrEmpty(folder) || !Directory.Exists(folder))
            {
                folder = Environment.GetFolderPath(Environment.SpecialFolder.MyPictures);
            }
            if (0 > SortComboBox.SelectedIndex)
            {
                SortComboBox.SelectedIndex = 0;
            }
            FolderSelectCtrl.StrPath = folder;
            OnFolderChange(folder);
        }

        private void OnFolderChange(string path)
        {
            if (string.IsNullOrEmpty(path) || !Directory.Exists(path))
            {
                return;
            }
            s_LastFolder = path;
            FolderView.OnSelectedFolderChanged(path);
        }

        private void OnSortChanged(object sender, SelectionChangedEventArgs e)
        {
            if (1 == SortComboBox.SelectedIndex)
            {
                FolderView.SortByTakenDate();
            }
            else
            {
                FolderView.SortByFileName();
            }
        }
    }
}
