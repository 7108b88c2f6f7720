/*
 * A WPF user control that drives a preview player for either a project timeline or a single movie
 * file, and keeps a seek bar and mm:ss labels in step with it. Play, pause, fast, slow and stop
 * requests all end in ChangeTimelineStatus, which sends a command through PbPreviewMgr and then
 * records the new PlayStatus. BindingPlayer and BindingPlayCommand get a command and handler pair
 * from PbProjectMgr, and RoutingRelease hands it back. While TimelineStatus.IsEditScence is true
 * no player is bound, and the first play or seek request binds one through CheckEditScence before
 * running itself again. Player callbacks are moved to the dispatcher thread, update the slider and
 * labels, and are raised again as this control's events.
 */
using System;
using System.Windows;
using System.Windows.Input;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;
using System.ComponentModel;
using PbAreas;
using PbCore;
using PbControls;
using Poolbar.DataSource.PreviewData;
using Poolbar.DataSource.MusicData;
using Poolbar.DataSource.ProjectData;
using System.Windows.Interop;

namespace Briradex.PoolBar.Area.Preview
{
    /// <summary>
    /// Interaction logic for PlayerArea.xaml
    /// </summary>

    public partial class PlayerArea : UserControl, INotifyPropertyChanged, IPowerLimit
    {
        // シークの時、設定した再生のスタート位置が0なら1に変える。
        private const long M_STARTPOINT = 1L;

        // 高速、コマ送り、巻き戻しの高速再生
        private const long M_FORWARD = 2L;
        /// <summary>
        /// Rate sent to the player for backward scanning. ShowPlayRate drops the sign, so forward
        /// and backward both show as X2.
        /// </summary>
        private const long M_BACKWARD = -2L;
        //Preview　handler
        private PreviewHandler m_previewHander;
        //Preview　command
        private PreviewCommand m_previewCommand;
        //Preview slow rate
        private ITimelinePreviewRate m_SlowRate;
        //Timeline status
        private TimelineStatus m_TimelineStatus;
        //Preview is initialized?
        private bool m_IsInit = false;
        //Prewie quality change?
        private bool m_IsPreviewQualityChanging = false;
        //Is slider line visibility 
        private bool m_IsLineShow = true;
        //Slider is draged
        private bool m_isDrag = false;
        //seekbar移動最少単位　単位:frame
        private double m_MoveRate =  0;
        //TotalTime Length　単位:ms
        private double m_TotaTimelength = 0;
        //Total frames   単位:frame
        private ulong m_totalFrames = 0;
        //seekbar currentvalue        単位:frame
        private double m_currentFrame = 1;
        //TotalTime                 表示用
        private string m_TotalTime = "00:00";
        //Current time      　　　       表示用
        private string m_PassedTime = "00:00";
        //テMovie再生の場合必要      timecode計算用
        private ulong m_currentTime = 0;
        //Is timeline
        private bool m_isTimeLine = true;
        //Preview movie file path
        private string m_mp4FilePath = string.Empty;
        //Parent window key
        private string m_parentWinKey = string.Empty;
        //Is preview main window
        private bool m_isPreviewMainWindow = true;
        //Is release play
        private bool m_IsReleasePlay = true;
        //Timeline　Contexmenu
        private MoviePreviewContextMenu m_MoviePreviewContextMenu = null;
        //Player Height
        private double m_PlayerHeight = 0;
        //Player Width
        private double m_PlayerWidth = 0;
        //Player aspect
        private double m_PlayerAspect = 0;
        //Player change enable
        private bool m_EnablePlayerChange = true;
        //Prview size store
        private Size m_ArrangeSize = Size.Empty;
        //Power managemeng TurnOff flag
        private bool m_IsWinLock = false;
        //Edit state flag.Disnable to adjust seekbar.
        private bool m_IsEditState = false;
        //Win type
        private PlayerWindType m_playerWindType = PlayerWindType.Customize;

        /// <summary>
        /// NlSEの機能の一部を分けないと無理ですので
        /// </summary>
        private bool m_ChildToMainFlag = false;

        /// <summary>
        /// Milliseconds at the current slider position, taken from CurrentFrame. The setter only
        /// stores m_currentTime, and the getter does not read that field.
        /// </summary>
        public ulong CurrentTime
        {
            // Frame position scaled to time, e.g. CurrentFrame 150 of 300 frames with a 10000 ms
            // length gives 5000 ms.
            get { return (ulong)(CurrentFrame * m_TotaTimelength / m_totalFrames); }
            set { m_currentTime = value; }
        }

        #region members

        // Timeline project play status
        private PlayStatus m_TimelinePlayStatus = PlayStatus.Pause;
        // Timeline preview seek bar status
        private PreviewWindowState m_CurrentPreviewState = PreviewWindowState.Iddle;
        #endregion

        #region
        /// <summary>
        /// InitializeComponent must run first, because InitPrivateMember and InitRegistEvent touch
        /// TimelineSeekbar and TimelineStatus, which exist only after the XAML is loaded.
        /// </summary>
        public PlayerArea()
        {
            // play area init
            InitializeComponent();
            // set value to play area member
            InitPrivateMember();
            // play area resist event handler
            InitRegistEvent();
        }
        #endregion
        #region play display control
        /// <summary>
        /// Backward play
        /// </summary>
        public void BackwardPreview()
        {
            // When no player is bound, CheckEditScence binds one, calls this same method again and
            // returns true. The inner call sees IsEditScence false and does the work, so this
            // outer call must stop here.
            if (CheckEditScence(BackwardPreview))
            {
                return;
            }
            // The wait cursor is keyed by the parent window key and is turned on for the duration
            // of the command.
            WndWaitHook.GetWaitHook( m_parentWinKey ).ChangeWaitCursor( true );
            // A second Backward request while already scanning backward only toggles the cursor.
            // No command is sent and no event is raised.
            if (PlayStatus.Backward != PlayStatus)
            {
                // The Backward branch of ChangeTimelineStatus sends M_BACKWARD on its own, so the
                // parameter passed here is not read there.
                ChangeTimelineStatus(PlayStatus.Backward, M_BACKWARD);
                ShowPlayRate(M_BACKWARD);
                // Tells the edit button area that the play status changed, so it can update its
                // buttons.
                if (ButtonStatusChangeVisibile != null)
                {
                    ButtonStatusChangeVisibile(this, new EventArgs());
                }
            }
            WndWaitHook.GetWaitHook( m_parentWinKey ).ChangeWaitCursor( false );
        }
        /// <summary>
        /// Backward slow play
        /// </summary>
        public void BWSlowPreview()
        {
            if (CheckEditScence(BWSlowPreview))
            {
                return;
            }

            WndWaitHook.GetWaitHook( m_parentWinKey ).ChangeWaitCursor( true );
            // Entering slow backward from any other mode clears SlowRate, so the speed starts
            // again from TimelinePreviewRate.GetCurrentRate. Each later press while already in
            // slow backward steps to SlowRate.NextRate.
            if (PlayStatus.SlowBackward != PlayStatus)
            {
                SlowRate = null;
                PlayStatus = PlayStatus.SlowBackward;
            }

            if (null == SlowRate)
            {
                SlowRate = TimelinePreviewRate.GetCurrentRate();
            }
            else
            {
                SlowRate = SlowRate.NextRate;
            }
            // SlowBackward is not in ChangeTimelineStatus's same-status check, so the command is
            // sent on every press even though PlayStatus was already set above. That branch
            // recomputes -1 / SlowRate.Rate from SlowRate itself.
            ChangeTimelineStatus(PlayStatus.SlowBackward, -1 / SlowRate.Rate);
            if (ButtonStatusChangeVisibile != null)
            {
                ButtonStatusChangeVisibile(this, new EventArgs());
            }

            WndWaitHook.GetWaitHook( m_parentWinKey ).ChangeWaitCursor( false );
        }
        /// <summary>
        /// Play slow play
        /// </summary>
        public void FDSlowPreview()
        {
            if (CheckEditScence(FDSlowPreview))
            {
                return;
            }

            WndWaitHook.GetWaitHook( m_parentWinKey ).ChangeWaitCursor( true );
            // Same rate stepping as BWSlowPreview: the first press in this mode takes the current
            // rate, and each repeat advances to NextRate.
            if (PlayStatus.SlowFoward != PlayStatus)
            {
                SlowRate = null;
                PlayStatus = PlayStatus.SlowFoward;
            }

            if (null == SlowRate)
            {
                SlowRate = TimelinePreviewRate.GetCurrentRate();
            }
            else
            {
                SlowRate = SlowRate.NextRate;
            }
            // SlowRate is non-null here, which ChangeTimelineStatus needs for its SlowFoward
            // branch.
            ChangeTimelineStatus(PlayStatus.SlowFoward, 1 / SlowRate.Rate);
            if (ButtonStatusChangeVisibile != null)
            {
                ButtonStatusChangeVisibile(this, new EventArgs());
            }

            WndWaitHook.GetWaitHook( m_parentWinKey ).ChangeWaitCursor( false );
        }
        /// <summary>
        /// Play fast play
        /// </summary>
        public void ForwardPreview()
        {
            if (CheckEditScence(ForwardPreview))
            {
                return;
            }

            WndWaitHook.GetWaitHook( m_parentWinKey ).ChangeWaitCursor( true );

            // A repeated Forward request while already scanning forward sends nothing, and the
            // rate label stays as it is.
            if (PlayStatus.Foward != PlayStatus)
            {
                ChangeTimelineStatus(PlayStatus.Foward, M_FORWARD);
                ShowPlayRate(M_FORWARD);

                if (ButtonStatusChangeVisibile != null)
                {
                    ButtonStatusChangeVisibile(this, new EventArgs());
                }
            }

            WndWaitHook.GetWaitHook( m_parentWinKey ).ChangeWaitCursor( false );
        }
        /// <summary>
        /// Puse preview
        /// </summary>
        public void PausePreview()
        {
            // The requested status is recorded before any binding. If CheckEditScence has to bind
            // a new player, previewHander_OnPreviewStart later applies this Pause from
            // TimelineStatus.PlayStatus.
            TimelineStatus.PlayStatus = PlayStatus.Pause;
            if (CheckEditScence(PausePreview))
            {
                return;
            }

            // Pause acts only from playing or scanning states. From Pause, Stop, StartUp or
            // EndInit the call does nothing beyond the status recorded above.
            if (PlayStatus.Play == m_TimelinePlayStatus || (PlayStatus.SlowFoward == m_TimelinePlayStatus)
                || (PlayStatus.SlowBackward == m_TimelinePlayStatus)
                || (PlayStatus.Foward == m_TimelinePlayStatus) 
                || (PlayStatus.Backward == m_TimelinePlayStatus))
            {
                // In edit state the player was bound with PlayStatus.Nothing and has not reported
                // its start yet, so only the indicator is changed. The start handler will send the
                // real command.
                if (!m_IsEditState)
                    ChangeTimelineStatus(PlayStatus.Pause, null);
                else
                    this.PlayStatus = PlayStatus.Pause;

                // ButtonStatusChangeVisibile is raised only when something changed. A missing
                // subscriber simply ends the method.
                if (ButtonStatusChangeVisibile == null)
                {
                    return;
                }

                ButtonStatusChangeVisibile(this, new EventArgs());
            }
        }
        /// <summary>
        /// Play preview
        /// </summary>
        public void PlayPreview()
        {
            // Recording Play first means a player bound by CheckEditScence starts in Play once its
            // start callback arrives.
            TimelineStatus.PlayStatus = PlayStatus.Play;
            if (CheckEditScence(PlayPreview))
            {
                return;
            }

            // Play is accepted from every listed idle or scanning state but not from Play itself,
            // so repeated presses do nothing.
            if ((PlayStatus.Pause == m_TimelinePlayStatus) || (PlayStatus.StartUp == m_TimelinePlayStatus)
                || (PlayStatus.EndInit == m_TimelinePlayStatus) || (PlayStatus.Stop == m_TimelinePlayStatus)
                || (PlayStatus.SlowFoward == m_TimelinePlayStatus) || (PlayStatus.SlowBackward == m_TimelinePlayStatus)
                || (PlayStatus.Backward == m_TimelinePlayStatus)
                || (PlayStatus.Foward == m_TimelinePlayStatus))
            {
                if (!m_IsEditState)
                {
                    // The Play branch of ChangeTimelineStatus always sends 0 as its argument, so
                    // M_STARTPOINT is not read there. The rate label is cleared because normal
                    // speed has none.
                    ChangeTimelineStatus(PlayStatus.Play, M_STARTPOINT);
                    HidePlayRate();
                }
                else
                    this.PlayStatus = PlayStatus.Play;

                // Normal play raises ButtonStatusChangeHidden, while every other mode raises
                // ButtonStatusChangeVisibile.
                if (ButtonStatusChangeHidden == null)
                {
                    return;
                }

                ButtonStatusChangeHidden(this, new EventArgs());
            }
        }
        /// <summary>
        /// Stop preview
        /// </summary>
        public void StopPreview()
        {
            // StopPreview does not go through CheckEditScence, so it never binds a player.
            WndWaitHook.GetWaitHook( m_parentWinKey ).ChangeWaitCursor( true );
            // The first call sends Pause unless already paused. The Stop branch then sends Stop
            // but records Pause, so after this method PlayStatus reads Pause and not Stop.
            ChangeTimelineStatus(PlayStatus.Pause, null);
            ChangeTimelineStatus(PlayStatus.Stop, null);
            // Resets the remembered frame, the slider and the passed-time label to the start, so a
            // later bind begins at frame 0.
            TimelineStatus.BeforeEditFrame = 0;
            TimelineSeekbar.CurrentSlider.Value = 0;
            PassedTime = TimeStringConverter.MsecToMMSS(0);
            if (ButtonStatusChangeVisibile == null)
            {
                return;
            }

            ButtonStatusChangeVisibile(this, new EventArgs());
        }
        /// <summary>
        /// Is 3D mode detect
        /// </summary>
        public void Is3DModeDetect()
        {
            // Picks the stereo helper for the selected 3D device. The StartUp and FullScreenMode
            // branches of ChangeTimelineStatus read its DisplayOption.
            PbProjectMgr.Stereo3DPlayHelper = S3DDevicePlayerHelperFactory.CreateS3DDevicePlayerHelper(PbProjectMgr.Selected3DDevice);
        }
        /// <summary>
        /// start preview
        /// </summary>
        /// <param name="dFrame">The focus index</param>
        public void StartPreivew(double dFrame)
        {
            // The helper is refreshed before StartUp because the Start command sends its
            // DisplayOption when 3D play is on.
            Is3DModeDetect();
            // Skipped if PlayStatus is already StartUp. dFrame must be a double, because the
            // StartUp branch unboxes it as one.
            ChangeTimelineStatus(PlayStatus.StartUp, dFrame);
        }
        /// <summary>
        /// end preview
        /// </summary>
        public void EndPreivew()
        {
            // Sends End and records EndInit as the status, after which PlayPreview accepts a new
            // Play.
            ChangeTimelineStatus(PlayStatus.EndInit, null);
        }

