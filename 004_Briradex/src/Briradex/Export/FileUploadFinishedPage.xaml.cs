using System;
using System.Diagnostics;
using System.Windows.Controls;
using System.Windows.Navigation;
using PbResource;

namespace Briradex.Export
{
    /// <summary>
    /// The last page of FileUploadProgressDlg: the address the service gave the movie, opened in
    /// the browser when clicked.
    /// </summary>
    public partial class FileUploadFinishedPage : Page
    {
        public FileUploadFinishedPage(string uploadFileUrl)
        {
            InitializeComponent();
            statictext.Text = StringLoader.GlobalStringLoader.GetString("D_PRGF_STR_14");
            txtUrl.Text = uploadFileUrl;
            lnkUrl.NavigateUri = new Uri(uploadFileUrl);
        }

        private void OnRequestNavigate(object sender, RequestNavigateEventArgs e)
        {
            // The browser opens the address; the dialog's frame stays on this page.
            Process.Start(new ProcessStartInfo(e.Uri.AbsoluteUri) { UseShellExecute = true });
            e.Handled = true;
        }
    }
}
