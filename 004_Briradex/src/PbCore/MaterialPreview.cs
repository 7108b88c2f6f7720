/*
 * The constructor builds the layout and wires every button, key and flick event; OnLoaded then
 * shows the current play material and starts play from the start frame. StartPlay gets an engine
 * command and handler pair that every play control sends through, and StopPlay releases both and
 * sets them to null, which the other handlers check before acting. Engine callbacks may arrive off
 * the UI thread and are reposted through the Dispatcher. A switch stops the old player, takes the
 * check state from the tray and restarts at frame 0. A close stops play, hides the controls and
 * raises ClosePreviewMaterial after a timer.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;
using Poolbar.DataSource.PreviewData;
using PreviewControls;

namespace PbCore
{
    /// <summary>
    /// The material light box the trays open over the main frame (PreviewControlManager): the
    /// current play material (PbMaterialMgr.SetCurrentPlayMaterial) grows out of its thumbnail in a
    /// FlickElement; a video plays through the engine with the play buttons and the seek bar under
    /// it, a picture can be turned. Previous/next (buttons, arrow keys) step through the tray's bound
    /// list, asking the tray (SwitchPicEvent) for the check state; Close or Esc shrinks it back
    /// into the rectangle the tray gives (beforeCloseLightBox), then ClosePreviewMaterial.
    /// </summary>
    public partial class MaterialPreview : UserControl
    {
        /// <summary>
        /// Wait in milliseconds between the start of the close and ClosePreviewMaterial;
        /// OnFlickClose uses it for its DispatcherTimer.
        /// </summary>
        private const int FADE_MILLISECONDS = 500;
        /// <summary>
        /// Frames moved by one frame-step press; CueFrame clamps the result, so stepping back from
        /// frame 0 stays at 0.
        /// </summary>
        private const double FRAME_STEP = 1;

        private readonly FlickElement m_flick = new FlickElement();
        private readonly PlayButtonGroup m_buttons = new PlayButtonGroup();
        private readonly SeekBar m_seekBar = new SeekBar();
        private readonly bool m_isLeftTray;
        /// <summary>
        /// Passed to the flick element on the first show only, and used as the close rectangle when
        /// no beforeCloseLightBox handler is attached.
        /// </summary>
        private readonly Rect m_startRect;
        private readonly double m_startFrame;
        /// <summary>
        /// Replaced on each switch; when the manager has no current play material it is null, and
        /// OnLoaded stops after taking focus.
        /// </summary>
        private IMaterialAdvanceBase m_material;
        /// <summary>
        /// m_command and m_handler are set together by StartPlay and cleared together by StopPlay;
        /// the play controls return early while m_command is null, so a still picture or a missing
        /// file leaves them without effect.
        /// </summary>
        private PreviewCommand m_command;
        private PreviewHandler m_handler;
        /// <summary>
        /// Only changed through SetStatus; OnPlayPause, OnPreviewEnd and StartFastPlay decide by
        /// comparing against it.
        /// </summary>
        private PlayStatus m_status = PlayStatus.Stop;
        /// <summary>
        /// Kept only while the status is Foward or Backward, so a repeated press in the same
        /// direction can move on to the next rate.
        /// </summary>
        private IFastwardRate m_fastRate;
        /// <summary>
        /// Frame count from the engine; it stays 0 until the first OnPreviewPlay, and CueFrame
        /// ignores seeks until then.
        /// </summary>
        private double m_totalFrames;
        private double m_currentFrame;
        /// <summary>
        /// Set when the close begins; SwitchMaterial then refuses to change the material.
        /// </summary>
        private bool m_isClosing;

        public MaterialPreview(ValueType startPoint, bool isLeftTray, bool isChecked, Rect startRect)
        {
            m_isLeftTray = isLeftTray;
            m_startRect = startRect;
            m_startFrame = startPoint == null ? 0 : Convert.ToDouble(startPoint);
            m_material = PbMaterialMgr.GetCurrentPlayMaterial();
            Focusable = true;
            Background = new SolidColorBrush(Color.FromArgb(0xE0, 0, 0, 0));

            Grid root = new Grid();
            root.RowDefinitions.Add(new RowDefinition());
            // Row 0 takes the remaining height for the flick element and the step buttons; row 1
            // sizes itself to the seek bar and play buttons.
            root.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            root.Children.Add(m_flick);
            root.Children.Add(CreateStepButton("\u2039", HorizontalAlignment.Left, OnPreviousClick));
            root.Children.Add(CreateStepButton("\u203A", HorizontalAlignment.Right, OnNextClick));

            StackPanel bar = new StackPanel { Orientation = Orientation.Vertical, HorizontalAlignment = HorizontalAlignment.Center, Margin = new Thickness(0, 4, 0, 8) };
            m_seekBar.Width = 480;
            m_seekBar.Minimum = 0;
            // The seek bar works from 0 to 1; a position is frame divided by total frames times
            // Maximum, so frame 150 of 600 shows 0.25.
            m_seekBar.Maximum = 1;
            // A click on the track moves the thumb there; the seek itself is sent on mouse-up in
            // OnSeekBarMouseUp.
            m_seekBar.IsMoveToPointEnabled = true;
            m_seekBar.PreviewMouseLeftButtonUp += OnSeekBarMouseUp;
            m_buttons.HorizontalAlignment = HorizontalAlignment.Center;
            m_buttons.IsLeftTray = isLeftTray;
            bar.Children.Add(m_seekBar);
            bar.Children.Add(m_buttons);
            Grid.SetRow(bar, 1);
            root.Children.Add(bar);
            Content = root;

            // The first check state comes from the tray; SwitchMaterial later replaces it with the
            // value SwitchPicEvent returns.
            m_flick.IsMaterialChecked = isChecked;
            m_flick.BeforeCloseEvent += OnBeforeClose;
            m_flick.Close += OnFlickClose;
            m_buttons.Play_Pause += OnPlayPause;
            m_buttons.FFD += OnFastForward;
            m_buttons.Rew += OnRewind;
            m_buttons.KomaForward += OnKomaForward;
            m_buttons.KomaBackward += OnKomaBackward;
            m_buttons.ClockWise += OnClockWise;
            m_buttons.Anti_ClockWise += OnAntiClockWise;
            // PreviewKeyDown tunnels, so OnKeyDown sees the keys before child controls handle
            // them.
            PreviewKeyDown += OnKeyDown;
            Loaded += OnLoaded;
        }

        public delegate void BeforeCloseLightBoxEventHandler(bool isChecked, out Rect closePoint);

        public delegate void PreviewMaterialCloseEventHandler();

        /// <summary>
        /// isCurChecked is the check state of the material being left; the handler returns the
        /// state of the material about to be shown in isPreOrNextChecked.
        /// </summary>
        public delegate void SwichPictureEventHandler(SwichPicDirect direct, bool isCurChecked, out bool isPreOrNextChecked);

        /// <summary>
        /// Step direction: Front/Next for the left (folder) tray, SwichPicUP/SwichPicDown for the
        /// material tray; both mean previous/next.
        /// </summary>
        public enum SwichPicDirect
        {
            Front,
            Next,
            SwichPicUP,
            SwichPicDown,
        }

        public event BeforeCloseLightBoxEventHandler beforeCloseLightBox;

        public event PreviewMaterialCloseEventHandler ClosePreviewMaterial;

        public event SwichPictureEventHandler SwitchPicEvent;

        /// <summary>
        /// The material shown now.
        /// </summary>
        public IMaterialAdvanceBase Material
        {
            get { return m_material; }
        }

        private Button CreateStepButton(string text, HorizontalAlignment side, RoutedEventHandler click)
        {
            Button button = new Button { Content = text, FontSize = 40, Width = 60, Height = 90, Margin = new Thickness(40, 0, 40, 0) };
            button.HorizontalAlignment = side;
            button.VerticalAlignment = VerticalAlignment.Center;
            // The step buttons take no focus, so after a click the keyboard focus stays on this
            // control and the keys keep working.
            button.Focusable = false;
            button.Click += click;
            return button;
        }

        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            // Unsubscribed at once so the setup runs only on the first Loaded, not again if the
            // control is loaded into the tree a second time.
            Loaded -= OnLoaded;
            // Focus within this control is what lets OnKeyDown receive the arrow, Space and Escape
            // keys.
            Keyboard.Focus(this);
            if (m_material == null)
            {
                return;
            }
            ShowMaterialInfo();
            // Only the first show passes m_startRect, so the material grows out of its thumbnail;
            // a switch calls the overload without a rectangle.
            m_flick.previewInitial(m_material, m_material is IStillPicture, m_startRect);
            // Returns at once for a still picture, so a picture gets the flick element but no
            // player.
            StartPlay(m_startFrame);
        }

        private void ShowMaterialInfo()
        {
            bool isStill = m_material is IStillPicture;
            // A material whose file is no longer on disk is flagged to the buttons; StartPlay
            // skips it as well.
            m_buttons.IsMaterialRemove = !System.IO.File.Exists(m_material.Filename);
            m_buttons.IsStillPicture = isStill;
            m_buttons.IsVedio = !isStill;
            // Hidden rather than collapsed, so row 1 keeps the bar's height when switching between
            // pictures and videos.
            m_seekBar.Visibility = isStill ? Visibility.Hidden : Visibility.Visible;
            m_seekBar.Value = 0;
            m_seekBar.PlayRate = 1;
        }

        #region engine play

        /// <summary>
        /// A video plays in the flick element's play area from the given frame.
        /// </summary>
        private void StartPlay(double frame)
        {
            if (m_material is IStillPicture || !System.IO.File.Exists(m_material.Filename))
            {
                return;
            }
            m_flick.bindingPlayArea();
            // When either output is null the early return leaves the status unchanged and the play
            // controls without a player.
            PbProjectMgr.GetMp4Play(m_material.Filename, out m_command, out m_handler);
            if (m_command == null || m_handler == null)
            {
                return;
            }
            // Both callbacks are released through PbPreviewMgr in StopPlay, so a switch does not
            // leave the old player reporting into this control.
            m_handler.OnPreviewPlay += OnPreviewPlay;
            m_handler.OnPreviewEnd += OnPreviewEnd;
            m_currentFrame = frame;
            // On the first show the frame is m_startFrame; after a switch it is 0.
            PbPreviewMgr.RaisePreviewCommand(PreviewCommandID.Start, m_command, frame, 0);
            SetStatus(PlayStatus.Play);
        }

        private void StopPlay()
        {
            if (m_command == null || m_handler == null)
            {
                return;
            }
            // Stop is sent before the callbacks and the play window are released; both fields are
            // then nulled so later callbacks and presses find no player.
            PbPreviewMgr.RaisePreviewCommand(PreviewCommandID.Stop, m_command);
            PbPreviewMgr.ReleasePreviewPlay(m_handler, OnPreviewPlay);
            PbPreviewMgr.ReleasePreviewEnd(m_handler, OnPreviewEnd);
            PbProjectMgr.ReleasePlayWindow(m_command, m_handler);
            m_command = null;
            m_handler = null;
            SetStatus(PlayStatus.Stop);
        }

        private void SetStatus(PlayStatus status)
        {
            m_status = status;
            // The buttons show only Play or Pause: fast forward, rewind and stop all appear as
            // Play.
            m_buttons.PlayStatus = status == PlayStatus.Pause ? PlayStatus.Pause : PlayStatus.Play;
            // Any status other than fast play drops the fast rate, so the next fast press starts
            // again at the reset rate and the seek bar goes back to rate 1.
            if (status != PlayStatus.Foward && status != PlayStatus.Backward)
            {
                m_fastRate = null;
                m_seekBar.PlayRate = 1;
            }
        }

        private void OnPreviewPlay(object sender, IPreviewEventArgs e)
        {
            // Off the UI thread the call is reposted at Send priority with the same arguments, and
            // the rest of the method runs on the UI thread.
            if (!Dispatcher.CheckAccess())
            {
                Dispatcher.BeginInvoke(DispatcherPriority.Send, new EventHandler<IPreviewEventArgs>(OnPreviewPlay), sender, e);
                return;
            }
            // Ignores reports without a frame count and any that arrive after StopPlay has cleared
            // m_command.
            if (e.PreviewFrames <= 0 || m_command == null)
            {
                return;
            }
            m_totalFrames = e.PreviewFrames;
            m_currentFrame = e.CurrentFrameIndex;
            // While the user holds the thumb, position reports do not move it; the new position is
            // applied on mouse-up.
            if (!m_seekBar.IsMouseCaptureWithin)
            {
                m_seekBar.Value = m_currentFrame / m_totalFrames * m_seekBar.Maximum;
            }
        }

        /// <summary>
        /// The light box closes when the video has played to its end.
        /// </summary>
        private void OnPreviewEnd(object sender, IPreviewEventArgs e)
        {
            if (!Dispatcher.CheckAccess())
            {
                Dispatcher.BeginInvoke(DispatcherPriority.Normal, new EventHandler<IPreviewEventArgs>(OnPreviewEnd), sender, e);
                return;
            }
            // Closes only from normal play: a player that is paused or fast-playing when it
            // reaches its end leaves the box open.
            if (m_command != null && m_status == PlayStatus.Play)
            {
                // Same call as the Escape key makes.
                m_flick.ClosePreview();
            }
        }

        private void OnPlayPause(object sender, RoutedEventArgs e)
        {
            if (m_command == null)
            {
                return;
            }
            // From Pause it resumes; from any other status it pauses.
            if (m_status == PlayStatus.Pause)
            {
                PbPreviewMgr.RaisePreviewCommand(PreviewCommandID.Play, m_command, 0);
                SetStatus(PlayStatus.Play);
            }
            else
            {
                PbPreviewMgr.RaisePreviewCommand(PreviewCommandID.Pause, m_command);
                SetStatus(PlayStatus.Pause);
            }
        }

        private void OnFastForward(object sender, RoutedEventArgs e)
        {
            // Direction +1 forward and -1 backward; StartFastPlay multiplies it into the speed
            // sent to the engine.
            StartFastPlay(PlayStatus.Foward, 1);
        }

        private void OnRewind(object sender, RoutedEventArgs e)
        {
            StartFastPlay(PlayStatus.Backward, -1);
        }

        /// <summary>
        /// The first press plays at x2; each further press in the same direction takes the next
        /// rate (4, 10, then 2 again).
        /// </summary>
        private void StartFastPlay(PlayStatus status, double direction)
        {
            if (m_command == null)
            {
                return;
            }
            // The same direction pressed again while fast-playing takes the next rate; a change of
            // direction, or a press from play or pause, starts at FastwardRate.RESETVALUE.
            IFastwardRate rate = (m_status == status && m_fastRate != null) ? m_fastRate.NextRate : new FastwardRate(FastwardRate.RESETVALUE);
            rate.Direction = direction;
            SetStatus(status);
            m_fastRate = rate;
            m_seekBar.PlayRate = rate.Rate;
            // The engine gets a signed whole speed, rate times direction: rate 4 backward sends
            // -4; the cast truncates any fraction toward zero.
            PbPreviewMgr.RaisePreviewCommand(PreviewCommandID.StartFWDPlay, m_command, (int)(rate.Rate * rate.Direction));
        }

        private void OnKomaForward(object sender, RoutedEventArgs e)
        {
            // Steps from the last known frame, which OnPreviewPlay and CueFrame keep up to date.
            CueFrame(m_currentFrame + FRAME_STEP);
        }

        private void OnKomaBackward(object sender, RoutedEventArgs e)
        {
            CueFrame(m_currentFrame - FRAME_STEP);
        }

        private void OnSeekBarMouseUp(object sender, MouseButtonEventArgs e)
        {
            // Maps the thumb position back to frames: 0.5 with 600 frames cues frame 300.
            if (m_seekBar.Maximum > 0)
            {
                CueFrame(m_seekBar.Value / m_seekBar.Maximum * m_totalFrames);
            }
        }

        private void CueFrame(double frame)
        {
            if (m_command == null || m_totalFrames <= 0)
            {
                return;
            }
            // Clamped to 0 through total minus 1: with 600 frames a request for 650 cues 599, and
            // -1 cues 0.
            m_currentFrame = Math.Max(0, Math.Min(frame, m_totalFrames - 1));
            PbPreviewMgr.RaisePreviewCommand(PreviewCommandID.Cue, m_command, m_currentFrame, 1, 0);
            // The thumb moves at once instead of waiting for the next position report.
            m_seekBar.Value = m_currentFrame / m_totalFrames * m_seekBar.Maximum;
        }

        #endregion

        private void OnClockWise(object sender, RoutedEventArgs e)
        {
            m_flick.ClockWise();
        }

        private void OnAntiClockWise(object sender, RoutedEventArgs e)
        {
            m_flick.Anti_ClockWise();
        }

        private void OnPreviousClick(object sender, RoutedEventArgs e)
        {
            SwitchMaterial(-1);
        }

        private void OnNextClick(object sender, RoutedEventArgs e)
        {
            SwitchMaterial(1);
        }

        /// <summary>
        /// Steps through the tray's list with wrap-around, as the tray's own handler moves its index.
        /// </summary>
        private void SwitchMaterial(int step)
        {
            // The tray's bound list gives the order; with fewer than two items there is nothing to
            // step to.
            ItemsControl list = PbMaterialMgr.GetBindingItemsControl();
            if (m_isClosing || m_material == null || list == null || list.Items.Count < 2)
            {
                return;
            }
            // -1 when the shown material is no longer in the list; there is no switch then.
            int index = list.Items.IndexOf(m_material);
            if (index < 0)
            {
                return;
            }
            // Adding Count before the modulo keeps the index from going negative: back from 0 of 5
            // items gives (0 - 1 + 5) % 5 = 4, forward from 4 gives 0.
            IMaterialAdvanceBase material = list.Items[(index + step + list.Items.Count) % list.Items.Count] as IMaterialAdvanceBase;
            if (material == null)
            {
                return;
            }
            bool isChecked = false;
            if (SwitchPicEvent != null)
            {
                // The left tray gets Front/Next, the material tray SwichPicUP/SwichPicDown.
                SwichPicDirect direct = step < 0
                    ? (m_isLeftTray ? SwichPicDirect.Front : SwichPicDirect.SwichPicUP)
                    : (m_isLeftTray ? SwichPicDirect.Next : SwichPicDirect.SwichPicDown);
                // Raised before the switch with the current check state; without a handler the new
                // material starts unchecked.
                SwitchPicEvent(direct, m_flick.IsMaterialChecked, out isChecked);
            }
            // The old player is released before m_material changes, so its callbacks stop and
            // StartPlay asks for a player for the new file.
            StopPlay();
            m_material = material;
            // Keeps the manager's current play material the same as the one shown.
            PbMaterialMgr.SetCurrentPlayMaterial(material);
            m_flick.IsMaterialChecked = isChecked;
            ShowMaterialInfo();
            m_flick.previewInitial(material, material is IStillPicture);
            StartPlay(0);
        }

        private void OnKeyDown(object sender, KeyEventArgs e)
        {
            switch (e.Key)
            {
                case Key.Left:
                case Key.Up:
                    SwitchMaterial(-1);
                    break;
                case Key.Right:
                case Key.Down:
                    SwitchMaterial(1);
                    break;
                case Key.Space:
                    // Space goes through the button handler, which does nothing while there is no
                    // player.
                    OnPlayPause(this, e);
                    break;
                case Key.Escape:
                    m_flick.ClosePreview();
                    break;
                default:
                    // Other keys return before e.Handled is set, so they go on to the controls
                    // below.
                    return;
            }
            e.Handled = true;
        }

        private void OnBeforeClose(bool isChecked, out Rect closePoint)
        {
            // The start rectangle is the default target; a beforeCloseLightBox handler gets the
            // check state and replaces it with the rectangle it returns.
            closePoint = m_startRect;
            if (beforeCloseLightBox != null)
            {
                beforeCloseLightBox(isChecked, out closePoint);
            }
        }

        /// <summary>
        /// The flick element has begun to shrink: the video stops now, and the tray is told once
        /// the animation is over.
        /// </summary>
        private void OnFlickClose(object sender, RoutedEventArgs e)
        {
            // Set first so that no switch can start a new player during the fade.
            m_isClosing = true;
            StopPlay();
            m_buttons.Visibility = Visibility.Hidden;
            m_seekBar.Visibility = Visibility.Hidden;
            // A new timer for each close; the Tick handler stops it, so ClosePreviewMaterial is
            // raised once per close.
            DispatcherTimer timer = new DispatcherTimer { Interval = TimeSpan.FromMilliseconds(FADE_MILLISECONDS) };
            timer.Tick += delegate
            {
                timer.Stop();
                // The play buttons' bindings are cleared at the end of the fade, before the tray
                // is told.
                m_buttons.ClearAllDataBinding();
                if (ClosePreviewMaterial != null)
                {
                    ClosePreviewMaterial();
                }
            };
            timer.Start();
        }
    }
}