        /// <summary>
        /// Is fullscreen mode
        /// </summary>
        /// <param name="isFullScreenMode"></param>
        public void SetFullScreenMode(bool isFullScreenMode)
        {
            // The FullScreenMode branch reads PbProjectMgr.IsCurrent3DPlay itself, and this class
            // never stores FullScreenMode into PlayStatus.
            ChangeTimelineStatus(PlayStatus.FullScreenMode, isFullScreenMode);
        }

        /// <summary>
        /// Replays one of the public play actions for a saved status, including their edit-scene
        /// handling. Stop, StartUp, EndInit, Nothing and other values are ignored.
        /// </summary>
        public void RestoreTimelineStatus(PlayStatus status)
        {
            switch (status)
            {
                case PlayStatus.Play:
                    PlayPreview();
                    break;
                case PlayStatus.Pause:
                    PausePreview();
                    break;
                case PlayStatus.Backward:
                    BackwardPreview();
                    break;
                case PlayStatus.Foward:
                    ForwardPreview();
                    break;
                case PlayStatus.SlowBackward:
                    BWSlowPreview();
                    break;
                case PlayStatus.SlowFoward:
                    FDSlowPreview();
                    break;
                default:
                    break;
            }
        }

        #endregion

        #region Set preview status

        /// <summary>
        /// Set preview status(From edit area)
        /// </summary>
        /// <param name="currentFrame"></param>
        public void SetPlayFrame(double currentFrame)
        {
            // With a bound player this seeks at once. In the edit scene it only stores the frame
            // and moves the slider and label, and the frame is used when CheckEditScence later
            // binds a player.
            if (!TimelineStatus.IsEditScence)
            {
                SeekCurrentFrame(currentFrame);
            }
            else
            {
                TimelineStatus.BeforeEditFrame = currentFrame;
                // Uses TimelineStatus.AllFrames (preview frames), e.g. frame 150 of 300 with
                // Maximum 10000 puts the slider at 5000, and the label at half of
                // m_TotaTimelength.
                TimelineSeekbar.Value = (currentFrame / TimelineStatus.AllFrames) * TimelineSeekbar.CurrentSlider.Maximum;
                PassedTime = TimeStringConverter.MsecToMMSS((ulong)((TimelineSeekbar.Value / TimelineSeekbar.CurrentSlider.Maximum) * m_TotaTimelength));
            }
        }

        public void SetPlayFrame(IRange iRange)
        {
            // Targets the middle of the range, e.g. FrameBegin 100 with FrameDuration 50 gives
            // frame 125. It is then handled like the double overload.
            double currentFrame = iRange.FrameBegin + iRange.FrameDuration / 2;
            if (!TimelineStatus.IsEditScence)
            {
                SeekCurrentFrame(currentFrame);
            }
            else
            {
                TimelineStatus.BeforeEditFrame = currentFrame;
                TimelineSeekbar.Value = (currentFrame / TimelineStatus.AllFrames) * TimelineSeekbar.CurrentSlider.Maximum;
                PassedTime = TimeStringConverter.MsecToMMSS((ulong)((TimelineSeekbar.Value / TimelineSeekbar.CurrentSlider.Maximum) * m_TotaTimelength));
            }
        }
        #endregion

        #region Unbind player

        /// <summary>
        /// Unbind player
        /// </summary>
        public void ReleaseTimeline()
        {
            // A second call while already released does nothing. Setting IsEditScence before
            // releasing makes the next play or seek request rebind through CheckEditScence.
            if (TimelineStatus.IsEditScence)
            {
                return;
            }

            TimelineStatus.IsEditScence = true;
            RoutingRelease();
         }

        /// <summary>
        /// Wait and ReleasePlayHandle
        /// </summary>
        public void ReleasePlayHandle()
        {
            // Does nothing unless both the command and the handler are held, so it is harmless to
            // call twice.
            if ((null != m_previewCommand) && (null != m_previewHander))
            {
                // Black shows in the player area while no video is attached. BindingPlayCommand
                // makes it transparent again.
                this.playBorder.Background = Brushes.Black;
                // The mouse handlers were attached only for the main preview window in
                // RegistPreviewEventHander, so they are removed under the same condition.
                if (PbProjectMgr.MoviePreviewWindow != null && m_isPreviewMainWindow)
                {
                    PbProjectMgr.MoviePreviewWindow.OnMouseRightClick -= this.MoviePreviewWindow_OnMouseRightClick;
                    PbProjectMgr.MoviePreviewWindow.OnMouseDoubleClick -= this.PlayerAreaMouseDoubleClick;
                    PbProjectMgr.MoviePreviewWindow.OnMouseLeftClick -= this.PlayerAreaMouseLeftClick;
                }
                // Removes the handlers RegistPreviewEventHander added, including the face-detect
                // one, so a later bind does not receive callbacks twice.
                PbPreviewMgr.ReleasePreviewStart(m_previewHander, previewHander_OnPreviewStart);
                PbPreviewMgr.ReleasePreviewPlay(m_previewHander, previewHander_OnPreviewPlay);
                PbPreviewMgr.ReleasePreviewEnd(m_previewHander, previewHander_OnPreviewEnd);
                PbPreviewMgr.ReleasePreviewError(m_previewHander, previewHander_OnPreviewError);
                PbPreviewMgr.ReleasePreviewSeefrontFaceDetect( m_previewHander, previewHander_OnPreviewSeefrontFaceDetect );

                m_previewCommand = null;
                m_previewHander = null;

                // Unlike RoutingRelease, this also detaches the playBorder content and releases
                // the preview window instead of calling PbProjectMgr.ReleasePlayWindow.
                this.playBorder.Child = null;

                PbProjectMgr.SetPreviewPostion();
                PbProjectMgr.MoviePreviewWindow.ReleaseWindow();

                // Marks the player as released, which lets the next OnPreviewStart apply its setup
                // and lets playBorder_SizeChanged resize the area again.
                this.m_IsReleasePlay = true;
            }
        }
        #endregion

        #region Reload player

