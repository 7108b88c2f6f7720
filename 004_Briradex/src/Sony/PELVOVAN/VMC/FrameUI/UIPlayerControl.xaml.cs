/*
 * Slides a control-button panel open and closed by animating ControlBtn's Height between 0 and 200
 * over one second, then hides it again after four seconds. ControlBtnD shows the panel when it is
 * collapsed, or starts the hide timer when it is already shown. The timer's tick plays the hide
 * animation, and the end of that animation stops the timer.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using System.Windows.Threading;

namespace Sony.PELVOVAN.VMC.FrameUI
{
    /// <summary>
    /// Interaction logic for UIPlayerControl.xaml
    /// </summary>
    public partial class UIPlayerControl : UserControl
    {
        DispatcherTimer hideTimer = new DispatcherTimer();//定时器
        public UIPlayerControl()
        {
            InitializeComponent();
            hideTimer.Interval = TimeSpan.FromSeconds(4);//定时器时间设为4秒
            hideTimer.Tick += new EventHandler(ControlBtnDisappear);//定时器定时完成代码
        }

        /// <summary>
        /// 控制按钮出现
        /// </summary>
        public void ControlBtnD()
        {
            // A height under half a unit counts as hidden, so a panel that the hide animation left
            // at or near 0 is shown again.
            if (ControlBtn.Height < 0.5)
            {
                DoubleAnimation showAnimation = new DoubleAnimation();
                showAnimation.BeginTime = new TimeSpan(0, 0, 0);
                showAnimation.From = 0;
                showAnimation.To = 200;
                showAnimation.Duration = TimeSpan.FromSeconds(1);
                Storyboard.SetTarget(showAnimation, ControlBtn);
                Storyboard.SetTargetProperty(showAnimation, new PropertyPath("Height"));
                Storyboard stBar1 = new Storyboard();
                stBar1.Children.Add(showAnimation);
                stBar1.Completed += new EventHandler(OnShowCompleted);
                stBar1.Begin();
            }
            else
            {
                hideTimer.Start();//开启定时器
            }

        }
        //控制按钮消失
        private void ControlBtnDisappear(object sender, EventArgs e)
        {
            DoubleAnimation hideAnimation = new DoubleAnimation();
            hideAnimation.BeginTime = new TimeSpan(0, 0, 0);
            hideAnimation.From = 200;
            hideAnimation.To = 0;
            hideAnimation.Duration = TimeSpan.FromSeconds(1);
            Storyboard.SetTarget(hideAnimation, ControlBtn);
            Storyboard.SetTargetProperty(hideAnimation, new PropertyPath("Height"));
            Storyboard stBar2 = new Storyboard();
            stBar2.Children.Add(hideAnimation);
            stBar2.Completed += new EventHandler(s_Completed);
            stBar2.Begin();
        }

        /// <summary>
        /// 控制按钮消失动画完成后结束定时器
        /// </summary>
        void s_Completed(object sender, EventArgs e)
        {
            hideTimer.Stop();
        }
        /// <summary>
        /// 控制按钮出现动画完成后开启定时器
        /// </summary>
        void OnShowCompleted(object sender, EventArgs e)
        {
            // Timing example: the show animation ends at 1 s, the timer ticks at 5 s, and the hide
            // animation ends at 6 s and stops the timer before its next tick at 9 s.
            hideTimer.Start();
        }
    }
}
