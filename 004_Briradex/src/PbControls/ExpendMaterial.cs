// The expand/close button on a video in the material tray. Close means the video is collapsed (a
// click expands it). The status follows the video in Tag (IAnimation.IsExtend), also when the tray
// expands or closes it by other means; with any other Tag it flips after the click handlers ran.
using System.ComponentModel;
using System.Windows;
using System.Windows.Media;
using System.Windows.Shapes;
using PbCore;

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

        protected override void OnPropertyChanged(DependencyPropertyChangedEventArgs e)
        {
            base.OnPropertyChanged(e);
            if (TagProperty != e.Property)
            {
                return;
            }
            INotifyPropertyChanged old = e.OldValue as INotifyPropertyChanged;
            if (null != old)
            {
                PropertyChangedEventManager.RemoveHandler(old, OnVideoPropertyChanged, "IsExtend");
            }
            INotifyPropertyChanged video = e.NewValue as INotifyPropertyChanged;
            if (null != video)
            {
                PropertyChangedEventManager.AddHandler(video, OnVideoPropertyChanged, "IsExtend");
            }
            ShowVideoState();
        }

        protected override void OnClick()
        {
            base.OnClick();
            if (Tag is IAnimation)
            {
                ShowVideoState();
            }
            else
            {
                ChangeStatus = ChangeStatus.Close == ChangeStatus ? ChangeStatus.Normal : ChangeStatus.Close;
            }
        }

        private void OnVideoPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            ShowVideoState();
        }

        private void ShowVideoState()
        {
            IAnimation video = Tag as IAnimation;
            if (null != video)
            {
                ChangeStatus = video.IsExtend ? ChangeStatus.Normal : ChangeStatus.Close;
            }
        }
    }
}
