/*
 * A WPF user control that groups playback buttons (play, pause, a combined play/pause, rewind,
 * fast-forward and a frame-step pair) with two rotate buttons, and turns button actions into
 * bubbling routed events that the hosting window must handle. Its state comes from the PlayStatus
 * and IsStillPicture dependency properties and from the IsVedio flag that IsStillPicture drives.
 * The IsVedio setter and ChangePlayStatus decide whether the frame-step buttons are enabled, and
 * the IsVedio setter reruns SetButtonVisibility. IsLeftTray and IsMaterialRemove are plain fields
 * that only SetButtonVisibility reads, so they take effect on the next IsVedio assignment. Most
 * click handlers place the raised event between ChangedEffect and StopWait, so a wait cursor
 * supplied through SetWaitCursorHook shows while the handlers run.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.ComponentModel;
using PbControls;
using PbCore;
using System.Windows.Resources;
using PbResource;

namespace PreviewControls
{
    /// <summary>
    /// It is a group that including EditButtons that are used to play video,i.e play,pause,previous
    /// Inherited from UserControl.
    /// All changes led by button actions must be implemented by clients.
    /// </summary>
    public partial class PlayButtonGroup : UserControl, INotifyPropertyChanged
    {
        #region
        /// <summary>
        /// Raised through NotifyPropertyChanged for IsMute, IsVedio and the name passed to
        /// RaiseIsStillPictureEvent. These are plain properties, so bindings to them rely on this
        /// event rather than on the dependency-property system.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Sends the notification only when at least one handler is attached. With no subscribers
        /// the call does nothing.
        /// </summary>
        private void NotifyPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
        #endregion
        #region bind to common dependency pro
        //1. Play Status
        public static readonly DependencyProperty PlayStatusProperty =
            DependencyProperty.Register("PlayStatus", typeof(PlayStatus), typeof(PlayButtonGroup),
            new UIPropertyMetadata(new PropertyChangedCallback(OnPlayStatusChanged)));
        /// <summary>
        /// Setting this runs OnPlayStatusChanged, which updates the frame-step buttons. WPF calls
        /// that callback only when the value actually changes.
        /// </summary>
        public PlayStatus PlayStatus
        {
            get { return (PlayStatus)GetValue(PlayStatusProperty); }
            set { SetValue(PlayStatusProperty, value); }
        }
        private static void OnPlayStatusChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            PlayButtonGroup buttonGroup = d as PlayButtonGroup;
            // The property is registered with PlayButtonGroup as owner, so the cast yields this
            // control, and the new value is handed on so the button states follow it.
            buttonGroup.ChangePlayStatus((PlayStatus)e.NewValue);
        }
        /// <summary>
        /// Acts only while the group shows video. Any status other than Pause disables both
        /// frame-step buttons. Pause enables them.
        /// </summary>
        private void ChangePlayStatus(PlayStatus status)
        {
            // While a still picture is shown the call is ignored, so enabling the frame-step
            // buttons after a later switch to video is left to the IsVedio setter, which reads
            // PlayStatus again. Example: status becomes Pause while IsVedio is false and nothing
            // changes here. Setting IsVedio to true afterwards enables both buttons because
            // PlayStatus is then Pause.
            if(this.IsVedio)
            {
                this.PlayStatus = status;
                if (status == PlayStatus.Pause)
                {
                    koma_r.IsEnabled = true;
                    koma_f.IsEnabled = true;
                    return;
                }
                koma_r.IsEnabled = false;
                koma_f.IsEnabled = false;
            }
        }
        // Notify notification name: IsMute

        private bool m_IsMute;

        /// <summary>
        /// Plain CLR property, not a dependency property. Every set raises PropertyChanged with
        /// "IsMute", even when the value is the same.
        /// </summary>
        public bool IsMute
        {
            get { return m_IsMute; }
            set
            {
                m_IsMute = value;
                NotifyPropertyChanged("IsMute");
            }
        }
        //2. Button Click Effect
        public static readonly DependencyProperty ClickEffectProperty =
            DependencyProperty.Register("ClickEffect", typeof(ButtonClickEffect), typeof(PlayButtonGroup),
            new UIPropertyMetadata(ButtonClickEffect.None));

        /// <summary>
        /// The attribute names the converter used when ClickEffect is set from a string, as in XAML
        /// markup. The registered default is None, which makes ChangedEffect do nothing.
        /// </summary>
        [System.ComponentModel.TypeConverter(typeof(PreviewControls.ButtonClickEffectTypeConverter))]
        public ButtonClickEffect ClickEffect
        {
            get { return (ButtonClickEffect)GetValue(ClickEffectProperty); }
            set { SetValue(ClickEffectProperty, value); }
        }
        //cursor effect hook
        public void SetWaitCursorHook(IWndWaitHook hook)
        {
            // Stores the hook that ChangedEffect and StopWait use. Passing null is allowed and
            // turns both into no-ops.
            m_WaitHook = hook;
        }
        /// <summary>
        /// Called before the routed event is raised in the wrapped click handlers. Only the
        /// WaitCursor effect, with a hook present, switches the cursor on. None and any other value
        /// leave it unchanged.
        /// </summary>
        protected virtual void ChangedEffect()
        {
            switch (ClickEffect)
            {
                case ButtonClickEffect.None:
                    break;
                case ButtonClickEffect.WaitCursor:
                    if (m_WaitHook != null)
                    {
                        m_WaitHook.ChangeWaitCursor(true);
                    }
                    break;
                default:
                    break;
            }
        }
        /// <summary>
        /// Called after the routed event returns. It switches the wait cursor off whenever a hook
        /// is set, whatever ClickEffect is.
        /// </summary>
        protected virtual void StopWait()
        {
            if (m_WaitHook != null)
            {
                m_WaitHook.ChangeWaitCursor(false);
            }
        }

        /// <summary>
        /// Null until SetWaitCursorHook is called. ChangedEffect and StopWait both check it before
        /// use.
        /// </summary>
        private IWndWaitHook m_WaitHook;
        #endregion

        #region   Is Still Picture
        public static readonly DependencyProperty IsStillPictureProperty =
          DependencyProperty.Register("IsStillPicture", typeof(bool), typeof(PlayButtonGroup),
          new UIPropertyMetadata(new PropertyChangedCallback(OnIsStillPictureChanged)));

        /// <summary>
        /// Changing this drives IsVedio through OnIsStillPictureChanged and
        /// RaiseIsStillPictureEvent: true makes this a still-picture group and false a video group.
        /// The registration gives no default, so it starts as false, which agrees with m_IsVedio
        /// starting as true.
        /// </summary>
        public bool IsStillPicture
        {
            get { return (bool)GetValue(IsStillPictureProperty); }
            set { SetValue(IsStillPictureProperty, value); }
        }

        /// <summary>
        /// raise changed event when elem changed
        /// </summary>
        /// <param name="d"></param>
        /// <param name="e"></param>
        private static void OnIsStillPictureChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            PlayButtonGroup group = d as PlayButtonGroup;
            if (e.NewValue != e.OldValue)
            {
                // Passes the dependency-property name, so the PropertyChanged notification sent at
                // the end of RaiseIsStillPictureEvent carries "IsStillPicture".
                group.RaiseIsStillPictureEvent("IsStillPicture");
            }
        }
        #endregion
        // frame button control
        /// <summary>
        /// Use the Koma or Not
        /// </summary>
        public static readonly DependencyProperty IsUseKomaProperty =
            DependencyProperty.Register("IsUseKoma", typeof(bool), typeof(PlayButtonGroup),
            new UIPropertyMetadata(true, new PropertyChangedCallback(OnIsUseKomaChanged)));

        /// <summary>
        /// Defaults to true, and OnIsUseKomaChanged hands each change to ChangeIsUseKoma.
        /// </summary>
        public bool IsUseKoma
        {
            get { return (bool)GetValue(IsUseKomaProperty); }
            set { SetValue(IsUseKomaProperty, value); }
        }

        private static void OnIsUseKomaChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            PlayButtonGroup group = d as PlayButtonGroup;
            if (e.NewValue != e.OldValue)
            {
                group.ChangeIsUseKoma((bool)e.NewValue);
            }
        }
        private void ChangeIsUseKoma(bool isUsekoma)
        {
            // Only false acts here, hiding both frame-step buttons at once. After true they stay
            // hidden until SetButtonVisibility runs on the next IsVedio assignment and finds
            // IsVedio and IsUseKoma both true.
            if(!isUsekoma)
            {
                this.koma_r.Visibility = Visibility.Hidden;
                this.koma_f.Visibility = Visibility.Hidden;
            }
        }

        #region Is Still Picture Event

        /// <summary>
        /// Registered as a bubbling routed event with a plain RoutedEventHandler. The StillPicture
        /// wrapper below lets handlers attach to it with ordinary event syntax.
        /// </summary>
        public static readonly RoutedEvent IsStillPictureEvent =
                 EventManager.RegisterRoutedEvent("IsStillPictureEvent",
                                                                     RoutingStrategy.Bubble,
                                                                     typeof(RoutedEventHandler),
                                                                     typeof(PlayButtonGroup));
        public event RoutedEventHandler StillPicture
        {
            add { AddHandler(IsStillPictureEvent, value); }
            remove { RemoveHandler(IsStillPictureEvent, value); }
        }
        //end routed event implementation

        public void RaiseIsStillPictureEvent(string propertyName)
        {
            // Keeps IsVedio the inverse of IsStillPicture. Example: IsStillPicture set to true
            // leads here and IsVedio becomes false. The frame-step buttons are then disabled,
            // SetButtonVisibility hides the playback buttons, and PropertyChanged fires for
            // "IsVedio" and then for propertyName.
            if (IsStillPicture)
            {
                IsVedio = false;
            }
            else
            {
                IsVedio = true;
            }
            NotifyPropertyChanged(propertyName);
        }
        #region IsVideo

        /// <summary>
        /// Starts true, so the group counts as video until IsStillPicture changes.
        /// </summary>
        private bool m_IsVedio = true;
        public bool IsVedio
        {
            get { return m_IsVedio; }
            set
            {
                // The field is stored before SetButtonVisibility runs, because that method reads
                // IsVedio to choose which buttons to show.
                m_IsVedio = value;
                // False disables both frame-step buttons. True enables them only when PlayStatus
                // is already Pause, and otherwise leaves their enabled state as it was.
                if (value == false)
                {
                    //still picture
                    this.koma_r.IsEnabled = false;
                    this.koma_f.IsEnabled = false;
                }
                else if (PlayStatus == PlayStatus.Pause)
                {

                    this.koma_r.IsEnabled = true;
                    this.koma_f.IsEnabled = true;
                }
                // Visibility is recomputed on every set, even when the value is unchanged. This is
                // also how new IsLeftTray, IsMaterialRemove or IsUseKoma values reach the buttons.
                SetButtonVisibility();
                this.NotifyPropertyChanged("IsVedio");
            }
        }

        /// <summary>
        /// Read only by SetButtonVisibility. Setting IsLeftTray does not refresh the buttons by
        /// itself.
        /// </summary>
        private bool m_IsLefTray;
        /// <summary>
        /// left tray open
        /// </summary>
        public bool IsLeftTray
        {
            get { return this.m_IsLefTray; }
            set { this.m_IsLefTray = value; }
        }

        /// <summary>
        /// Like IsLeftTray, a plain property whose new value is seen only on the next
        /// SetButtonVisibility call.
        /// </summary>
        public bool IsMaterialRemove
        {
            get { return m_IsMaterialRemove; }
            set { m_IsMaterialRemove = value; }
        }

        /// <summary>
        /// Changes the enabled state of the two rotate buttons, not their visibility: true disables
        /// both and false enables both. Their Visibility is set separately by SetButtonVisibility.
        /// </summary>
        public void SetButtonVisibilityEx(bool bVisiable)
        {
            if (bVisiable == true)
            {
                this.anti_clockwise.IsEnabled = false;
                this.clockwise.IsEnabled = false;
            }
            else
            {
                this.anti_clockwise.IsEnabled = true;
                this.clockwise.IsEnabled = true;
            }
        }
        private bool m_IsMaterialRemove;

        /// <summary>
        /// set the button's displayment
        /// </summary>
        private void SetButtonVisibility()
        {
            // A removed material overrides everything else. All nine buttons are hidden, and the
            // IsVedio, IsUseKoma and IsLeftTray checks below are skipped.
            if (m_IsMaterialRemove == true)
            {
                play_pause.Visibility = Visibility.Hidden;
                play.Visibility = Visibility.Hidden;
                pause.Visibility = Visibility.Hidden;
                rew.Visibility = Visibility.Hidden;
                ffd.Visibility = Visibility.Hidden;
                koma_r.Visibility = Visibility.Hidden;
                koma_f.Visibility = Visibility.Hidden;
                anti_clockwise.Visibility = Visibility.Hidden;
                clockwise.Visibility = Visibility.Hidden;

                return;
            }
            // Video mode shows play, rewind and fast-forward, plus the frame-step pair when
            // IsUseKoma is true. Pause, the combined play/pause button and the rotate buttons are
            // hidden, and this method never makes pause or play_pause visible.
            if (IsVedio)
            {
                this.play_pause.Visibility = Visibility.Hidden;
                this.play.Visibility = Visibility.Visible;
                this.pause.Visibility = Visibility.Hidden;
                this.rew.Visibility = Visibility.Visible;
                this.ffd.Visibility = Visibility.Visible;
                if (IsUseKoma)
                {
                    this.koma_r.Visibility = Visibility.Visible;
                    this.koma_f.Visibility = Visibility.Visible;
                }
                else
                {
                    this.koma_r.Visibility = Visibility.Hidden;
                    this.koma_f.Visibility = Visibility.Hidden;
                }
                this.anti_clockwise.Visibility = Visibility.Hidden;
                this.clockwise.Visibility = Visibility.Hidden;

            }
            else
            {
                this.play_pause.Visibility = Visibility.Hidden;
                this.play.Visibility = Visibility.Hidden;
                this.pause.Visibility = Visibility.Hidden;
                this.rew.Visibility = Visibility.Hidden;
                this.ffd.Visibility = Visibility.Hidden;
                this.koma_r.Visibility = Visibility.Hidden;
                this.koma_f.Visibility = Visibility.Hidden;

                // Still-picture mode hides every playback button and shows the rotate pair, unless
                // the left tray is open, in which case the rotate buttons are hidden too.
                if (m_IsLefTray == true)
                {
                    this.anti_clockwise.Visibility = Visibility.Hidden;
                    this.clockwise.Visibility = Visibility.Hidden;
                }
                else
                {
                    this.anti_clockwise.Visibility = Visibility.Visible;
                    this.clockwise.Visibility = Visibility.Visible;
                }
            }
        }

        /// <summary>
        ///playbutton control
        /// </summary>
        /// <param name="state"></param>
        public void ChangePlayButtonStyle(PbControls.ChangeStatus state)
        {
            // Forwards the requested status to the combined play/pause button. What each status
            // means is defined by that control's ChangeStatus property.
            this.play_pause.ChangeStatus = state;
        }
        #endregion
        #endregion
        /// <summary>
        /// constructor
        /// </summary>
        public PlayButtonGroup()
        {
            // InitializeComponent must run first, because it creates the named buttons that the
            // property setters and callbacks touch. Setting IsMute then raises PropertyChanged for
            // "IsMute", although the field is already false.
            InitializeComponent();
            this.IsMute = false;
        }
        #region Custom Events
        //routed events
        #region Volume
        public static readonly RoutedEvent VolumeValueEvent =
                           EventManager.RegisterRoutedEvent("VolumeValueEvent",
                                                                     RoutingStrategy.Bubble,
                                                                     typeof(RoutedPropertyChangedEventHandler<double>),
                                                                     typeof(PlayButtonGroup));

        /// <summary>
        /// Carries the old and new volume values in RoutedPropertyChangedEventArgs&lt;double&gt;,
        /// so handlers can read both.
        /// </summary>
        public event RoutedPropertyChangedEventHandler<double> VolumeValue
        {
            add { AddHandler(VolumeValueEvent, value); }
            remove { RemoveHandler(VolumeValueEvent, value); }
        }
        #endregion
        #region MuteOrNot
        /// <summary>
        /// Each routed event here is registered once, statically, with Bubble routing, so handlers
        /// on any ancestor element receive it after the group raises it. The names passed to
        /// RegisterRoutedEvent must stay unique for this owner type, or registration throws.
        /// </summary>
        public static readonly RoutedEvent MuteOrNotEvent =
                                       EventManager.RegisterRoutedEvent("MuteOrNotEvent",
                                                                                 RoutingStrategy.Bubble,
                                                                                 typeof(RoutedEventHandler),
                                                                                 typeof(PlayButtonGroup));
        /// <summary>
        /// CLR event wrapper
        /// </summary>
        public event RoutedEventHandler MuteOrNot
        {
            add { AddHandler(MuteOrNotEvent, value); }
            remove { RemoveHandler(MuteOrNotEvent, value); }
        }
        #endregion
        #region Anti_ClockWise
        public static readonly RoutedEvent Anti_ClockWiseEvent =
                           EventManager.RegisterRoutedEvent("Anti_ClockWiseEvent",
                                                                     RoutingStrategy.Bubble,
                                                                     typeof(RoutedEventHandler),
                                                                     typeof(PlayButtonGroup));
        /// <summary>
        /// CLR event wrapper
        /// </summary>
        public event RoutedEventHandler Anti_ClockWise
        {
            add { AddHandler(Anti_ClockWiseEvent, value); }
            remove { RemoveHandler(Anti_ClockWiseEvent, value); }
        }
        #endregion
        #region ClockWise
        public static readonly RoutedEvent ClockWiseEvent =
                           EventManager.RegisterRoutedEvent("ClockWiseEvent",
                                                                     RoutingStrategy.Bubble,
                                                                     typeof(RoutedEventHandler),
                                                                     typeof(PlayButtonGroup));
        /// <summary>
        /// CLR event wrapper
        /// </summary>
        public event RoutedEventHandler ClockWise
        {
            add { AddHandler(ClockWiseEvent, value); }
            remove { RemoveHandler(ClockWiseEvent, value); }
        }
        #endregion
        #region FFD
        public static readonly RoutedEvent FFDEvent =
                           EventManager.RegisterRoutedEvent("FFDEvent",
                                                                     RoutingStrategy.Bubble,
                                                                     typeof(RoutedEventHandler),
                                                                     typeof(PlayButtonGroup));
        /// <summary>
        /// CLR event wrapper
        /// </summary>
        public event RoutedEventHandler FFD
        {
            add { AddHandler(FFDEvent, value); }
            remove { RemoveHandler(FFDEvent, value); }
        }
        #endregion
        #region Rew
        public static readonly RoutedEvent RewEvent =
                           EventManager.RegisterRoutedEvent("RewEvent",
                                                                     RoutingStrategy.Bubble,
                                                                     typeof(RoutedEventHandler),
                                                                     typeof(PlayButtonGroup));
        /// <summary>
        /// CLR event wrapper
        /// </summary>
        public event RoutedEventHandler Rew
        {
            add { AddHandler(RewEvent, value); }
            remove { RemoveHandler(RewEvent, value); }
        }
        #endregion
        #region KomaR
        /// <summary>
        /// Raised by OnKomaForward. Unlike most button events, the frame-step events are not
        /// wrapped in the wait-cursor calls.
        /// </summary>
        public static readonly RoutedEvent KomaForwardEvent =
                           EventManager.RegisterRoutedEvent("KomaForwardEvent",
                                                                     RoutingStrategy.Bubble,
                                                                     typeof(RoutedEventHandler),
                                                                     typeof(PlayButtonGroup));
        /// <summary>
        /// CLR event wrapper
        /// </summary>
        public event RoutedEventHandler KomaForward
        {
            add { AddHandler(KomaForwardEvent, value); }
            remove { RemoveHandler(KomaForwardEvent, value); }
        }
        #endregion
        #region KomaF
        public static readonly RoutedEvent KomaBackwardEvent =
                           EventManager.RegisterRoutedEvent("KomaBackwardEvent",
                                                                     RoutingStrategy.Bubble,
                                                                     typeof(RoutedEventHandler),
                                                                     typeof(PlayButtonGroup));
        /// <summary>
        /// CLR event wrapper
        /// </summary>
        public event RoutedEventHandler KomaBackward
        {
            add { AddHandler(KomaBackwardEvent, value); }
            remove { RemoveHandler(KomaBackwardEvent, value); }
        }
        #endregion
        #region Stop
        public static readonly RoutedEvent StopEvent =
                           EventManager.RegisterRoutedEvent("StopEvent",
                                                                     RoutingStrategy.Bubble,
                                                                     typeof(RoutedEventHandler),
                                                                     typeof(PlayButtonGroup));
        /// <summary>
        /// CLR event wrapper
        /// </summary>
        public event RoutedEventHandler Stop
        {
            add { AddHandler(StopEvent, value); }
            remove { RemoveHandler(StopEvent, value); }
        }
        #endregion
        #region Play_Pause
        /// <summary>
        /// Raised by OnPlay_Pause for the combined button. The args carry no play or pause state,
        /// so the handler must decide which action applies.
        /// </summary>
        public static readonly RoutedEvent Play_PauseEvent =
                           EventManager.RegisterRoutedEvent("Play_PauseEvent",
                                                                     RoutingStrategy.Bubble,
                                                                     typeof(RoutedEventHandler),
                                                                     typeof(PlayButtonGroup));
        /// <summary>
        /// CLR event wrapper
        /// </summary>
        public event RoutedEventHandler Play_Pause
        {
            add { AddHandler(Play_PauseEvent, value); }
            remove { RemoveHandler(Play_PauseEvent, value); }
        }
        #endregion
        /// <summary>
        /// volume change event
        /// </summary>
        /// <param name="oldValue"></param>
        /// <param name="newValue"></param>
        private void RaiseVolumeValueEvent(double oldValue, double newValue)
        {
            // RoutedEvent is set on the args before RaiseEvent, because routing needs the event
            // identity taken from the args.
            RoutedPropertyChangedEventArgs<double> args = new RoutedPropertyChangedEventArgs<double>(oldValue, newValue);
            args.RoutedEvent = PlayButtonGroup.VolumeValueEvent;
            RaiseEvent(args);
        }
        /// <summary>
        /// anticlockwise rotate
        /// </summary>
        private void RaiseAnti_ClockWiseEvent()
        {
            // Each Raise method builds fresh args for one event and raises it from this control,
            // so handlers see the group as the source, not the inner button.
            RoutedEventArgs args = new RoutedEventArgs(Anti_ClockWiseEvent);
            RaiseEvent(args);
        }
        /// <summary>
        /// clockwise rotate
        /// </summary>
        private void RaiseClockWiseEvent()
        {
            RoutedEventArgs args = new RoutedEventArgs(ClockWiseEvent);
            RaiseEvent(args);
        }
        /// <summary>
        /// ffd action
        /// </summary>
        private void RaiseFFDEvent()
        {
            RoutedEventArgs args = new RoutedEventArgs(FFDEvent);
            RaiseEvent(args);
        }
        /// <summary>
        /// rez action event
        /// </summary>
        private void RaiseRewEvent()
        {
            RoutedEventArgs args = new RoutedEventArgs(RewEvent);
            RaiseEvent(args);
        }

        private void RaiseMuteOrNotEvent()
        {
            RoutedEventArgs args = new RoutedEventArgs(MuteOrNotEvent);
            RaiseEvent(args);
        }
        /// <summary>
        /// stop action event
        /// </summary>
        private void RaiseStopEvent()
        {
            RoutedEventArgs args = new RoutedEventArgs(StopEvent);
            RaiseEvent(args);
        }
        private void RaisePlay_PauseEvent()
        {
            RoutedEventArgs args = new RoutedEventArgs(Play_PauseEvent);
            RaiseEvent(args);
        }

        private void RaiseKomaForwardEvent()
        {
            RoutedEventArgs args = new RoutedEventArgs(KomaForwardEvent);
            RaiseEvent(args);
        }
        private void RaiseKomaBackwardEvent()
        {
            RoutedEventArgs args = new RoutedEventArgs(KomaBackwardEvent);
            RaiseEvent(args);
        }
        #endregion
        #region Event response
        /// <summary>
        /// mute or not event
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnMuteOrNot(object sender, EventArgs e)
        {
            // Mute is forwarded without the wait-cursor effect.
            RaiseMuteOrNotEvent();
        }
        /// <summary>
        /// rotate event
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnAnti_ClockWise(object sender, EventArgs e)
        {
            // The order matters: the cursor is switched on, the routed event's handlers run
            // synchronously inside RaiseEvent, and StopWait then switches the cursor off.
            ChangedEffect();
            RaiseAnti_ClockWiseEvent();
            StopWait();
        }
        /// <summary>
        /// clockwise event
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnClockWise(object sender, EventArgs e)
        {
            ChangedEffect();
            RaiseClockWiseEvent();
            StopWait();
        }
        /// <summary>
        /// FFD event
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnFFD(object sender, EventArgs e)
        {
            // As in the rotate and play handlers, StopWait follows the event.
            ChangedEffect();
            RaiseFFDEvent();
            StopWait();
        }
        /// <summary>
        /// rew event
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnRew(object sender, EventArgs e)
        {
            ChangedEffect();
            RaiseRewEvent();
            StopWait();
        }
        /// <summary>
        /// stop event
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnStop(object sender, EventArgs e)
        {
            ChangedEffect();
            RaiseStopEvent();
            StopWait();
        }
        private void OnPlay_Pause(object sender, EventArgs e)
        {
            ChangedEffect();
            RaisePlay_PauseEvent();
            StopWait();
        }

        private void OnKomaForward(object sender, EventArgs e)
        {
            // Frame steps raise their event directly, without ChangedEffect or StopWait.
            RaiseKomaForwardEvent();
        }
        private void OnKomaBackward(object sender, EventArgs e)
        {
            RaiseKomaBackwardEvent();
        }
        /// <summary>
        /// volume changed event
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnVolumeValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
        }

        private void OnVolumeLoaded(object sender, RoutedEventArgs e)
        {

        }
        #endregion
        #region control focused
        /// <summary>
        /// focused the inner button
        /// </summary>
        /// <param name="option"></param>
        public void FocusedInnerButton(ButtonFocusedOption option)
        {
            // Maps each option to one button and gives that button keyboard focus. Mute and any
            // other option do nothing, and play_pause, the rotate buttons and the frame-step
            // buttons cannot be focused through this method.
            switch (option)
            {
                case ButtonFocusedOption.Forward:

                    System.Windows.Input.Keyboard.Focus(ffd);
                    break;
                case ButtonFocusedOption.Backward:
                    System.Windows.Input.Keyboard.Focus(rew);
                    break;
                case ButtonFocusedOption.Play:
                    System.Windows.Input.Keyboard.Focus(play);
                    break;
                case ButtonFocusedOption.Pause:
                    System.Windows.Input.Keyboard.Focus(pause);
                    break;
                case ButtonFocusedOption.Mute:
                    break;
                default:
                    break;
            }
        }

        #endregion
        /// <summary>
        /// Removes the bindings from each of the nine inner buttons. Bindings set on the group
        /// itself, such as on PlayStatus, are left in place.
        /// </summary>
        public void ClearAllDataBinding()
        {
            System.Windows.Data.BindingOperations.ClearAllBindings(this.anti_clockwise);
            System.Windows.Data.BindingOperations.ClearAllBindings(this.clockwise);
            System.Windows.Data.BindingOperations.ClearAllBindings(this.rew);
            System.Windows.Data.BindingOperations.ClearAllBindings(this.play);
            System.Windows.Data.BindingOperations.ClearAllBindings(this.pause);
            System.Windows.Data.BindingOperations.ClearAllBindings(this.play_pause);
            System.Windows.Data.BindingOperations.ClearAllBindings(this.ffd);
            System.Windows.Data.BindingOperations.ClearAllBindings(this.koma_r);
            System.Windows.Data.BindingOperations.ClearAllBindings(this.koma_f);
        }
    }
}
