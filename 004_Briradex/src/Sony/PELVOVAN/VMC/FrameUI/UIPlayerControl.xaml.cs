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
        /// <summary>
        /// One shared timer hides the bar after 4 seconds; the hide animation stops it, so each
        /// showing hides only once.
        /// </summary>
        DispatcherTimer conbtn = new DispatcherTimer();//定时器
        public UIPlayerControl()
        {
            InitializeComponent();
            conbtn.Interval = TimeSpan.FromSeconds(4);//定时器时间设为4秒
            conbtn.Tick += new EventHandler(ControlBtnDisappear);//定时器定时完成代码
        }

        /// <summary>
        /// 控制按钮出现
        /// </summary>
        public void ControlBtnD()
        {
            // A height under 0.5 counts as hidden, so the bar slides open to 200 over one second
            // and the timer starts after that. If the bar is already open, the timer just
            // restarts.
            if (ControlBtn.Height < 0.5)
            {
                DoubleAnimation animall13 = new DoubleAnimation();
                animall13.BeginTime = new TimeSpan(0, 0, 0);
                animall13.From = 0;
                animall13.To = 200;
                animall13.Duration = TimeSpan.FromSeconds(1);
                Storyboard.SetTarget(animall13, ControlBtn);
                Storyboard.SetTargetProperty(animall13, new PropertyPath("Height"));
                Storyboard stBar1 = new Storyboard();
                stBar1.Children.Add(animall13);
                stBar1.Completed += new EventHandler(s_Completedb);
                stBar1.Begin();
            }
            else
            {
                conbtn.Start();//开启定时器
            }

        }
        //控制按钮消失
        private void ControlBtnDisappear(object sender, EventArgs e)
        {
            DoubleAnimation animall14 = new DoubleAnimation();
            animall14.BeginTime = new TimeSpan(0, 0, 0);
            // Starts from 200 whatever the current height is, so calling this while the bar is
            // half open makes it jump first.
            animall14.From = 200;
            animall14.To = 0;
            animall14.Duration = TimeSpan.FromSeconds(1);
            Storyboard.SetTarget(animall14, ControlBtn);
            Storyboard.SetTargetProperty(animall14, new PropertyPath("Height"));
            Storyboard stBar2 = new Storyboard();
            stBar2.Children.Add(animall14);
            stBar2.Completed += new EventHandler(s_Completed);
            stBar2.Begin();
        }

        /// <summary>
        /// 控制按钮消失动画完成后结束定时器
        /// </summary>
        void s_Completed(object sender, EventArgs e)
        {
            conbtn.Stop();
        }
        /// <summary>
        /// 控制按钮出现动画完成后开启定时器
        /// </summary>
        void s_Completedb(object sender, EventArgs e)
        {
            conbtn.Start();
        }
    }
}
