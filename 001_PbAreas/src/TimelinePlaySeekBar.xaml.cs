/*
 * A WPF user control that wraps a Slider named SeekBar as a timeline seek bar and keeps it in step
 * with the control's size. When the slider resizes, its Maximum becomes its width minus the thumb
 * width, and the current value is rescaled so the thumb keeps its relative position. When the list
 * box resizes, every item in SACollection has its Duration replaced by its share of the list box
 * width. The normal and full-screen styles are read from resources in the constructor and swapped
 * by ChangeSeekBarStyle.
 */
using System.Windows;
using System.Windows.Controls;
using System.ComponentModel;
using PbCore;
using System.Windows.Input;


namespace PbAreas
{
    /// <summary>
    /// TimelinePlaySeekBar.xaml 的交互逻辑
    /// </summary>
    public partial class TimelinePlaySeekBar : UserControl, INotifyPropertyChanged
    {

        #region 更新属性事件句柄

        /// <summary>
        /// Raised by OnPropertyChanged for SACollection, RateShow and IsRateVisible, so bindings to
        /// these plain properties refresh.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        #endregion

        #region 全局变量
        /// <summary>
        /// Subtracted from the slider's actual width to give Maximum, so Value is measured in
        /// pixels the thumb can travel; a width of 525.5 gives a Maximum of 500.
        /// </summary>
        private const double THUMBWIDTH = 25.5;

        // 所有素材容器
        private SourceAdvanceCollection m_SACollection;

        /// <summary>
        /// Both styles are null if their resource key is missing or is not a Style, and then
        /// ChangeSeekBarStyle does nothing.
        /// </summary>
        private Style m_NormalStyle;
        private Style m_FullScreenStyle;
        #endregion

        #region 公开属性
        /// <summary>
        /// 所有素材容器
        /// </summary>
        public SourceAdvanceCollection SACollection
        {

            get { return m_SACollection; }
            set
            {
                m_SACollection = value;
                OnPropertyChanged("SACollection");
            }
        }

        /// <summary>
        /// 当前seekbar的指定值
        /// </summary>
        public double Value
        {
            get { return SeekBar.Value; }
            set
            {
                // Negative values are ignored without error; Slider itself keeps the value within
                // Minimum and Maximum.
                if (value >= 0)
                {
                    SeekBar.Value = value;

                }
            }
        }

        /// <summary>
        /// 返回Seekbar
        /// </summary>
        public System.Windows.Controls.Slider CurrentSlider
        {
            get { return SeekBar; }
        }



        /// <summary>
        /// 标尺线Dependency属性，控制线显示与不显示
        /// </summary>
        public static readonly DependencyProperty LineShowProperty =
            DependencyProperty.Register("LineShow",
                                        typeof(Visibility),
                                        typeof(TimelinePlaySeekBar),
                                        new UIPropertyMetadata(Visibility.Hidden,
                                                new PropertyChangedCallback(LineShowPropertyChangedCallback),
                                                new CoerceValueCallback(LineShowCoerceValueCallback)));

        /// <summary>
        /// 标尺线Dependency属性，控制线显示与不显示
        /// </summary>
        public Visibility LineShow
        {
            get { return ((Visibility)GetValue(LineShowProperty)); }
            set { SetValue(LineShowProperty, value); }
        }

        #region 私有Dependency回调属性
        /// <summary>
        /// LineShow对应的回调依赖属性
        /// </summary>
        /// <param name="d"></param>
        /// <param name="e"></param>
        private static void LineShowPropertyChangedCallback(DependencyObject d,
                                                            DependencyPropertyChangedEventArgs e)
        {
            // Writes the new value back through the wrapper; it equals the current value, so no
            // further change is raised.
            TimelinePlaySeekBar control = (TimelinePlaySeekBar)d;
            control.LineShow = (Visibility)e.NewValue;
        }

        /// <summary>
        /// LineShow回调依赖属性，在对应的依赖属性改变后调用的方法
        /// </summary>
        /// <param name="d"></param>
        /// <param name="value"></param>
        /// <returns></returns>
        private static object LineShowCoerceValueCallback(DependencyObject d, object value)
        {
            // Returns the value unchanged, so LineShow accepts any Visibility.
            return value;
        }
        #endregion

        /// <summary>
        /// RateShow关联的string型的字段
        /// </summary>
        private string rateShow = string.Empty;