        /// <summary>
        /// Reload player with a movie file
        /// </summary>
        /// <param name="filePath"></param>
        public void ReloadMp4Player(string filePath)
        {
            // Switches to movie-file mode. The path must be stored before BindingPlayCommand,
            // which reads m_mp4FilePath.
            m_isTimeLine = false;
            m_mp4FilePath = filePath;
            // Any current player is released before the new binding.
            RoutingRelease();
            // IsAwaysWait keeps the wait cursor up until previewHander_OnPreviewStart or a failed
            // bind clears it.
            WndWaitHook.GetWaitHook(m_parentWinKey).IsAwaysWait = true;
            WndWaitHook.GetWaitHook(m_parentWinKey).ChangeWaitCursor(true);

            // Movie binding reports BindingType.Developer, so it takes the Developer branch of
            // BindingPlayer with Play requested at frame 1.
            if (BindingPlayer(m_isTimeLine, PlayStatus.Play, 1))
            {
                TimelineStatus.IsEditScence = false;
                if (null != m_MoviePreviewContextMenu)
                {
                    // The quality menu item is turned off for movie files and turned on again by
                    // ReloadTimeLinePlayer.
                    m_MoviePreviewContextMenu.IsEnabledQualityItem = false;
                }
            }
        }

        /// <summary>
        /// Reload movie player at a frame with a play status
        /// </summary>
        /// <param name="frame"></param>
        /// <param name="playStatus"></param>
        public void ReloadMp4Player(double frame, PlayStatus playStatus)
        {
            // Same as the path-only overload but keeps the stored path and starts at the given
            // frame and status.
            WndWaitHook.GetWaitHook(m_parentWinKey).IsAwaysWait = true;
            WndWaitHook.GetWaitHook(m_parentWinKey).ChangeWaitCursor(true);
            m_isTimeLine = false;
            RoutingRelease();

            if (BindingPlayer(m_isTimeLine, playStatus, frame))
            {
                TimelineStatus.IsEditScence = false;
                if (null != m_MoviePreviewContextMenu)
                {
                    m_MoviePreviewContextMenu.IsEnabledQualityItem = false;
                }
            }
        }

        /// <summary>
        /// Reload timeline player at a frame with a play status
        /// </summary>
        /// <param name="frame"></param>
        /// <param name="playStatus"></param>
        public void ReloadTimeLinePlayer(double frame, PlayStatus playStatus)
        {
            // Makes previewHander_OnPreviewPlay ignore exactly one following play callback,
            // including its PreviewPlay event. Unlike the movie reloads, this method does not call
            // RoutingRelease first.
            m_ChildToMainFlag = true;
            WndWaitHook.GetWaitHook(m_parentWinKey).IsAwaysWait = true;
            WndWaitHook.GetWaitHook(m_parentWinKey).ChangeWaitCursor(true);
            m_isTimeLine = true;

            if (BindingPlayer(m_isTimeLine, playStatus, frame))
            {
                TimelineStatus.IsEditScence = false;
                if (null != m_MoviePreviewContextMenu)
                {
                    m_MoviePreviewContextMenu.IsEnabledQualityItem = true;
                }
            }
        }

        #endregion
        #region Preview event handler
        /// <summary>
        /// ButtonFocusHandler takes no arguments and is raised to hand keyboard focus back to the
        /// buttons.
        /// </summary>
        public delegate void ButtonFocusHandler();
        /// <summary>
        /// Signature of the parameterless play actions that CheckEditScence calls again after
        /// binding a player.
        /// </summary>
        public delegate void EditScenceHandler();
        /// <summary>
        /// Signature of the seekbar mouse-down handler, which the second CheckEditScence overload
        /// calls again with the original sender and arguments.
        /// </summary>
        public delegate void EditScenceSenderHandler(object sender, RoutedEventArgs e);

        /// <summary>
        /// Preview end.when receive the preview end message.then trigger the event
        /// </summary>
        public event PreviewEventHandler PreviewEnd;

        /// <summary>
        /// Preview error.when receive the preview error message.then trigger the event
        /// </summary>
        public event PreviewEventHandler PreviewError;

        /// <summary>
        /// Preview play.when receive the preview next message.then trigger the event
        /// </summary>
        public event PreviewEventHandler PreviewPlay;

        /// <summary>
        /// Preview start.when receive the preview start message.then trigger the event
        /// </summary>
        public event PreviewEventHandler PreviewStart;

        /// <summary>
        /// When Preview trapbar stop,the event handler sends the message.
        /// Notify to the edit button area.
        /// </summary>
        public event EventHandler ButtonStatusChangeHidden;

        /// <summary>
        /// When Preview status change,the event handler sends the message.
        /// Notify to the edit button area.
        /// </summary>
        public event EventHandler ButtonStatusChangeVisibile;

        /// <summary>
        /// Timeline playarea focus.
        /// Notify to the project area.
        /// </summary>
        public event ButtonFocusHandler ButtonFocus;

        /// <summary>
        /// Power management manager.
        /// Notify to the main window.
        /// </summary>
        public event EventHandler PowerManagerTrigger;

        /// <summary>
        /// Double click event.
        /// Notify to the main window.
        /// </summary>
        public event MouseButtonEventHandler PlayerDoubleClick;

        /// <summary>
        /// Left click event.
        /// Notify to the main window.
        /// </summary>
        public event MouseButtonEventHandler PlayerLeftClick;

        #endregion

        #region interface member
        /// <summary>
        /// Total time (mm:ss)
        /// </summary>
        public string TotalTime
        {
            get
            {
                return m_TotalTime;
            }
            set
            {
                // Property setters here raise PropertyChanged so that bindings in the XAML show
                // the new value.
                m_TotalTime = value;
                this.OnPropertyChanged("TotalTime");
            }
        }
        /// <summary>
        /// Timeline preview play status
        /// </summary>
        public PlayStatus PlayStatus 
        { 
            // This is the indicator status shown by the control. TimelineStatus.PlayStatus is the
            // status to apply when a newly bound player starts, and the two can differ.
            get
            {
                return m_TimelinePlayStatus;
            }
            set
            {
                m_TimelinePlayStatus = value;
                this.OnPropertyChanged("PlayStatus");
            }
        }
        /// <summary>
        /// timeline preview status interface member.Current is need for "rap-timelineControl"
        /// </summary>
        public ITimelineStatus TimelineStatus
        {
            // Created on first access. InitPrivateMember already touches it from the constructor,
            // so it exists before any event handler runs.
            get
            {
                if (null == m_TimelineStatus)
                {
                    m_TimelineStatus = new TimelineStatus();
                }
                return m_TimelineStatus;
            }
        }

        /// <summary>
        /// Current show frame.
        /// </summary>
        public double CurrentFrame
        {
            // Every read recomputes the frame from the slider, e.g. Value 2500 of Maximum 10000
            // with 400 total frames gives 100.
            get
            {
                // A zero Maximum or zero frame count yields 0 instead of dividing by zero.
                if (0 != TimelineSeekbar.CurrentSlider.Maximum * m_totalFrames)
                    m_currentFrame = (TimelineSeekbar.Value / TimelineSeekbar.CurrentSlider.Maximum) * m_totalFrames;
                else
                    m_currentFrame = 0;
                return m_currentFrame;
            }
            set
            {
                // A value written here is stored and copied to BeforeEditFrame, but the next get
                // returns the slider-based frame whenever Maximum and frame count are non-zero.
                m_currentFrame = value;
                TimelineStatus.BeforeEditFrame = value;
            }
        }
        /// <summary>
        /// Total frames
        /// </summary>
        public ulong TotalFrames
        {
            get
            {
                return m_totalFrames;
            }
            set
            {
                // SetTimeLineSpecValue overwrites this on the next player start.
                m_totalFrames = value;
            }
        }

        /// <summary>
        /// Slow play rate
        /// </summary>
        public ITimelinePreviewRate SlowRate
        {
            get
            {
                return m_SlowRate;
            }
            set
            {
                // ChangeTimelineStatus reads Rate from this for the slow modes, so it must be set
                // before a slow status is sent.
                m_SlowRate = value;
                this.OnPropertyChanged("SlowRate");
            }
        }

        /// <summary>
        /// Passed time (mm:ss)
        /// </summary>
        public string PassedTime
        {
            get
            {
                return m_PassedTime;
            }
            set
            {
                m_PassedTime = value;
                this.OnPropertyChanged("PassedTime");
            }
        }

        /// <summary>
        /// Is slider line visible
        /// </summary>
        public bool IsLineVisibility
        {
            get
            {
                return m_IsLineShow;
            }
            set
            {
                m_IsLineShow = value;
                this.OnPropertyChanged("IsLineVisibility");
            }
        }

        /// <summary>
        /// Is preview main window
        /// </summary>
        public bool IsPreviewMainWindow
        {
            get
            {
                return m_isPreviewMainWindow;
            }
            set
            {
                m_isPreviewMainWindow = value;
            }
        }

        /// <summary>
        /// Parent window key
        /// </summary>
        public string WinKey
        {
            get
            {
                return m_parentWinKey;
            }
            set
            {
                m_parentWinKey = value;
            }
        }

