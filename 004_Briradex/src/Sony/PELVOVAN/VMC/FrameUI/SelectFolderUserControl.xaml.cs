/*
 * Shows a folder title and lets the user pick a folder with the Windows Forms folder dialog.
 * FolderChange is raised with the chosen path only when the dialog returns OK.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Forms;
using System.Text;
using PbResource;
using System.Globalization;

namespace Sony.PELVOVAN.VMC.FrameUI
{
    /// <summary>
    /// Interaction logic for SelectFolderUserControl.xaml
    /// </summary>
    public partial class SelectFolderUserControl : System.Windows.Controls.UserControl
    {
        public SelectFolderUserControl()
        {
            InitializeComponent();
        }

        private void SelectFolder_onClick(object sender, RoutedEventArgs e)
        {
            // The dialog opens on the current StrPath. Any exception from it or from a
            // FolderChange handler is swallowed, so the click then has no further effect.
            try
            {
                FolderBrowserDialog openFolder = new FolderBrowserDialog();
                openFolder.ShowNewFolderButton = false;
                openFolder.SelectedPath = StrPath;
                if (DialogResult.OK == openFolder.ShowDialog())
                {
                    StrPath = openFolder.SelectedPath;
                    if (FolderChange != null)
                        FolderChange(StrPath);
                }
            }
            catch { }
        }

        private string stringValue = string.Empty;
        private string strPath = string.Empty;

        /// <summary>
        /// Title
        /// </summary>
        public string StringValue
        {
            // The getter wraps the stored name in a localized format string, while the setter
            // stores and displays the raw name, so reading the value back does not return what was
            // set.
            get
            {
                return string.Format(CultureInfo.CurrentUICulture, StringLoader.GlobalStringLoader.GetString("M_BGM_STR_7_2"), stringValue);
            }
            set
            {
                stringValue = value;
                this.FolderName.Text = stringValue;
            }
        }

        public string StrPath
        {
            get
            {
                return strPath;
            }
            set
            {
                strPath = value;
                // Only the last path segment is shown, e.g. C:\Photos\Trip gives Trip. The blank
                // test below reads the formatted getter, and when that is blank the whole path is
                // shown instead.
                this.StringValue = strPath.Substring(strPath.LastIndexOf('\\') + 1);
                if (string.IsNullOrWhiteSpace(this.StringValue))
                {
                    this.StringValue = strPath;
                }
            }
        }

        public delegate void FolderChangeDelegate(string str);

        public event FolderChangeDelegate FolderChange;
        private void OnLoaded(object sender, RoutedEventArgs e)
        {
        }
    }
}
