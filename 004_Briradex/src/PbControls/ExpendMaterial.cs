// The expand/close button on a video in the material tray. Close means the video is collapsed (a
// click expands it); the status flips after the click handlers ran.
using System.Windows.Media;
using System.Windows.Shapes;

namespace PbControls
{
    public class ExpendMaterial : ChangeButtonBase
    {
        public ExpendMaterial()
        {
            NormalContent = new Path { Data = Geometry.Parse("M0,4 H10 V6 H0 Z"), Fill = Brushes.White };
            CloseContent = new Path { Data = Geometry.Parse("M0,4 H4 V0 H6 V4 H10 V6 H6 V10 H4 V6 H0 Z"), Fill = Brushes.White };
            ChangeStatus = ChangeStatus.Close;
            Content = CloseContent;
        }

        protected override void OnClick()
        {
            base.OnClick();
            ChangeStatus = ChangeStatus.Close == ChangeStatus ? ChangeStatus.Normal : ChangeStatus.Close;
        }
    }
}