        /// <summary>
        /// Player window type
        /// </summary>
        public PlayerWindType PlayerWindowType
        {
            get
            {
                return m_playerWindType;
            }
            set
            {
                m_playerWindType = value;
            }
        }
        #endregion
        /// <summary>
        /// routing release
        /// </summary>
        private void RoutingRelease()
        {
            // Does nothing unless both the command and the handler are held. Otherwise it removes
            // the mouse forwarding and the start, play, end and error handlers, then returns the
            // pair through PbProjectMgr.ReleasePlayWindow.
            if ((null != m_previewCommand) && (null != m_previewHander))
            {
                this.playBorder.Background = Brushes.Black;
                if (PbProjectMgr.MoviePreviewWindow != null && m_isPreviewMainWindow)
                {
                    PbProjectMgr.MoviePreviewWindow.OnMouseRightClick -= this.MoviePreviewWindow_OnMouseRightClick;
                    PbProjectMgr.MoviePreviewWindow.OnMouseDoubleClick -= this.PlayerAreaMouseDoubleClick;
                    PbProjectMgr.MoviePreviewWindow.OnMouseLeftClick -= this.PlayerAreaMouseLeftClick;
                }
                PbPreviewMgr.ReleasePreviewStart(m_previewHander, previewHander_OnPreviewStart);
                PbPreviewMgr.ReleasePreviewPlay(m_previewHander, previewHander_OnPreviewPlay);
                PbPreviewMgr.ReleasePreviewEnd(m_previewHander, previewHander_OnPreviewEnd);
                PbPreviewMgr.ReleasePreviewError(m_previewHander, previewHander_OnPreviewError);

                PbProjectMgr.ReleasePlayWindow( m_previewCommand, m_previewHander );
                m_previewCommand = null;
                m_previewHander = null;

                // Lets the next player's start callback run its setup again.
                this.m_IsReleasePlay = true;
            }
        }
        /// <summary>
        /// Timeline  save current status
        /// </summary>
        private void SaveTimelineStatus()
        {
            // tmp holds the indicator status before pausing and is stored as the requested status
            // at the end, so a rebound player resumes the same mode.
            PlayStatus tmp = PlayStatus;

            // While m_IsPreviewQualityChanging is true, ChangeTimelineStatus sends Pause but
            // leaves PlayStatus alone. The switch below then still sees the mode from before the
            // pause.
            ChangeTimelineStatus(PlayStatus.Pause, null);

            switch (PlayStatus)
            {
                case PlayStatus.Play:
                    // Frame from the slider, e.g. Value 5000 of Maximum 10000 with 600 frames
                    // stores 300.
                    TimelineStatus.BeforeEditFrame = (TimelineSeekbar.Value / TimelineSeekbar.CurrentSlider.Maximum) * m_totalFrames;
                    break;
                case PlayStatus.Pause:
                    TimelineStatus.BeforeEditFrame = (TimelineSeekbar.Value / TimelineSeekbar.CurrentSlider.Maximum) * m_totalFrames;
                    break;
                case PlayStatus.Stop:
                    // A stopped player is resumed from frame 0.
                    TimelineStatus.BeforeEditFrame = 0;
                    break;
                case PlayStatus.Foward:
                    TimelineStatus.BeforeEditFrame = (TimelineSeekbar.Value / TimelineSeekbar.CurrentSlider.Maximum) * m_totalFrames;
                    break;
                case PlayStatus.Backward:
                    TimelineStatus.BeforeEditFrame = (TimelineSeekbar.Value / TimelineSeekbar.CurrentSlider.Maximum) * m_totalFrames;
                    break;
                case PlayStatus.SlowFoward:
                    TimelineStatus.BeforeEditFrame = (TimelineSeekbar.Value / TimelineSeekbar.CurrentSlider.Maximum) * m_totalFrames;
                    break;
                case PlayStatus.SlowBackward:
                    TimelineStatus.BeforeEditFrame = (TimelineSeekbar.Value / TimelineSeekbar.CurrentSlider.Maximum) * m_totalFrames;
                    break;
                case PlayStatus.StartUp:
                    break;
                case PlayStatus.EndInit:
                    break;
                default:
                    break;
            }

            // The mode from before the pause becomes the status that previewHander_OnPreviewStart
            // applies after rebinding.
            TimelineStatus.PlayStatus = tmp;
        }

        /// <summary>
        /// Timeline  Init set value to private member
        /// </summary>
        private void InitPrivateMember()
        {
            // Restores the defaults the field initialisers also give. Frame 1 is used by InitPlay
            // for the first bind.
            m_MoveRate = 0;
            m_TotaTimelength = 0;
            m_totalFrames = 0;
            m_TotalTime = "00:00";
            m_PassedTime = "00:00";
            m_isTimeLine = true;
            m_mp4FilePath = string.Empty;
            m_currentFrame = 1;
            this.TimelineStatus.BeforeEditFrame = 1;
            m_isPreviewMainWindow = true;
            this.m_IsReleasePlay = true; ;
            this.m_PlayerHeight = 0.0d;
            this.m_PlayerWidth = 0.0d;
            this.m_PlayerAspect = 0.0d;
            this.m_ArrangeSize = Size.Empty;
            this.m_EnablePlayerChange = true;
            this.m_IsWinLock = false;
            m_IsEditState = false;
            m_playerWindType = PlayerWindType.Customize;
        }

        /// <summary>
        /// Resist event handler.Resist the event of control and its children.
        /// </summary>
        private void InitRegistEvent()
        {
            // Mouse-down and mouse-up handle clicks and the end of a drag. ValueChanged cues
            // frames only while m_isDrag is set.
            this.TimelineSeekbar.PreviewMouseLeftButtonDown += TimelineSeekbar_PreviewMouseLeftButtonDown;
            this.TimelineSeekbar.PreviewMouseLeftButtonUp += TimelineSeekbar_PreviewMouseLeftButtonUp;
            this.TimelineSeekbar.CurrentSlider.ValueChanged += CurrentSlider_ValueChanged;
            // Registered with handledEventsToo set to true, so Slider_DragComplete runs even when
            // another handler has already marked DragCompleted as handled.
            this.TimelineSeekbar.CurrentSlider.AddHandler(System.Windows.Controls.Primitives.Thumb.DragCompletedEvent, new DragCompletedEventHandler(Slider_DragComplete), true);
            this.Loaded += this.PlayerArea_Loaded;
            this.Unloaded += this.PlayerArea_Unloaded;
        }
        /// <summary>
        /// Figt preview screen size.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void playBorder_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            // Resizing applies only while no started player holds the area, i.e. after a release
            // and before the next start callback. It is attached only for non-main windows.
            if (this.m_IsReleasePlay)
            {
                // The latest available size is stored even when the resize takes an early return
                // below.
                m_ArrangeSize = e.NewSize;

                // If the space is smaller than the player's own size in either direction, each
                // side is clamped and CalcPreviewSize restores the aspect. For example, a 640x360
                // player in 500x400 becomes 500x360, then 500x281.25 at 16/9.
                if ((e.NewSize.Width < m_PlayerWidth) || (e.NewSize.Height < m_PlayerHeight))
                {
                    playBorder.Width = e.NewSize.Width < m_PlayerWidth ? e.NewSize.Width : m_PlayerWidth;
                    playBorder.Height = e.NewSize.Height < m_PlayerHeight ? e.NewSize.Height : m_PlayerHeight;
                    CalcPreviewSize(playBorder, e.NewSize);
                    return;
                }

                // A player that does not allow window changes keeps its own size regardless of the
                // space.
                if (!m_EnablePlayerChange)
                {
                    playBorder.Width = m_PlayerWidth;
                    playBorder.Height = m_PlayerHeight;
                    return;
                }

                double dblWidthForHeight = e.NewSize.Width;
                double dblHeightForWidth = e.NewSize.Height;

                double dblCurrentAspect = dblWidthForHeight / dblHeightForWidth;

                // With no aspect known yet, NaN sets both sides to Auto so the border follows its
                // layout.
                if (0 == m_PlayerAspect)
                {
                    playBorder.Width = double.NaN;
                    playBorder.Height = double.NaN;
                    return;
                }
                // Space wider than the player's aspect is limited by height, e.g. 1000x400 at 16/9
                // gives 711.1x400. Narrower space is limited by width instead.
                if (dblCurrentAspect > m_PlayerAspect)
                {
                    playBorder.Width = dblHeightForWidth * m_PlayerAspect;
                    playBorder.Height = dblHeightForWidth;
                }
                else
                {
                    playBorder.Width = dblWidthForHeight;
                    playBorder.Height = dblWidthForHeight / m_PlayerAspect;
                }
            }
        }

        /// <summary>
        /// Fit the preview size to the player aspect.
        /// </summary>
        /// <param name="parent"></param>
        /// <param name="newSize"></param>
        private void CalcPreviewSize(FrameworkElement parent, Size newSize)
        {
            // If the width was clamped to the new size and the height kept the player height, the
            // height is recomputed from the width. The next case is the same with the two sides
            // swapped.
            if ((parent.Width == newSize.Width) && (parent.Height == m_PlayerHeight))
            {
                parent.Height = parent.Width / m_PlayerAspect;
                return;
            }
            else if ((parent.Height == newSize.Height) && (parent.Width == m_PlayerWidth))
            {
                parent.Width = parent.Height * m_PlayerAspect;
                return;
            }
            else
            {
                // Both sides clamped: the side that is too long for the aspect is shrunk. For
                // example, 500x300 at 16/9 has ratio 1.667, below 1.778, so the height becomes
                // 281.25.
                if ((parent.Width < m_PlayerWidth) && (parent.Height < m_PlayerHeight))
                {
                    double tmp = parent.Width / parent.Height;
                    if (tmp > m_PlayerAspect)
                    {
                        parent.Width = parent.Height * m_PlayerAspect;
                    }
                    else if (tmp < m_PlayerAspect)
                    {
                        parent.Height = parent.Width / m_PlayerAspect;
                    }
                }
            }
        }

        /// <summary>
        /// preview size changed.If main window open.Then recalc preview area size.
        /// </summary>
        /// <param name="e"></param>
        private void OnTimelinePreviewSizeChanged(PreviewSizeOptionChangedEventArgs e)
        {
            // Only the stored player size changes. It is used at the next parent size change, and
            // aspect and enable flag are not refreshed here.
            if (PbProjectMgr.MoviePreviewWindow != null)
            {
                m_PlayerHeight = PbProjectMgr.MoviePreviewWindow.WindowHeight;
                m_PlayerWidth = PbProjectMgr.MoviePreviewWindow.WindowWidth;
            }
        }
        /// <summary>
        /// Preview quality is chaining
        /// </summary>
        /// <param name="e"></param>
        private void OnTimelinePreviewQualityChanging(TimelinePreviewQualityChangedEventArgs e)
        {
            // The flag is set first so that the Pause sent by SaveTimelineStatus does not
            // overwrite the indicator. The main window captures the mouse until
            // OnTimelinePreviewQualityChanged releases it.
            m_IsPreviewQualityChanging = true;
            Application.Current.MainWindow.CaptureMouse();
            WndWaitHook.GetWaitHook(m_parentWinKey).IsAwaysWait = true;
            WndWaitHook.GetWaitHook(m_parentWinKey).ChangeWaitCursor(true);
            // save before chaining status.
            SaveTimelineStatus();
            // The player is released after its status is saved. OnTimelinePreviewQualityChanged
            // rebinds it.
            RoutingRelease();
        }