        /// <summary>
        /// Starts as Collapsed, so the rate display is hidden until IsRateVisible is set.
        /// </summary>
        private Visibility isRateVisible = Visibility.Collapsed;

        /// <summary>
        /// 标尺线关联属性，绑定到RateShow
        /// </summary>
        public string RateShow
        {
            get
            {
                return this.rateShow;
            }
            set
            {
                this.rateShow = value;
                OnPropertyChanged("RateShow");
            }
        }

        /// <summary>
        /// 获取标尺线是否显示
        /// </summary>
        public Visibility IsRateVisible
        {
            get { return this.isRateVisible; }
            set
            {
                this.isRateVisible = value;
                this.OnPropertyChanged("IsRateVisible");
            }
        }


        #endregion

        #region 构造方法

        public TimelinePlaySeekBar()
        {
            this.InitializeComponent();

            m_NormalStyle = this.Resources["LocatorS"] as Style;
            m_FullScreenStyle = this.Resources["SeekbarFullScreenStyle"] as Style;
        }

        #endregion

        #region seekbar value改变事件、大小改变

        /// <summary>
        /// 响应seekbar值改变事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnValueChanged(object sender, RoutedEventArgs e)
        {
            // 临时存储当前位置，用于横竖屏切换保存当前状态
            this.SeekBar.Tag = SeekBar.Value;
        }

        /// <summary>
        /// seekbar大小改变时，相应val也要同步改变
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnSizeChanged(object sender, RoutedEventArgs e)
        {

            // 按照图示，滑块的宽度是25.5
            double newMaximum = SeekBar.ActualWidth - THUMBWIDTH;

            // A value or Maximum within 0.000001 of zero, or below it, resets the thumb to the
            // start; this also avoids dividing by a zero Maximum.
            if (SeekBar.Value - 0 < 0.000001 || SeekBar.Maximum - 0 < 0.000001)
            {
                SeekBar.Value = 0;
            }
            else
            {
                // Keeps the thumb at the same fraction of the track: a value of 100 with Maximum
                // 400 becomes 150 when the new Maximum is 600.
                SeekBar.Value = SeekBar.Value / SeekBar.Maximum * newMaximum;
            }

            // Maximum is updated only after the rescale, because the rescale needs the old Maximum
            // for its ratio.
            SeekBar.Maximum = newMaximum;
        }

        /// <summary>
        /// listbox大小改变时的事件处理句柄
        /// </summary>
        /// <param name="sender">触发事件的源</param>
        /// <param name="e"></param>
        private void OnListBoxSizeChanged(object sender, SizeChangedEventArgs e)
        {
            double totalTimelineLength = 0;
            var eventSender = sender as ListBox;

            // Nothing happens if no collection has been set or the sender is not a ListBox.
            if (this.m_SACollection == null || eventSender == null)
            {
                return;
            }

            //先得到总的长度
            foreach (var sa in this.m_SACollection)
            {
                totalTimelineLength += sa.Duration;
            }

            // Stops when there is no duration or no width, so the division below never has a zero
            // total.
            if (totalTimelineLength <= 0 || eventSender.ActualWidth <= 0)
            {
                return;
            }

            // 重新计算在listbox中素材的长度
            foreach (var sa in this.m_SACollection)
            {
                // Each duration becomes its proportional width. Durations 30 and 10 in an 800-wide
                // list box become 600 and 200. After this, Duration holds pixel widths, and a
                // later resize rescales those widths.
                sa.Duration = sa.Duration / totalTimelineLength * eventSender.ActualWidth;
            }

            //强制更新界面
            eventSender.InvalidateMeasure();
        }

        #endregion

        /// <summary>
        /// 切换两种不同显示模式下的ListBox样式
        /// </summary>
        /// <param name="style"></param>
        public void ChangeSeekBarStyle(SeekBarStyle style)
        {
            // Does nothing unless both styles were found in the constructor.
            if (m_NormalStyle == null || m_FullScreenStyle == null)
            {
                return;
            }

            // Any value other than Normal or FullScreen leaves the current style in place.
            switch (style)
            {
                case SeekBarStyle.Normal:
                    SeekBar.Style = m_NormalStyle;
                    break;
                case SeekBarStyle.FullScreen:
                    SeekBar.Style = m_FullScreenStyle;
                    break;
            }
        }

        private void SeekBar_TouchDown(object sender, TouchEventArgs e)
        {
            // Marking the touch as handled stops the routed touch-down event from bubbling on to
            // the control's ancestors.
            e.Handled = true;
        }
    }
}
