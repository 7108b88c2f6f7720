/*
 * A WPF window that follows one touch device through a drag and turns it into paging events. Touch
 * down records the start point, the timestamp and the current OffsetH and OffsetV as a baseline,
 * then captures the device. Touch moves first decide whether the gesture is horizontal or vertical
 * once the finger passes a 40-unit threshold. After that, only horizontal moves update OffsetH and
 * raise TouchwindowTouchMoveEvent. Touch up compares the total horizontal travel and the average
 * speed against a quarter of ActualWidth and 1.75 per millisecond, raises a flick-next,
 * flick-previous or reset event, sets IsAnimation and clears the gesture state.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;

namespace PreviewControls
{
    /// <summary>
    /// 用于触摸屏操作的子窗口，该窗口可以接受手指触摸滑动事件
    /// 使用时需注册几个滑动（FlickToNex，FlickToPrevious）的事件
    /// </summary>
    public partial class TouchWindow : Window, System.ComponentModel.INotifyPropertyChanged, IDisposable
    {
        #region INotifyPropertyChanged
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Passing the property name lets bindings re-read that one property; nothing happens when
        /// there are no subscribers.
        /// </summary>
        protected virtual void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {
                this.PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
            }
        }
        #endregion

        #region Bind Vars
        public double distance;
        /// <summary>
        /// 窗口宽
        /// </summary>
        private double m_windowwidth=0;
        /// <summary>
        /// Like the other notifying setters here, this raises PropertyChanged on every assignment,
        /// even when the value is unchanged.
        /// </summary>
        public double WindowWidth
        {
            get { return m_windowwidth; }
            set {
                m_windowwidth = value;
                OnPropertyChanged("WindowWidth");
            }
        }

        /// <summary>
        /// 窗口高
        /// </summary>
        private double m_windowheight = 0;
        public double WindowHeight
        {
            get { return m_windowheight; }
            set
            {
                m_windowheight = value;
                OnPropertyChanged("WindowHeight");
            }
        }

        /// <summary>
        /// 左坐标位置
        /// </summary>
        private double m_leftposition = 0;
        public double LeftPosition
        {
            get { return m_leftposition; }
            set
            {
                m_leftposition= value;
                OnPropertyChanged("LeftPosition");
            }
        }

        /// <summary>
        /// 上坐标位置
        /// </summary>
        private double m_topposition = 0;
        public double TopPosition
        {
            get { return m_topposition; }
            set
            {
                m_topposition = value;
                OnPropertyChanged("TopPosition");
            }
        }

        /// <summary>
        /// 坐标位置
        /// </summary>
        private Point m_position = new Point(0, 0);
        public Point Position
        {
            get { return m_position; }
            set
            {
                m_position = value;
                OnPropertyChanged("Position");
            }
        }

        /// <summary>
        /// 是否在动画
        /// </summary>
        private bool m_IsAnimation = false;
        /// <summary>
        /// No change notification is raised. While this is true, OnTouchDown and OnTouchMove
        /// swallow input and OnTouchUp only clears the gesture state, so it must be cleared through
        /// ReSet or the setter before the next gesture can start.
        /// </summary>
        public bool IsAnimation
        {
            get { return m_IsAnimation; }
            set
            {
                m_IsAnimation = value;
            }
        }
        /// <summary>
        /// OnTouchUp calls this at the start of every horizontal release, before it raises the
        /// flick or reset event.
        /// </summary>
        public void Set()
        {
            m_IsAnimation = true;
        }
        public void ReSet()
        {
            m_IsAnimation = false;
        }

        /// <summary>
        ///滑动的距离 
        /// </summary>
        private double m_distance = 0; 
        public double Distance
        {
            get { return m_distance; }
            set
            {
                m_distance = value;
            }
        }

        /// <summary>
        /// 水平偏移量
        /// </summary>
        private double m_OffsetH = 0; 
        /// <summary>
        /// Horizontal content offset, without notification. OnTouchDown copies it into baseOffX,
        /// and horizontal moves overwrite it with baseOffX plus the finger's travel from basePoint.
        /// </summary>
        public double OffsetH
        {
            get { return m_OffsetH; }
            set
            {
                m_OffsetH = value;
            }
        }
        
        /// <summary>
        /// 垂直偏移量
        /// </summary>
        private double m_OffsetV = 0; 
        /// <summary>
        /// Only read, into baseOffY, at touch down.
        /// </summary>
        public double OffsetV
        {
            get { return m_OffsetV; }
            set
            {
                m_OffsetV = value;
            }
        }

        private System.Windows.Media.ImageSource m_ImageSource = null; 
        /// <summary>
        /// 图片源
        /// </summary>
        public System.Windows.Media.ImageSource ImageSource
        {
            get { return m_ImageSource; }
            set
            {
                m_ImageSource = value;
                OnPropertyChanged("ImageSource");
            }
        }

        private bool m_IsImgShow = false;

        /// <summary>
        /// 是否显示图片
        /// </summary>
        public bool IsImgShow
        {
            get { return m_IsImgShow; }
            set
            {
                m_IsImgShow = value;
                OnPropertyChanged("IsImgShow");
            }
        }
        #endregion

        #region Constructor
        /// <summary>
        /// 构造函数
        /// </summary>
        public TouchWindow()
            : base()
        {
            InitializeComponent();
        }

        /// <summary>
        /// 设置窗口大小
        /// </summary>
        /// <param name="point">x：窗口宽，y：窗口高</param>
        public void SetTouchWindowSize(Point point)
        {
            // The size is applied only when both values are positive; a zero or negative component
            // leaves the current size unchanged.
            if (point.X > 0 && point.Y >0)
            {
                this.touchwindow.Width = point.X;
                this.touchwindow.Height = point.Y;
            }           
        }

        /// <summary>
        /// 设置窗口位置
        /// </summary>
        /// <param name="point">x：窗口相对屏幕左上的x坐标，y：窗口相对屏幕左上的y坐标</param>
        public void SetTouchWindowPosition(Point point)
        {
            // Unlike the size, the position is applied without checks, so negative coordinates are
            // accepted.
            this.touchwindow.Left = point.X;
            this.touchwindow.Top = point.Y;          
        }
        #endregion

        #region event handle
        /// <summary>
        /// 当手指触摸到屏幕，并滑动时，移动事件
        /// </summary>
        public delegate void TouchMoveDelegate(double baseOffset, double curOffset);
        /// <summary>
        /// The handler receives the offset from touch down and the new OffsetH. For example, with
        /// baseOffX 0, dragging 120 left gives (0, -120).
        /// </summary>
        public event TouchMoveDelegate TouchwindowTouchMoveEvent;
        private void RaiseTouchMoveEvent(double baseOffset, double curOffset)
        {
            if (this.TouchwindowTouchMoveEvent != null)
            {
                this.TouchwindowTouchMoveEvent(baseOffset, curOffset);
            }
        }

        /// <summary>
        /// 滑动到下一页事件
        /// </summary>
        public delegate void FlickToNextDelegate(double baseOffset);
        /// <summary>
        /// This is raised on a horizontal release that goes left beyond a quarter of the width or
        /// faster than highSpeed, and only while CanNextTo allows it.
        /// </summary>
        public event FlickToNextDelegate FlickToNexEvent;
        private void RaiseFlickToNextEvent(double baseOffset)
        {
            if (this.FlickToNexEvent != null)
            {
                this.FlickToNexEvent(baseOffset);
            }
        }

        /// <summary>
        /// 滑动到上一页事件
        /// </summary>
        public delegate void FlickToPreviousDelegate(double baseOffset);
        /// <summary>
        /// The mirror of FlickToNexEvent, for a rightward drag or a fast rightward release.
        /// </summary>
        public event FlickToPreviousDelegate FlickToPreviousEvent;
        private void RaiseFlickToPreviousEvent(double baseOffset)
        {
            if (this.FlickToPreviousEvent != null)
            {
                this.FlickToPreviousEvent(baseOffset);
            }
        }

        /// <summary>
        /// This is raised when a horizontal release is too short and too slow to flick, or when the
        /// chosen direction is not allowed. The handler gets the touch-down offset so the content
        /// can go back to it.
        /// </summary>
        public delegate void ResetCurrentDelegate(double baseOffset, bool useAnimation);
        public event ResetCurrentDelegate ResetCurrentEvent;
        private void RaiseResetCurrentEvent(double baseOffset, bool useAnimation)
        {
            if (this.ResetCurrentEvent != null)
            {
                this.ResetCurrentEvent(baseOffX, useAnimation);
            }
        }

        /// <summary>
        /// This is raised on release when no direction was decided (a tap or a small wobble), when
        /// the gesture was vertical, or when the release comes while IsAnimation is set.
        /// </summary>
        public delegate void NoMoveDelegate();
        public event NoMoveDelegate NoMoveEvent;
        private void RaiseNoMoveEvent()
        {
            if (this.NoMoveEvent != null)
            {
                this.NoMoveEvent();
            }
        }

        public delegate void MouseUpDelegate();
        /// <summary>
        /// The mouse-up handler raises this and marks the event handled, so it does not route
        /// further.
        /// </summary>
        public event MouseUpDelegate TouchWindowMouseUpEvent;
        private void RaiseMouseUpEvent()
        {
            if (this.TouchWindowMouseUpEvent != null)
            {
                this.TouchWindowMouseUpEvent();
            }
        }
        #endregion

        #region touch event or normal event
        /// <summary>
        /// 事件类型标识
        /// </summary>
        private bool? isMoveHori = null;
        /// <summary>
        /// The finger that owns the current gesture; other devices are ignored until it lifts.
        /// Together with isMoveHori (null until a direction is decided), it marks whether a gesture
        /// is in progress.
        /// </summary>
        private TouchDevice touchDevice = null;
        private double baseOffX = 0;
        private double baseOffY = 0;
        /// <summary>
        /// The touch-down Timestamp in milliseconds; release time minus this gives the duration
        /// used for the average speed.
        /// </summary>
        private int baseTimeTick = 0;
        /// <summary>
        /// 触摸滑动的高速，为每毫秒滑动的距离。注意单位
        /// </summary>
        private double highSpeed = 1.75;
        /// <summary>
        /// 滑动翻页需要滑动屏幕宽度的倍数
        /// </summary>
        private double offsetToFlick = 0.25;
        /// <summary>
        /// 偏移到多少以后才开始滑动
        /// </summary>
        private double offsetToBeginFlick = 40;
        /// <summary>
        /// The point where the finger went down. Both curDval during moves and offsetVal at release
        /// measure from it.
        /// </summary>
        private Point basePoint;
        /// <summary>
        /// The last accepted finger position. At first it equals basePoint, so direction detection
        /// measures the whole travel; later, each horizontal move resets it, making curOffX a
        /// per-event delta.
        /// </summary>
        private double offValueX;
        private double offValueY;
        /// <summary>
        /// 触摸屏按下事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnTouchDown(object sender, TouchEventArgs e)
        {
            // This blocks a new gesture while the previous flick's animation is running.
            if (m_IsAnimation)
            {
                e.Handled = true;
                return;
            }
            // A gesture is already in progress (for example a second finger), so this touch is
            // ignored.
            if (isMoveHori != null)
            {
                e.Handled = true;
                return;
            }
            TouchPoint point = e.GetTouchPoint(this);
            this.basePoint = point.Position;
            this.touchDevice = e.TouchDevice;
            this.baseTimeTick = e.Timestamp;
            this.offValueX = this.basePoint.X;
            this.offValueY = this.basePoint.Y;
            this.isMoveHori = null;
            this.baseOffX = this.OffsetH;
            this.baseOffY = this.OffsetV;
            // Capturing the device makes later move and up events for this finger reach this
            // window even outside its bounds.
            touchDevice.Capture(this);
        }

        private void OnTouchEnter(object sender, TouchEventArgs e)
        {

        }

        private void OnMouseUpTouchwindow(object sender, MouseButtonEventArgs e)
        {
            RaiseMouseUpEvent();
            e.Handled = true;
        }

        /// <summary>
        /// 当屏幕触摸滑动事件移动时，执行的代码
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnTouchMove(object sender, TouchEventArgs e)
        {
            if (touchDevice == null)
            {
                return;
            }
            if (e.TouchDevice != this.touchDevice)
            {
                return;
            }
            if (m_IsAnimation)
            {
                e.Handled = true;
                return;
            }
            // Each horizontal move accepted below writes into OffsetH, so this handler is what
            // drags the content along with the finger.
            TouchPoint point = e.GetTouchPoint(this.Parent as IInputElement);
            double curOffX = point.Position.X - this.offValueX;
            double curOffY = point.Position.Y - this.offValueY;
            #region 获取类型
            // Example: a finger 30 right and 50 down. The 30 is within 40 but the 50 is not, so a
            // direction is decided, and because 30 < 50 it is vertical. The method returns without
            // moving anything, so the move that crosses the threshold only classifies the gesture.
            if (this.isMoveHori == null)
            {
                if (Math.Abs(curOffX) <= this.offsetToBeginFlick && Math.Abs(curOffY) <= this.offsetToBeginFlick)
                {
                    return;
                }
                else
                {
                    // A tie counts as horizontal.
                    if (Math.Abs(curOffX) >= Math.Abs(curOffY))
                    {
                        this.isMoveHori = true;
                    }
                    else
                    {
                        this.isMoveHori = false;
                    }
                    return;
                }
            }
            #endregion

            // The total travel along the chosen axis since touch down, not the per-event delta.
            double curDval;
            if (this.isMoveHori.Value)
            {
                curDval = point.Position.X - this.basePoint.X;
            }
            else
            {
                curDval = point.Position.Y - this.basePoint.Y;
            }
            if (isMoveHori.Value)//如果是横向滑动
            {
                // A negative curOffX means the finger moved left since the last accepted point.
                // CanPreviousTo and CanNextTo both return true, so every horizontal move is
                // applied; the curDval tests only matter if they return false.
                if (curOffX < 0)
                {
                    if (CanPreviousTo() || curDval >= this.baseOffX - this.OffsetH)
                    {
                        // Example: with baseOffX -800, touch down at x=500 and the finger now at
                        // x=380, OffsetH becomes -800 + 380 - 500 = -920.
                        this.OffsetH = this.baseOffX + point.Position.X - this.basePoint.X;
                        offValueX = point.Position.X;
                        offValueY = point.Position.Y;
                        RaiseTouchMoveEvent(this.baseOffX, this.OffsetH);
                    }
                }
                else
                {
                    if (CanNextTo() || curDval <= this.baseOffX - this.OffsetH)
                    {
                        this.OffsetH = this.baseOffX + point.Position.X - this.basePoint.X;
                        offValueX = point.Position.X;
                        offValueY = point.Position.Y;

                        RaiseTouchMoveEvent(this.baseOffX, this.OffsetH);
                    }
                }
            }
        }

        private void OnTouchUp(object sender, TouchEventArgs e)
        {
            if (touchDevice == null)
            {
                return;
            }
            if (e.TouchDevice != this.touchDevice)
            {
                return;
            }
            // The capture is released first, so none of the early returns below leaves the device
            // captured.
            if (this.touchDevice.Captured == this)
            {
                this.ReleaseTouchCapture(this.touchDevice);
            }

            // A release during animation ends the gesture without any flick decision.
            if (m_IsAnimation)
            {
                RaiseNoMoveEvent();
                isMoveHori = null;
                this.baseTimeTick = 0;
                touchDevice = null;
                e.Handled = true;
                return;
            }
            if (this.isMoveHori == null)
            {
                RaiseNoMoveEvent();
                return;
            }
            int tick = e.Timestamp;
            TouchPoint point = e.GetTouchPoint(this.Parent as IInputElement);
            if (isMoveHori.Value)//如果是横向滑动
            {
                Set();
                double offsetVal = point.Position.X - this.basePoint.X;
                // This is the average speed over the whole gesture. Example: 300 units in 150 ms
                // gives 2, which is above 1.75, so it is a flick. If both timestamps are equal,
                // the double division gives ±Infinity, or NaN when the offset is also 0; NaN fails
                // every comparison and so falls through to the reset.
                double speed = offsetVal / (tick - this.baseTimeTick);
                // With ActualWidth 800, the distance threshold is 200. A 250-unit drag to the
                // right flicks to previous even when it is slow.
                if (offsetVal > this.ActualWidth * offsetToFlick
                    || speed > highSpeed)
                {
                    if (CanPreviousTo())
                    {
                        RaiseFlickToPreviousEvent(this.baseOffX);
                    }
                    else
                    {
                        RaiseResetCurrentEvent(this.baseOffX, true);
                    }
                }
                else if (offsetVal <= -this.ActualWidth * offsetToFlick
                    || speed < -highSpeed)
                {
                    if (CanNextTo())
                    {
                        RaiseFlickToNextEvent(this.baseOffX);
                    }
                    else
                    {
                        RaiseResetCurrentEvent(this.baseOffX, true);
                    }
                }
                else
                {
                    RaiseResetCurrentEvent(this.baseOffX, true);
                }
            }
            else
            {
                RaiseNoMoveEvent();
            }
            // Clearing these lets OnTouchDown accept the next finger.
            isMoveHori = null;
            this.baseTimeTick = 0;
            touchDevice = null;
        }
        #endregion
        
        /// <summary>
        ///  是否能到previous选项
        /// </summary>
        /// <returns></returns>
        private bool  CanPreviousTo()
        {
            // Always permits moving to the previous item.
            return true;
        }

        /// <summary>
        ///  是否能到next选项
        /// </summary>
        /// <returns></returns>
        private bool CanNextTo()
        {
            // Always permits moving to the next item.
            return true;
        }

        /// <summary>
        /// 清除数据绑定
        /// </summary>
        public void clearAllDataBinding()
        {
            // This clears every binding on the touchwindow element, so property changes made
            // afterwards no longer reach it.
            BindingOperations.ClearAllBindings(touchwindow);
        }

        public void Dispose()
        {
          
        }

        /// <summary>
        /// Bindings are dropped when the window unloads, so the bound properties stop driving the
        /// element after that point.
        /// </summary>
        private void OnUnloadedTouchwindow(object sender, RoutedEventArgs e)
        {
            clearAllDataBinding();
        }
    }
}