        /// <summary>
        /// Preview quality changed
        /// </summary>
        /// <param name="e"></param>
        private void OnTimelinePreviewQualityChanged(TimelinePreviewQualityChangedEventArgs e)
        {
            // Only a change that raised the changing event is restored. In every case the flag is
            // cleared at the end.
            if (e.IsRaiseChangingEvent)
            {
                // If nothing has rebound the player yet, it is bound without a requested status at
                // the saved frame. The cast to long drops any fraction, e.g. 125.7 becomes 125.
                if (null == m_previewCommand)
                {
                    SaveTimelineStatus();

                    if (!BindingPlayer(m_isTimeLine, PlayStatus.Nothing, (long)TimelineStatus.BeforeEditFrame))
                    {
                        // On a failed bind, BindingPlayer has already shown the error and cleared
                        // the wait cursor, so only the flag and the mouse capture are reset here.
                        m_IsPreviewQualityChanging = false;
                        Application.Current.MainWindow.ReleaseMouseCapture();
                        return;
                    }
                }
                
                // The indicator is set to the saved status, which the player's start callback also
                // applies as a command.
                KeepIndicatorStatus();
                WndWaitHook.GetWaitHook(m_parentWinKey).IsAwaysWait = false;
                WndWaitHook.GetWaitHook(m_parentWinKey).ChangeWaitCursor(false);
                Application.Current.MainWindow.ReleaseMouseCapture();
            }
            m_IsPreviewQualityChanging = false;
        }

        /// <summary>
        /// Preview mode changing
        /// </summary>
        private void OnPreview2D3DModeChanging()
        {
            // Both the indicator and the requested status become Play while the 2D/3D mode
            // switches.
            PlayStatus = PlayStatus.Play;
            TimelineStatus.PlayStatus = this.PlayStatus;
        }

        /// <summary>
        /// Preview mode changed
        /// </summary>
        private void OnPreview2D3DModeChanged()
        {
            //recover status
            if (!PbProjectMgr.IsCurrent3DPlay)
            {
                // After switching back to 2D, playback is paused. It stays playing only when 3D
                // play is active.
                PausePreview();
            }
        }
        /// <summary>
        /// Edit scence.When  playarea.focus
        /// </summary>
        /// <param name="handler"></param>
        private bool CheckEditScence(EditScenceHandler handler)
        {
            // Returns true only when a player was bound and the handler ran again. If the bind
            // fails it returns false, and the caller carries on with its own body.
            bool result = false;
            if (TimelineStatus.IsEditScence)
            {
                // The wait cursor turned on here is cleared by the player's start callback or by a
                // failed bind.
                WndWaitHook.GetWaitHook(m_parentWinKey).ChangeWaitCursor(true);
                // Binding with PlayStatus.Nothing sets m_IsEditState, so the handler called again
                // below takes its edit-state path until the start callback applies
                // TimelineStatus.PlayStatus.
                if (!BindingPlayer(m_isTimeLine, PlayStatus.Nothing, (long)TimelineStatus.BeforeEditFrame))
                {
                    return result;
                }

                TimelineStatus.IsEditScence = false;
                handler();
                result = true;
            }

            return result;
        }
        /// <summary>
        /// Edit scence.When slider.focus
        /// </summary>
        /// <param name="e"></param>
        private bool CheckEditScence(EditScenceSenderHandler handler, object sender, RoutedEventArgs e)
        {
            // Seekbar form of the edit-scene check. The bind starts at the clicked position
            // instead of the remembered frame.
            bool result = false;
            if (TimelineStatus.IsEditScence)
            {
                WndWaitHook.GetWaitHook(m_parentWinKey).ChangeWaitCursor(true);

                // The only caller passes the seekbar's mouse-down arguments, so the cast yields
                // the click position.
                MouseButtonEventArgs updateArg = e as MouseButtonEventArgs;
                //Seekbar移動かどうかをチェック

                double updateWidth = (updateArg.GetPosition(TimelineSeekbar).X > TimelineSeekbar.CurrentSlider.Maximum ? TimelineSeekbar.CurrentSlider.Maximum : updateArg.GetPosition(TimelineSeekbar).X);
                // The click's x offset, capped at the slider Maximum, is scaled to frames, e.g. x
                // 300 with Maximum 1000 and 600 frames binds at frame 180.
                double updateValue = (updateWidth / TimelineSeekbar.CurrentSlider.Maximum) * m_totalFrames;

                if ( !BindingPlayer(m_isTimeLine, PlayStatus.Nothing, updateValue ) )
                {
                    return result;
                }

                TimelineStatus.IsEditScence = false;
                // In edit state the mouse-down handler sends no Cue but still updates the label
                // and BeforeEditFrame.
                handler( sender, e );
                result = true;
            }

            return result;
        }

        /// <summary>
        /// Set timeline length values
        /// </summary>
        /// <param name="Param"></param>
        private void SetTimeLineSpecValue(IPreviewEventArgs Param)
        {
            // A null argument leaves all lengths unchanged.
            if (null == Param)
                return;

            // Frame step as a fraction of the whole, e.g. 300 preview frames gives 1/300.
            this.m_MoveRate = Convert.ToDouble(1d / Param.PreviewFrames);
            if (m_isTimeLine)
            {
                // Timeline mode uses the reported total. Movie mode uses one less, as the existing
                // comment notes.
                m_totalFrames = Param.TotalFrames;
            }
            else
            {
                // when play mp4 use ffdshow.the preview frame number(maximum) add one
                m_totalFrames = Param.TotalFrames - 1;
            }

            // A zero Maximum is raised to 1 because seek positions are later divided by it.
            if ( 0 == TimelineSeekbar.CurrentSlider.Maximum )
                TimelineSeekbar.CurrentSlider.Maximum = 1;

            // Step size relative to the slider range, e.g. 300 frames with Maximum 10000 gives
            // 0.03.
            TimelineSeekbar.CurrentSlider.SmallChange = ((double)Param.PreviewFrames / TimelineSeekbar.CurrentSlider.Maximum);


            m_TotaTimelength = Param.TotalTimelength;
            // The length in milliseconds is shared with the project manager and shown as mm:ss.
            PbProjectMgr.CurrentMovieLength = (long)m_TotaTimelength;
            TotalTime = TimeStringConverter.MsecToMMSS(Param.TotalTimelength);

            // AllFrames comes from PreviewFrames while m_totalFrames comes from TotalFrames.
            // SetPlayFrame's edit branch and SeekMovie divide by AllFrames.
            TimelineStatus.AllFrames = (long)Param.PreviewFrames;
            TimelineStatus.TotalTimelength = (long)Param.TotalTimelength;
        }

        /// <summary>
        /// Regist preview event handler for player area
        /// </summary>
        private void RegistPreviewEventHander()
        {
            // Each bind adds these handlers and each release removes them, so binds and releases
            // must alternate.
            if (PbProjectMgr.MoviePreviewWindow != null && m_isPreviewMainWindow)
            {
                PbProjectMgr.MoviePreviewWindow.OnMouseRightClick += this.MoviePreviewWindow_OnMouseRightClick;
                PbProjectMgr.MoviePreviewWindow.OnMouseDoubleClick += this.PlayerAreaMouseDoubleClick;
                PbProjectMgr.MoviePreviewWindow.OnMouseLeftClick += this.PlayerAreaMouseLeftClick;
            }
            //Regist event
            m_previewHander.OnPreviewStart += previewHander_OnPreviewStart;
            m_previewHander.OnPreviewPlay += previewHander_OnPreviewPlay;
            m_previewHander.OnPreviewEnd += previewHander_OnPreviewEnd;
            m_previewHander.OnPreviewSeefrontFaceDetect += previewHander_OnPreviewSeefrontFaceDetect;
            m_previewHander.OnPreviewError += previewHander_OnPreviewError;
        }

        /// <summary>
        /// Own type player start
        /// </summary>
        public void InitPlay()
        {
            // Does nothing while a player is held. The main preview window starts in Play and any
            // other window in Pause, at m_currentFrame.
            if (null == m_previewCommand)
            {
                WndWaitHook.GetWaitHook(m_parentWinKey).IsAwaysWait = true;
                WndWaitHook.GetWaitHook(m_parentWinKey).ChangeWaitCursor(true);

                PlayStatus status = PlayStatus.Nothing;
                if (this.m_isPreviewMainWindow)
                {
                    status = PlayStatus.Play;
                }
                else
                {
                    status = PlayStatus.Pause;
                }

                if (BindingPlayer(m_isTimeLine, status, m_currentFrame))
                {
                    // m_IsInit is set only after a successful bind. PlayerArea_Loaded then skips
                    // power-limit registration.
                    m_IsInit = true;
                }
            }
        }

        #region Event handler

