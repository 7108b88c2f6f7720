/*
 * A WPF user control that exposes Left and Top as dependency properties with a default of 0.0.
 * Each change passes through a static callback, which wraps the old and new values in
 * RoutedPropertyChangedEventArgs and raises a bubbling routed event from the control, so ancestor
 * elements can react to movement. The control also keeps a flick direction for ILocation, which
 * starts at None.
 */
using System;
using System.Windows.Controls;
using System.Windows;

namespace Sony.PELVOVAN.VMC.FrameUI
{
    /// <summary>
    /// FlickableElement.xaml の相互作用ロジック
    /// </summary>
    public partial class FlickableElement : UserControl, ILocation, IDisposable
    {
        // Dependency Property
        public static readonly DependencyProperty LeftProperty = DependencyProperty.Register("Left", typeof(double), typeof(FlickableElement),
          new FrameworkPropertyMetadata(0.0, OnLeftValueChanged));

        /// <summary>
        /// Because this event is registered as Bubble, handlers attached on any ancestor receive it
        /// after the control raises it.
        /// </summary>
        public static readonly RoutedEvent LeftValueChangedEvent = EventManager.RegisterRoutedEvent("LeftValueChanged",
          RoutingStrategy.Bubble, typeof(RoutedPropertyChangedEventHandler<double>), typeof(FlickableElement));

        // Dependency Property
        public static readonly DependencyProperty TopProperty = DependencyProperty.Register("Top", typeof(double), typeof(FlickableElement),
          new FrameworkPropertyMetadata(0.0, OnTopValueChanged));

        public static readonly RoutedEvent TopValueChangedEvent = EventManager.RegisterRoutedEvent("TopValueChanged",
          RoutingStrategy.Bubble, typeof(RoutedPropertyChangedEventHandler<double>), typeof(FlickableElement));
        /// <summary>
        /// This is a plain field, not a dependency property, so setting Location raises no change
        /// event.
        /// </summary>
        FlickDirection _location = FlickDirection.None;

        public FlickableElement()
        {
            this.InitializeComponent();
        }

        #region Properties

        public double Left
        {
            get { return (double)GetValue(LeftProperty); }
            // WPF runs OnLeftValueChanged only when the effective value actually changes, so
            // setting 5.0 twice in a row raises the event once.
            set { SetValue(LeftProperty, value); }
        }

        public double Top
        {
            get { return (double)GetValue(TopProperty); }
            set { SetValue(TopProperty, value); }
        }

        #region "LeftValueChanged"/"TopValueChanged"

        private static void OnLeftValueChanged(DependencyObject obj, DependencyPropertyChangedEventArgs args)
        {
            FlickableElement control = (FlickableElement)obj;
            // For example, if Left goes from 0.0 to 12.5, OldValue is 0.0 and NewValue is 12.5,
            // and the args carry LeftValueChangedEvent as their routed event.
            RoutedPropertyChangedEventArgs<double> e = new RoutedPropertyChangedEventArgs<double>((double)args.OldValue, (double)args.NewValue, LeftValueChangedEvent);
            // The static callback hands off to the instance virtual so that subclasses can change
            // how the notification is raised.
            control.OnLeftValueChanged(e);
        }

        /// <summary>
        /// イベントを公開します
        /// </summary>
        public event RoutedPropertyChangedEventHandler<double> LeftValueChanged
        {
            add { AddHandler(LeftValueChangedEvent, value); }
            remove { RemoveHandler(LeftValueChangedEvent, value); }
        }

        /// <summary>
        /// LeftValueChangedイベント初期値の実装です
        /// </summary>
        /// <param name="args">RoutedPropertyChangedEventArgs</param>
        protected virtual void OnLeftValueChanged(RoutedPropertyChangedEventArgs<double> args)
        {
            // An override that skips the base call stops LeftValueChanged from reaching any
            // listener.
            RaiseEvent(args);
        }

        private static void OnTopValueChanged(DependencyObject obj, DependencyPropertyChangedEventArgs args)
        {
            FlickableElement control = (FlickableElement)obj;
            // This builds the same old/new pair as for Left, but tagged with TopValueChangedEvent
            // so the two events stay separate.
            RoutedPropertyChangedEventArgs<double> e = new RoutedPropertyChangedEventArgs<double>((double)args.OldValue, (double)args.NewValue, TopValueChangedEvent);
            control.OnTopValueChanged(e);
        }

        /// <summary>
        /// イベントを公開します
        /// </summary>
        public event RoutedPropertyChangedEventHandler<double> TopValueChanged
        {
            add { AddHandler(TopValueChangedEvent, value); }
            remove { RemoveHandler(TopValueChangedEvent, value); }
        }

        /// <summary>
        /// TopValueChangedイベント初期値の実装です
        /// </summary>
        /// <param name="args">RoutedPropertyChangedEventArgs</param>
        protected virtual void OnTopValueChanged(RoutedPropertyChangedEventArgs<double> args)
        {
            // An override that skips the base call stops TopValueChanged from reaching any
            // listener.
            RaiseEvent(args);
        }
        #endregion

        #endregion
        #region ILocation メンバ

        /// <summary>
        /// フリック方向を取得または設定します。
        /// </summary>
        public FlickDirection Location
        {
            get
            {
                return _location;
            }
            set
            {
                _location = value;
            }
        }

        #endregion

        #region IDisposable メンバ

        /// <summary>
        /// The control holds nothing to release, so Dispose does no work.
        /// </summary>
        public void Dispose()
        {
        }

        #endregion
    }
}
