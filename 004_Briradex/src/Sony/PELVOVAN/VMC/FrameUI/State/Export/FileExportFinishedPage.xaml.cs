using System.Windows.Controls;
using PbResource;

namespace Sony.PELVOVAN.VMC.FrameUI.State.Export
{
    /// <summary>
    /// Shown by FileExportProgressDlg once the render wrote the movie.
    /// </summary>
    public partial class FileExportFinishedPage : Page
    {
        public FileExportFinishedPage()
        {
            InitializeComponent();
            statictext.Text = StringLoader.GlobalStringLoader.GetString("D_PRGF_STR_10");
        }
    }
}