        /// <summary>
        /// Current slider value changed
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void CurrentSlider_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            // Only thumb drags cue the player here. Slider changes made in code leave m_isDrag
            // false and send nothing.
            if (this.m_isDrag)
            {
                //slider.Valueは0 - 10000 なので、Totalframeに合わせて変更する。
                double tmpCurrnetFrame = (TimelineSeekbar.Value / (TimelineSeekbar.CurrentSlider.Maximum)) * m_totalFrames;
                // The slider value is scaled to frames, e.g. Value 5000 of Maximum 10000 with 600
                // frames cues frame 300.
                PbPreviewMgr.RaisePreviewCommand(PreviewCommandID.Cue, m_previewCommand, tmpCurrnetFrame, 0, -1);
                this.PassedTime = TimeStringConverter.MsecToMMSS((ulong)((TimelineSeekbar.Value / TimelineSeekbar.CurrentSlider.Maximum) * m_TotaTimelength));
                if (PreviewPlay != null)
                {
                    PlayEventArgs args = new PlayEventArgs();
                    args.CurrentFrameIndex = (ulong)tmpCurrnetFrame;
                    PreviewPlay(sender, args);
                }
            }
        }
        /// <summary>
        /// Seek bar drag complated
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Slider_DragComplete(object sender, DragCompletedEventArgs e)
        {
            // A final Cue at the released position, sent whether or not m_isDrag was set.
            PbPreviewMgr.RaisePreviewCommand(PreviewCommandID.Cue, m_previewCommand,(TimelineSeekbar.Value / TimelineSeekbar.CurrentSlider.Maximum) * m_totalFrames, 0, 0);
            this.PassedTime = TimeStringConverter.MsecToMMSS((ulong)((TimelineSeekbar.Value / TimelineSeekbar.CurrentSlider.Maximum) * m_TotaTimelength));

            // Dropping the thumb during fast forward or backward returns to normal play and gives
            // focus back to the buttons.
            if ((PlayStatus.Foward == PlayStatus) || (PlayStatus.Backward == PlayStatus))
            {
                ChangeTimelineStatus(PlayStatus.Play, M_STARTPOINT);
                if (ButtonStatusChangeHidden != null)
                {
                    ButtonStatusChangeHidden(this, new EventArgs());
                }
                if (ButtonFocus != null)
                {
                    ButtonFocus();
                }
            }
            // The final position is remembered so a later rebind resumes there. The drag ends
            // here.
            TimelineStatus.BeforeEditFrame = (TimelineSeekbar.Value / TimelineSeekbar.CurrentSlider.Maximum) * m_totalFrames;
            this.m_isDrag = false;
        }

        /// <summary>
        /// Track bar click
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void TimelineSeekbar_PreviewMouseLeftButtonDown(object sender, RoutedEventArgs e)
        {
            // If this call bound a player, the nested call it made has already handled the click.
            if (CheckEditScence(TimelineSeekbar_PreviewMouseLeftButtonDown, sender, e))
                return;

            MouseButtonEventArgs args = (MouseButtonEventArgs)e;

            Point clickPosition = args.GetPosition((IInputElement)sender);
            // The hit test tells a click on the thumb image apart from a click on the track.
            HitTestResult hitTestResult = VisualTreeHelper.HitTest((Visual)sender, clickPosition);

            // A click on an image neither seeks nor cues. Only the image named ThumbIcon starts a
            // drag, and a player still in StartUp is paused.
            if (hitTestResult.VisualHit.GetType() == typeof(Image))
            {
                if ((hitTestResult.VisualHit as Image).Name == "ThumbIcon")
                {
                    m_isDrag = true;
                }

                if (PlayStatus.StartUp == PlayStatus)
                {
                    ChangeTimelineStatus(PlayStatus.Pause, null);
                }
                return;
            }

            //Seekbar移動かどうかをチェック
            double updateWidth = Math.Max(0, (args.GetPosition(TimelineSeekbar).X > TimelineSeekbar.CurrentSlider.Maximum ? TimelineSeekbar.CurrentSlider.Maximum : (e as MouseButtonEventArgs).GetPosition(TimelineSeekbar).X - 12.75));
            // Scaled to whole frames, e.g. width 100 of Maximum 1000 with 600 frames gives frame
            // 60.
            ulong updateValue = (ulong)((updateWidth / TimelineSeekbar.CurrentSlider.Maximum) * m_totalFrames);

            // In edit state the player has not started yet, so the click only moves the remembered
            // frame.
            if (!m_IsEditState)
            {
                PbPreviewMgr.RaisePreviewCommand(PreviewCommandID.Cue, m_previewCommand, (long)updateValue, 1, 0);
            }

            // PreviewPlay tells listeners the new frame even when no Cue was sent.
            if (null != PreviewPlay)
            {
                PlayEventArgs arg = new PlayEventArgs();
                arg.CurrentFrameIndex = updateValue;
                PreviewPlay(sender, arg);
            }

            // A click on the track ends fast scanning and returns to normal play.
            if ((PlayStatus.Backward == PlayStatus) || (PlayStatus.Foward == PlayStatus))
            {
                ChangeTimelineStatus(PlayStatus.Play, M_STARTPOINT);
                if (ButtonStatusChangeHidden != null)
                {
                    ButtonStatusChangeHidden(this, new EventArgs());
                }
            }

            // Only the indicator changes from StartUp to Pause. No command is sent.
            if (PlayStatus.StartUp == PlayStatus)
            {
                PlayStatus = PlayStatus.Pause;
            }

            // The label uses the same offset as the frame, scaled to the total length in
            // milliseconds.
            this.PassedTime = TimeStringConverter.MsecToMMSS((ulong)((updateWidth / TimelineSeekbar.CurrentSlider.Maximum) * m_TotaTimelength));
            TimelineStatus.BeforeEditFrame = (double)updateValue;
        }
        // ドラッグ終了時の処理
        private void TimelineSeekbar_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // Focus returns to the buttons after a drag only during fast scanning, and after a
            // click only during normal play.
            if (this.m_isDrag)
            {
                if ((PlayStatus.Foward == PlayStatus || (PlayStatus.Backward == PlayStatus)) && (null != ButtonFocus))
                {
                    ButtonFocus();
                }
            }
            else if (PlayStatus.Play == PlayStatus)
            {
                if (ButtonFocus != null)
                {
                    ButtonFocus();
                }
            }
            // The rate label is hidden on every button release.
            HidePlayRate();
            this.m_isDrag = false;
        }

        #endregion
        #region Timeline status
        /// <summary>
        /// Timeline status change---->Y
        /// </summary>
        /// <param name="status">change to this</param>
        /// <param name="param">command param</param>
        private void ChangeTimelineStatus(PlayStatus status, object param)
        {
            // StartUp, Play, Pause, Stop and FullScreenMode are skipped when already current. Fast
            // and slow statuses are sent again every time, which is how a new slow rate reaches
            // the player.
            switch (status)
            {
                //when current status==new status.no op
                case PlayStatus.StartUp:
                case PlayStatus.Play:
                case PlayStatus.Pause:
                case PlayStatus.Stop:
                case PlayStatus.FullScreenMode:
                    if (PlayStatus == status)
                    {
                        return;
                    }
                    break;
                default:
                    break;
            }

            switch (status)
            {
                case PlayStatus.StartUp:
                    // param must box a double. In 3D play the stereo helper's display option is
                    // sent, otherwise 0.
                    PbPreviewMgr.RaisePreviewCommand(PreviewCommandID.Start, m_previewCommand, (double)param,
                                                     PbProjectMgr.IsCurrent3DPlay
                                                         ? PbProjectMgr.Stereo3DPlayHelper.DisplayOption
                                                         : 0);
                    break;
                case PlayStatus.Play:
                    PbPreviewMgr.RaisePreviewCommand(PreviewCommandID.Play, m_previewCommand,0);
                    break;
                case PlayStatus.Pause:
                    PbPreviewMgr.RaisePreviewCommand(PreviewCommandID.Pause, m_previewCommand);
                    break;
                case PlayStatus.Stop:
                    PbPreviewMgr.RaisePreviewCommand(PreviewCommandID.Stop, m_previewCommand);
                    // Stop is sent to the player but recorded as Pause, so Pause is what
                    // PlayStatus ends up with.
                    status = PlayStatus.Pause;
                    break;
                case PlayStatus.Foward:
                    // Forward and Backward both use StartFWDPlay, with the sign of the rate giving
                    // the direction.
                    PbPreviewMgr.RaisePreviewCommand(PreviewCommandID.StartFWDPlay, m_previewCommand, M_FORWARD);
                    break;
                case PlayStatus.Backward:
                    PbPreviewMgr.RaisePreviewCommand(PreviewCommandID.StartFWDPlay, m_previewCommand, M_BACKWARD);
                    break;
                case PlayStatus.SlowFoward:
                    // SlowRate must be non-null here. The slow actions set it before calling in.
                    PbPreviewMgr.RaisePreviewCommand(PreviewCommandID.StartFWDPlay, m_previewCommand, 1 / SlowRate.Rate);
                    break;
                case PlayStatus.SlowBackward:
                    PbPreviewMgr.RaisePreviewCommand(PreviewCommandID.StartFWDPlay, m_previewCommand, -1 / SlowRate.Rate);
                    break;
                case PlayStatus.EndInit:
                    PbPreviewMgr.RaisePreviewCommand(PreviewCommandID.End, m_previewCommand);
                    break;
                case PlayStatus.FullScreenMode:
                    // Sends the stereo helper's display option with 1 for 3D play and 0 otherwise.
                    PbPreviewMgr.RaisePreviewCommand(PreviewCommandID.PreviewWindowToFullScreen,
                                                     m_previewCommand, PbProjectMgr.Stereo3DPlayHelper.DisplayOption,
                                                     PbProjectMgr.IsCurrent3DPlay ? 1 : 0);
                    break;
            }


            // During a quality change the command is sent but the indicator is kept for
            // SaveTimelineStatus. FullScreenMode is never stored as a play status.
            if (!m_IsPreviewQualityChanging)
            {
                if (status != PlayStatus.FullScreenMode)
                    PlayStatus = status;
            }
        }
        #endregion
        #region player manger
        /// <summary>
        ///  bind
        /// </summary>
        /// <param name="isTimeLine"></param>
        /// <param name="status"></param>
        /// <param name="frame"></param>
        /// <returns></returns>
        private bool BindingPlayer(bool isTimeLine, PlayStatus status, double frame)
        {
            // Returns false only when binding reported NullOrError. Any other result returns true.
            bool retVal = true;

            //Bind play command,if binding failed.will show a error message box
            BindingType eRes = this.BindingPlayCommand(isTimeLine);
            switch (eRes)
            {
                case BindingType.Developer:
                    //Regist event handler
                    this.RegistPreviewEventHander();

                    // A real status becomes the one applied at start. Nothing keeps the old
                    // requested status and puts the control in edit state.
                    if (PlayStatus.Nothing != status)
                    {
                        TimelineStatus.PlayStatus = status;
                        m_IsEditState = false;
                    }
                    else
                    {
                        m_IsEditState = true;
                    }

                    // A pending switch back to 2D takes its frame from the project's saved status,
                    // turns 3D play off and clears the switch.
                    if (PbProjectMgr.PLAY_STATUS_STOCK.isSetTo2D)
                    {
                        frame = PbProjectMgr.PLAY_STATUS_STOCK.frame;
                        PbProjectMgr.IsCurrent3DPlay = false;
                        PbProjectMgr.PLAY_STATUS_STOCK.isSetTo2D = false;
                    }

                    // The start frame is remembered so the start callback can place the slider.
                    // The player then gets Start and the full-screen setting.
                    TimelineStatus.BeforeEditFrame = frame;
                    ChangeTimelineStatus(PlayStatus.StartUp, frame);
                    ChangeTimelineStatus(PlayStatus.FullScreenMode, PbProjectMgr.IsCurrent3DPlay);

                    // A saved play status is cleared before it is replayed, so a bind reached from
                    // PlayPreview does not replay it again. Playback is then set to that mode.
                    if (PbProjectMgr.PLAY_STATUS_STOCK.ps != PlayStatus.Nothing)
                    {
                        PlayStatus temp = PbProjectMgr.PLAY_STATUS_STOCK.ps;
                        PbProjectMgr.PLAY_STATUS_STOCK.ps = PlayStatus.Nothing;
                        PlayPreview();
                        RestoreTimelineStatus(temp);
                    }
                    break;
                // Here the lengths are read from PbProjectMgr.PreviewArgs at once. The movie is
                // cued and paused at the frame, the cursor is cleared and PreviewStart reports the
                // frame.
                case BindingType.MoviePlay:
                    this.RegistPreviewEventHander();
                    SetTimeLineSpecValue(PbProjectMgr.PreviewArgs);
                    this.playBorder.Visibility = Visibility.Visible;
                    SeekAndPasueCurrentFrame(frame);
                    WndWaitHook.GetWaitHook(m_parentWinKey).IsAwaysWait = false;
                    WndWaitHook.GetWaitHook(m_parentWinKey).ChangeWaitCursor(false);
                    //当child start时.开始向main时间同步的ｉｄｅ相信息  
                    if (PreviewStart != null)
                    {
                        PlayEventArgs arg = new PlayEventArgs();
                        arg.CurrentFrameIndex = (ulong)frame;
                        PreviewStart(this, arg);
                    }
                    break;
                // A failed bind shows the timeline preview error on the main window and clears the
                // wait cursor.
                case BindingType.NullOrError:
                    PbMessageBox.ShowTimelinePreviewErrorInfo(Application.Current.MainWindow as IMessageBoxParent);
                    WndWaitHook.GetWaitHook(m_parentWinKey).IsAwaysWait = false;
                    WndWaitHook.GetWaitHook(m_parentWinKey).ChangeWaitCursor(false);
                    retVal = false;
                    break;

                default:
                    break;
            }

            return retVal;
        }
        /// <summary>
        /// bind play command
        /// </summary>
        /// <param name="isTimeLine"></param>
        /// <returns></returns>
        private BindingType BindingPlayCommand(bool isTimeLine)
        {
            BindingType retVal = BindingType.NullOrError;

            // The play window is attached to playBorder before the player is requested.
            PbProjectMgr.BindPlayWindow(playBorder);

            //preview a project timeline
            if (isTimeLine)
            {
                // For a timeline the project manager's result decides success and fills both
                // fields.
                retVal = PbProjectMgr.GetCurrentProjectPlay(m_playerWindType, out m_previewCommand, out m_previewHander);
            }
            else
            {
                // For a movie file the fields are filled and the result is taken as Developer
                // without checking them.
                PbProjectMgr.GetMp4Play(m_mp4FilePath, out m_previewCommand, out m_previewHander);
                retVal = BindingType.Developer;
            }

            // On success the native size, aspect and resize flag are copied for
            // playBorder_SizeChanged and CalcPreviewSize.
            if (retVal != BindingType.NullOrError)
            {
                this.playBorder.Background = Brushes.Transparent;
                m_PlayerHeight = PbProjectMgr.MoviePreviewWindow.WindowHeight;
                m_PlayerWidth = PbProjectMgr.MoviePreviewWindow.WindowWidth;
                m_PlayerAspect = PbProjectMgr.MoviePreviewWindow.PreviewAspect;
                m_EnablePlayerChange = PbProjectMgr.MoviePreviewWindow.EnableWindowChange;
            }
            return retVal;
        }
        #endregion

        #region windows message handler
        /// <summary>
        /// windows message handler
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void MoviePreviewWindow_OnMouseRightClick(object sender, MouseButtonEventArgs e)
        {
            // The click can arrive off the UI thread, so it is re-sent synchronously to the
            // dispatcher at Send priority before the menu opens.
            if (this.Dispatcher.CheckAccess())
            {
                // Only the main preview window registers this handler, and PlayerArea_Loaded sets
                // the menu for that window.
                m_MoviePreviewContextMenu.IsOpen = true;
            }
            else
            {
                this.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Send,
                    new MouseButtonEventHandler(MoviePreviewWindow_OnMouseRightClick), sender, e);
            }
        }

        private void PlayerAreaMouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            // Forwards a double click from the preview window to this control's subscribers.
            if (this.PlayerDoubleClick != null)
            {
                this.PlayerDoubleClick(sender, e);
            }
        }

        private void PlayerAreaMouseLeftClick(object sender, MouseButtonEventArgs e)
        {
            // Forwards a left click from the preview window to this control's subscribers.
            if (this.PlayerLeftClick != null)
            {
                this.PlayerLeftClick(sender, e);
            }
        }
        /// <summary>
        /// Apply the slider button style to the seekbar handle buttons.
        /// </summary>
        /// <param name="obj"></param>
        private void FindVisualChildRepeatButton<childItem>(DependencyObject obj) where childItem : DependencyObject
        {
            // Walks the visual tree depth first. It recurses only into children that are not
            // childItem, so matches are restyled but not searched further.
            int num = VisualTreeHelper.GetChildrenCount(obj);
            for (int i = 0; i < num; i++)
            {
                DependencyObject item = VisualTreeHelper.GetChild(obj, i);
                if (null != item && item is childItem)
                {
                    // The direct cast requires childItem to be RepeatButton or a subclass.
                    // PlayerArea_Loaded passes RepeatButton.
                    RepeatButton rbutton = (RepeatButton)item;
                    if ((null != rbutton)&& (rbutton.Name == "handleRight" || rbutton.Name == "handleLeft"))
                    {
                        // Only the buttons named handleRight and handleLeft get SliderButtonStyle,
                        // and only when the resource is found.
                        Style changedStyle = TimelineSeekbar.FindResource("SliderButtonStyle") as Style;

                        if (null != changedStyle)
                            rbutton.Style = changedStyle;
                    }
                }
                else
                    this.FindVisualChildRepeatButton<childItem>(item);

            }
        }
        /// <summary>
        /// WHEN TIMELINEWINDOW LOADED RIGHT CLICK EVENT ALSL LOADED.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void PlayerArea_Loaded(object sender, RoutedEventArgs e)
        {
            //Right click info
            if (m_isPreviewMainWindow)
            {
                // The main preview window gets the context menu, the handle style, quality-change
                // handling and 2D/3D handling.
                m_MoviePreviewContextMenu = (MoviePreviewContextMenu)this.playBorder.ContextMenu;
                this.FindVisualChildRepeatButton<RepeatButton>(TimelineSeekbar);

                //Regist quality event
                PbProjectMgr.RegisteTimelinePreviewQualityChanging(new TimelinePreviewQualityChangedEventHandler(OnTimelinePreviewQualityChanging));
                PbProjectMgr.RegisteTimelinePreviewQualityChanged(new TimelinePreviewQualityChangedEventHandler(OnTimelinePreviewQualityChanged));

                //Regist 2d 3d changed event
                PbProjectMgr.Preview2D3DModeChanging += this.OnPreview2D3DModeChanging;
                PbProjectMgr.Preview2D3DModeChanged += this.OnPreview2D3DModeChanged;
            }
            else
            {
                // Other windows instead fit the player to their parent border and follow preview
                // size option changes.
                this.playParentBorder.SizeChanged += this.playBorder_SizeChanged;
                PbProjectMgr.RegisteMoviePreviewSizeOptionChanged(new PreviewSizeOptionChangedEventHandler(OnTimelinePreviewSizeChanged));
            }
            //Regist power management
            if (!m_IsInit && !PbProjectMgr.IsLoadingProjectHasTimeline)
            {
                PowerLimitManager.CreateInstance().Register(this);
            }
        }

        private bool IsShowPreviewMessageBox
        {
            get
            {
                bool isShow = true;
                // Preview messages are hidden when the bit with value 4 is set in
                // PBEnvironment.HiddenMessage.
                if (4 == (PBEnvironment.HiddenMessage & 4))
                {
                    isShow = false;
                }
                return isShow;
            }
        }
        
        /// <summary>
        /// When player area unloaded,free event handler that the control was register.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void PlayerArea_Unloaded(object sender, RoutedEventArgs e)
        {
            //UnRegist quality event
            if (m_isPreviewMainWindow)
            {
                // The main window removes the context menu's quality handler along with its own
                // quality and 2D/3D handlers.
                PbProjectMgr.UnRegisteTimelinePreviewQualityChanged(new TimelinePreviewQualityChangedEventHandler(m_MoviePreviewContextMenu.OnTimelinePreviewQualityChanged));
                PbProjectMgr.UnRegisteTimelinePreviewQualityChanging(new TimelinePreviewQualityChangedEventHandler(OnTimelinePreviewQualityChanging));
                PbProjectMgr.UnRegisteTimelinePreviewQualityChanged(new TimelinePreviewQualityChangedEventHandler(OnTimelinePreviewQualityChanged));
                PbProjectMgr.Preview2D3DModeChanging -= this.OnPreview2D3DModeChanging;
                PbProjectMgr.Preview2D3DModeChanged -= this.OnPreview2D3DModeChanged;
            }
            else
            {
                // Non-main windows remove the size option handler.
                PbProjectMgr.UnRegisteMoviePreviewSizeOptionChanged(new PreviewSizeOptionChangedEventHandler(OnTimelinePreviewSizeChanged));
            }

            //UnRegist power management
            PowerLimitManager.CreateInstance().UnRegister(this);
        }
        #endregion


        #region preview event handler
        //a preview message start
        private void previewHander_OnPreviewStart(object Sender, IPreviewEventArgs Param)
        {
            // Only the first start after a release is handled. The flag is cleared below, so later
            // start callbacks are ignored.
            if (this.m_IsReleasePlay)
            {
                SetTimeLineSpecValue(Param);

                // For a paused start the slider is set from the remembered frame, e.g. frame 150
                // of 300 with Maximum 10000 gives 5000.
                if (TimelineStatus.PlayStatus == PlayStatus.Pause)
                {
                    //seek current position
                    TimelineSeekbar.Value = (TimelineStatus.BeforeEditFrame / (double)m_totalFrames) * TimelineSeekbar.CurrentSlider.Maximum;
                    this.PassedTime = TimeStringConverter.MsecToMMSS((ulong)((TimelineSeekbar.Value / TimelineSeekbar.CurrentSlider.Maximum) * m_TotaTimelength));
                }


                // After a power-manager Stop the player is stopped instead of resuming.
                if (!m_IsWinLock)
                {
                    // In edit state the indicator already shows the requested status, which would
                    // make ChangeTimelineStatus skip it. Resetting it to Nothing forces the
                    // command to be sent, and the requested status is then applied at the
                    // remembered frame.
                    if (m_IsEditState)
                    {
                        PlayStatus = PlayStatus.Nothing;
                        m_IsEditState = false;
                    }

                    //Seek bar can trible.switch status.
                    ChangeTimelineStatus(TimelineStatus.PlayStatus, TimelineStatus.BeforeEditFrame);
                }
                else
                {
                    StopPreview();
                }

                // Ends the release phase, stops further start handling and size fitting, and drops
                // the wait cursor set by the bind.
                this.m_IsReleasePlay = false;
                WndWaitHook.GetWaitHook(m_parentWinKey).IsAwaysWait = false;
                WndWaitHook.GetWaitHook(m_parentWinKey).ChangeWaitCursor(false);
                // Listeners receive the remembered frame, truncated to a whole frame.
                if (null != PreviewStart)
                {
                    PlayEventArgs arg = new PlayEventArgs();
                    arg.CurrentFrameIndex = (ulong)(TimelineStatus.BeforeEditFrame);
                    PreviewStart(Sender, arg);
                }

            }
        }
        //a preview message play
        private void previewHander_OnPreviewPlay(object Sender, IPreviewEventArgs Param)
        {
             // Player callbacks can come from another thread. They are re-sent synchronously to
             // the dispatcher before the UI is touched.
             if(this.Dispatcher.CheckAccess())
             {
                 // The first play callback after ReloadTimeLinePlayer is dropped completely,
                 // including the PreviewPlay event.
                 if ( m_ChildToMainFlag )
                 {
                     m_ChildToMainFlag = false;
                     return;
                 }

                 // While paused the slider and label keep their values, but PreviewPlay is still
                 // raised below.
                 if ( PlayStatus.Pause != PlayStatus )
                 {
                    // A zero frame count would make the ratios below divide by zero, so the
                    // callback is dropped and no event is raised.
                    if ( 0 == Param.PreviewFrames )
                    {
                        return;
                    }

                    // During a drag the thumb position is left to the user, and only the label
                    // follows the player.
                    if (!m_isDrag)
                    {
                        if (0 < Param.CurrentFrameIndex)
                        {
                            // The player's frame is scaled to the slider, e.g. frame 150 of 300
                            // with Maximum 10000 gives 5000. Frame 0 leaves both slider and label
                            // as they are.
                            TimelineSeekbar.Value = ((double)Param.CurrentFrameIndex/(double)Param.PreviewFrames) * TimelineSeekbar.CurrentSlider.Maximum;
                        }
                    }

                    if (0 < Param.CurrentFrameIndex)
                    {
                        this.PassedTime = TimeStringConverter.MsecToMMSS((ulong)(((double)Param.CurrentFrameIndex / (double)Param.PreviewFrames) * Param.TotalTimelength));
                    }
                 }

                 if (null != PreviewPlay)
                 {
                     PlayEventArgs arg = new PlayEventArgs();
                     arg.CurrentFrameIndex = Param.CurrentFrameIndex;
                     PreviewPlay( Sender, arg );
                 }

             }
             else
             {
                 this.Dispatcher.Invoke( System.Windows.Threading.DispatcherPriority.Send,
                     new PreviewEndHandler( previewHander_OnPreviewPlay ), Sender, Param );
             }
        }

        //a preview message end
        private void previewHander_OnPreviewEnd(object Sender, IPreviewEventArgs Param)
        {
            if (this.Dispatcher.CheckAccess())
            {
                //when timeline preivew end ,set play indicator Pause
                PlayStatus = PlayStatus.Pause;
                HidePlayRate();
                TimelineSeekbar.Value = 0;
                PassedTime = TimeStringConverter.MsecToMMSS(0);
                // Screen protection and sleep are turned back on through the helper facade.
                PbFacadeManager.CreateHelperFacde().EnableScreenProtect(true);
                PbFacadeManager.CreateHelperFacde().EnableSleep(true);
                if (null != PreviewEnd)
                {
                    PlayEventArgs arg = new PlayEventArgs();
                    arg.CurrentFrameIndex = Param.CurrentFrameIndex;
                    PreviewEnd(Sender, arg);
                }

                if (null != ButtonStatusChangeVisibile)
                {
                    ButtonStatusChangeVisibile(Sender, new EventArgs());
                }
            }
            else
            {
                this.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Send,
                    new PreviewEndHandler(previewHander_OnPreviewEnd), Sender, Param);
            }
        }

        private void previewHander_OnPreviewSeefrontFaceDetect( object Sender, IPreviewEventArgs Param )
        {
            // Forwards the face-detect result as true when ErrorCode is 1, on the caller's thread
            // and only when a delegate is set.
            if ( null != PbFullScreenDisplayMgr.SeefrontFaceDetectDelegate )
            {
                PbFullScreenDisplayMgr.SeefrontFaceDetectDelegate( Sender, Param.ErrorCode == 1 );
            }
        }

        //a preview message failed
        private void previewHander_OnPreviewError(object Sender, IPreviewEventArgs Param)
        {
            if (this.Dispatcher.CheckAccess())
            {
                // Errors are forwarded and the buttons are told to refresh. The play status itself
                // is not changed here.
                if (null != PreviewError)
                {
                    PlayEventArgs arg = new PlayEventArgs();
                    arg.CurrentFrameIndex = Param.CurrentFrameIndex;
                    PreviewError(Sender, arg);
                }

                if (null != ButtonStatusChangeVisibile)
                {
                    ButtonStatusChangeVisibile(Sender, new EventArgs());
                }
            }
            else
            {
                this.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Send,
                    new PreviewErrorHandler(previewHander_OnPreviewError), Sender, Param);
            }
        }
        #endregion

        #region Seek Timeline player status

        /// <summary>
        /// Seek Current frame,preview is not current status
        /// </summary>
        /// <param name="dblFrame"></param>
        private void SeekCurrentFrame(double dblFrame)
        {
            // A frame past m_totalFrames is ignored entirely: no Cue, no slider move.
            if (dblFrame <= m_totalFrames)
            {
                PbPreviewMgr.RaisePreviewCommand(PreviewCommandID.Cue, m_previewCommand, dblFrame, 0, 0);

                //Save to edit stop
                if ((PlayStatus.Backward == PlayStatus) || (PlayStatus.Foward == PlayStatus))
                {
                    // Seeking during fast scanning returns to normal play. A player still in
                    // StartUp shows Pause.
                    ChangeTimelineStatus(PlayStatus.Play, M_STARTPOINT);
                }

                if (PlayStatus.StartUp == PlayStatus)
                {
                    PlayStatus = PlayStatus.Pause;
                }

                // The slider is set from the frame, e.g. frame 60 of 600 with Maximum 1000 gives
                // 100.
                TimelineSeekbar.Value = (dblFrame / m_totalFrames) * TimelineSeekbar.CurrentSlider.Maximum;
                PassedTime = TimeStringConverter.MsecToMMSS((ulong)((TimelineSeekbar.Value / TimelineSeekbar.CurrentSlider.Maximum) * m_TotaTimelength));
            }
        }

        /// <summary>
        /// Seek Current frame,preview is not current status.
        /// </summary>
        /// <param name="dblFrame"></param>
        private void SeekAndPasueCurrentFrame(double dblFrame)
        {
            // Same bound check as SeekCurrentFrame, but the player is always paused after the Cue.
            if (dblFrame <= m_totalFrames)
            {
                PbPreviewMgr.RaisePreviewCommand(PreviewCommandID.Cue, m_previewCommand, dblFrame, 0, 0);
                PbPreviewMgr.RaisePreviewCommand(PreviewCommandID.Pause, m_previewCommand);

                PlayStatus = PlayStatus.Pause;
                TimelineSeekbar.Value = (dblFrame / m_totalFrames) * TimelineSeekbar.CurrentSlider.Maximum;
                PassedTime = TimeStringConverter.MsecToMMSS((ulong)((TimelineSeekbar.Value / TimelineSeekbar.CurrentSlider.Maximum) * m_TotaTimelength));
            }
        }

        /// <summary>
        /// Seek a movie track bar
        /// </summary>
        /// <param name="msec">time mm:ss</param>
        private void SeekMovie(ulong msec)
        {
            // The slider comes from the remembered frame over AllFrames. msec is used only for the
            // label.
            TimelineSeekbar.Value = (TimelineStatus.BeforeEditFrame / TimelineStatus.AllFrames) * TimelineSeekbar.CurrentSlider.Maximum;
            PassedTime = TimeStringConverter.MsecToMMSS(msec);
        }
        #endregion
        #region Recover player status
        private void KeepIndicatorStatus()
        {
            // The indicator is set to the requested status without sending a command.
            PlayStatus = TimelineStatus.PlayStatus;
        }

        #endregion

        #region Seek bar

        /// <summary>
        /// Timeline seek bar
        /// </summary>
        public TimelinePlaySeekBar GetTimelinePlaySeekBar
        {
            get
            {
                // Gives callers the seekbar control itself, not a copy of its state.
                return this.TimelineSeekbar;
            }
        }
        #endregion

        /// <summary>
        /// Current play application
        /// </summary>
        public PreviewWindowState CurrentPreviewState
        {
            get { return m_CurrentPreviewState; }
            set 
            { 
                // Stored and notified for bindings, and not read anywhere else in this class.
                m_CurrentPreviewState = value;
                this.OnPropertyChanged("CurrentPreviewState");
            }
        }

        #region Play speed

        /// <summary>
        /// Show Play rate
        /// </summary>
        private void ShowPlayRate(long rate)
        {
            // Only the magnitude is shown, e.g. -2 and 2 both display X2.
            if (rate >= 0)
            {
                TimelineSeekbar.RateShow = "X" + rate.ToString();
            }
            else
            {
                TimelineSeekbar.RateShow = "X" + (-rate).ToString();
            }
            
            TimelineSeekbar.IsRateVisible = Visibility.Visible;
        }
        /// <summary>
        /// Hide Play rate
        /// </summary>
        public void HidePlayRate()
        {
            // Clears the text and collapses the rate label.
            TimelineSeekbar.RateShow = string.Empty;
            TimelineSeekbar.IsRateVisible = Visibility.Collapsed;
        }

        #endregion

        #region INotifyPropertyChanged Members
        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual void OnPropertyChanged(string propertyName)
        {
            // Raised only when there is at least one subscriber.
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
        #endregion

        #region IPowerLimit Members

        public bool IsNeedResume
        {
            // Always reports that this area wants to be resumed.
            get { return true; }
        }

        public bool HasPlayWindow
        {
            get
            {
                // A player is held only while both the command and the handler are set.
                return null != m_previewCommand && null != m_previewHander;
            }
        }

        public void Play()
        {
            // Clears the power lock so the next start callback applies the requested status. It
            // does not restart playback.
            m_IsWinLock = false;
        }

        public void Stop()
        {
            // PowerManagerTrigger is raised with null sender and arguments. Playback is stopped
            // unless already paused.
            if (PowerManagerTrigger != null )
            {
                PowerManagerTrigger(null, null);
            }

            if (PlayStatus != PlayStatus.Pause)
                StopPreview();

            // While locked, previewHander_OnPreviewStart stops the player instead of applying the
            // requested status.
            m_IsWinLock = true;
        }
        #endregion
    }
}
