/*
 * Wraps the embedded player control playArea as a preview panel: public methods and properties
 * pass commands and state straight through to it, and its start, play, end and error notifications
 * are re-raised as this control's own events. It keeps the play and pause buttons in step with the
 * player. In Edit status it also runs screenPopup, an overlay sized to the player that shows the
 * current source's comment or a placeholder string while playback is paused. The constructor moves
 * part of the player's layout into this control's button grid and hooks the main window's move and
 * resize events so the popup follows the player.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media.Animation;
using Briradex.PoolBar.Area.Edit;
using System.Reflection;
using System.IO;


using PbCore;
using PbResource;
using Sony.PELVOVAN.VMC.FrameUI;


namespace Briradex.PoolBar.Area.Preview
{
    /// <summary>
    /// Interaction logic for PreviewArea.xaml
    /// </summary>
    public partial class PreviewArea : UserControl
    {
        // add event.
        public event PreviewEventHandler PreviewEnd;

        public event PreviewEventHandler PreviewError;

        public event PreviewEventHandler PreviewPlay;

        public event PreviewEventHandler PreviewStart;

        /// <summary>
        /// ClickToPlay and ClickToPause are raised only from the on-screen play/pause toggles,
        /// never from PlayPreview or PausePreview.
        /// </summary>
        public event EventHandler ClickToPlay;

        public event EventHandler ClickToPause;

        public event EventHandler ScenceAdjust;

        public void SetPreviewUIType(PreviewUIEnum type)
        {
        }

        /// <summary>
        /// Top-left corner of playBorder in its own coordinates; MainWindow_LocationChanged
        /// converts it to screen coordinates on every window move.
        /// </summary>
        private Point startPoint = new Point(0, 0);

        //This is the view Mode
        private EditorStatus m_editorStatus = EditorStatus.Edit;

        #region public property
        /// <summary>
        /// This control opens or closes screenPopup only in Edit status. Setting this changes
        /// nothing on screen until the next play, pause or window move.
        /// </summary>
        public EditorStatus editorStatus
        {
            set
            {
                m_editorStatus = value;
            }
            get
            {
                return m_editorStatus;
            }
        }
        #endregion
        public PreviewArea()
        {
            // InitializeComponent must run first, because the following steps use named XAML
            // elements such as playArea, btnPlay and screenPopup, which are null before it.
            InitializeComponent();
            InitParam();
            InitEvent();
            // Needs Application.Current.MainWindow to exist already, because this step subscribes
            // to that window's move and resize events.
            ChangePreviewLayout();
        }

        /// <summary> 再生プレビュー </summary>
        public void PlayPreview()
        {
            // In Edit the overlay is closed before playback starts, so it does not cover playing
            // video; in other statuses the popup is left as it is.
            if (m_editorStatus == EditorStatus.Edit)
            {
                screenPopup.IsOpen = false;
            }
            playArea.PlayPreview();
        }

        /// <summary> 一時停止プレビュー </summary>
        public void PausePreview()
        {
            if (m_editorStatus == EditorStatus.Edit)
            {
                // The text is refreshed before the popup opens, so it shows the current source's
                // comment rather than the one from the previous source.
                popupCommentChange();

                screenPopup.IsOpen = true;
            }
            playArea.PausePreview();
        }

        /// <summary> 再生プレビューのライン移動 </summary>
        public void SetPlayFrame(double currentFrame)
        {
            playArea.SetPlayFrame(currentFrame);
        }

        /// <summary> 対象地域でビューのライン移動 </summary>
        public void SetPlayFrame(Poolbar.DataSource.ProjectData.IRange iRange)
        {
            playArea.SetPlayFrame(iRange);

            // Moving to a range only refreshes the overlay text; whether the popup is open stays
            // unchanged.
            if (m_editorStatus == EditorStatus.Edit)
            {
                popupCommentChange();
            }
        }


        /// <summary> 再生画面解除 </summary>
        public void Release()
        {
            // Release and ReleasePlayHandle call different release methods on playArea; neither of
            // them touches the popup or the buttons.
            playArea.ReleaseTimeline();
        }

        /// <summary> 再生画面解除 </summary>
        public void ReleasePlayHandle()
        {
            playArea.ReleasePlayHandle();
        }
        /// <summary> シーン調整ボタン使用 </summary>
        public void EnableScenceAdjustBtn(bool bEnable)
        {
        }

        /// <summary> 現在Frame </summary>
        public double CurrentFrame
        {
            get
            {
                // All playback state lives in playArea, and these properties keep no copy, so
                // reads and writes go straight to the player.
                return playArea.CurrentFrame;
            }
            set
            {
                playArea.CurrentFrame = value;
            }
        }

        /// <summary> 現在時間 </summary>
        public ulong CurrentTime
        {
            get
            {
                return playArea.CurrentTime;
            }
            set
            {
                playArea.CurrentTime = value;
            }
        }

        /// <summary> WinKey </summary>
        public string WinKey
        {
            get
            {
                return playArea.WinKey;
            }
            set
            {
                playArea.WinKey = value;
            }
        }

        /// <summary> 再生状態 </summary>
        public PlayStatus PlayStatus
        {
            get
            {
                return playArea.PlayStatus;
            }
        }

        /// <summary> 再生画面の型 </summary>
        public PlayerWindType PlayerWindowType
        {
            get
            {
                return playArea.PlayerWindowType;
            }
            set
            {
                playArea.PlayerWindowType = value;
            }
        }

        /// <summary>
        /// パラメータ初期化
        /// </summary>
        private void InitParam()
        {
            playArea.IsPreviewMainWindow = false;
        }

        /// <summary>
        /// Event初期化
        /// </summary>
        private void InitEvent()
        {
            // Player notifications are re-raised through this control's events with the player's
            // sender and arguments passed on unchanged.
            playArea.PreviewStart += new PreviewEventHandler(playArea_PreviewStart);
            playArea.PreviewEnd += new PreviewEventHandler(playArea_PreviewEnd);
            playArea.PreviewPlay += new PreviewEventHandler(playArea_PreviewPlay);
            playArea.PreviewError += new PreviewEventHandler(playArea_PreviewError);

            // The player asks for button swaps through these two events: ButtonStatusChangeHidden
            // shows Pause and ButtonStatusChangeVisibile shows Play.
            playArea.ButtonStatusChangeHidden += new EventHandler(playArea_ButtonStatusChangeHidden);
            playArea.ButtonStatusChangeVisibile += new EventHandler(playArea_ButtonStatusChangeVisibile);
            //EditorStatePageのTriggerイベント(Preview終了してから、実行される）
            EditorStatePage.NotifyCancelEventHandler += new EventHandler(EditorStatePage_NotifyCancelEventHandler);
        }

        void playArea_ButtonStatusChangeVisibile(object sender, EventArgs e)
        {
            // Hidden keeps each button's layout space, so swapping Play and Pause does not change
            // the surrounding layout.
            btnPause.Visibility = Visibility.Hidden;
            btnPlay.Visibility = Visibility.Visible;
        }

        void playArea_ButtonStatusChangeHidden(object sender, EventArgs e)
        {
            btnPlay.Visibility = Visibility.Hidden;
            btnPause.Visibility = Visibility.Visible;
        }

        /// <summary>
        /// 通知イベント
        /// </summary>
        /// <param name="sender">送信者</param>
        /// <param name="e">イベント引数</param>
        private void playArea_PreviewStart(object sender, PlayEventArgs e)
        {
            // The comment refresh sits inside the subscriber check, so when nothing handles
            // PreviewStart the overlay text is not refreshed here.
            if (PreviewStart != null)
            {
                PreviewStart(sender, e);
                if (m_editorStatus == EditorStatus.Edit)
                {
                    popupCommentChange();
                }
            }
        }

        /// <summary>
        /// 通知イベント
        /// </summary>
        /// <param name="sender">送信者</param>
        /// <param name="e">イベント引数</param>
        private void playArea_PreviewError(object sender, PlayEventArgs e)
        {
            // The button reset runs after the subscriber check rather than inside it, so Play is
            // shown again even when no one subscribes.
            if (PreviewError != null)
            {
                PreviewError(sender, e);
            }
            btnPause.Visibility = Visibility.Hidden;
            btnPlay.Visibility = Visibility.Visible;
        }

        /// <summary>
        /// 通知イベント
        /// </summary>
        /// <param name="sender">送信者</param>
        /// <param name="e">イベント引数</param>
        private void playArea_PreviewPlay(object sender, PlayEventArgs e)
        {
            // As with PreviewStart, the overlay text is refreshed only when a PreviewPlay
            // subscriber exists.
            if (PreviewPlay != null)
            {
                this.PreviewPlay(sender, e);
                if (m_editorStatus == EditorStatus.Edit)
                {
                    popupCommentChange();
                }
            }
        }

        /// <summary>
        /// 通知イベント
        /// </summary>
        /// <param name="sender">送信者</param>
        /// <param name="e">イベント引数</param>
        private void playArea_PreviewEnd(object sender, PlayEventArgs e)
        {
            if (PreviewEnd != null)
            {
                PreviewEnd(sender, e);
            }
            btnPause.Visibility = Visibility.Hidden;
            btnPlay.Visibility = Visibility.Visible;
        }

        /// <summary>
        /// プレビュー画面にDelegate登録
        /// </summary>
        private void RegistPreviewDlgEvent()
        {
        }

        /// <summary>
        /// 早送り
        /// </summary>
        /// <param name="sender">送信者</param>
        /// <param name="e">イベント引数</param>
        private void OnFowardPlayClick(object sender, RoutedEventArgs e)
        {
            // Fast forward and rewind go straight to the player; the buttons and the popup are not
            // touched here.
            playArea.ForwardPreview();
        }

        /// <summary>
        /// 早戻し
        /// </summary>
        /// <param name="sender">送信者</param>
        /// <param name="e">イベント引数</param>
        private void OnBackwardPlayClick(object sender, RoutedEventArgs e)
        {
            playArea.BackwardPreview();
        }

        /// <summary>
        /// 再生
        /// </summary>
        /// <param name="sender">送信者</param>
        /// <param name="e">イベント引数</param>
        private void OnPlayClick(object sender, RoutedEventArgs e)
        {
            // Pausing (a pause still under way, not Pause) counts as active here, so a click then
            // calls PausePreview again instead of resuming playback.
            if (PlayStatus.Playing == playArea.PlayStatus || PlayStatus.Pausing == playArea.PlayStatus)
            {
                // Pause branch: the buttons are swapped directly, and focus moves to the Play
                // button that is now visible, so a following Space or Enter presses that button.
                playArea.PausePreview();
                
                btnPlay.Visibility = Visibility.Visible;
                btnPause.Visibility = Visibility.Hidden;

                btnPlay.Focus();

                // The Edit overlay text is refreshed only when someone subscribes to ClickToPause,
                // and this branch never opens screenPopup itself.
                if (ClickToPause != null)
                {
                    if (m_editorStatus == EditorStatus.Edit)
                    {
                        popupCommentChange();
                    }
                    ClickToPause(sender, e);
                }
            }
            else
            {
                // Play branch: every status other than Playing and Pausing starts playback and
                // shows the Pause button.
                playArea.PlayPreview();

                btnPlay.Visibility = Visibility.Hidden;
                btnPause.Visibility = Visibility.Visible;

                btnPause.Focus();

                // Unlike the pause branch, no overlay text is refreshed before ClickToPlay is
                // raised.
                if (ClickToPlay != null)
                {
                    ClickToPlay(sender, e);
                }
            }
        }

        /// <summary>
        /// 一時停止
        /// </summary>
        /// <param name="sender">送信者</param>
        /// <param name="e">イベント引数</param>
        private void OnPauseClick(object sender, RoutedEventArgs e)
        {
            // Unlike OnPlayClick, this neither swaps the buttons nor opens the popup; it only
            // pauses and, in Edit, refreshes the text.
            playArea.PausePreview();
            if (m_editorStatus == EditorStatus.Edit)
            {
                popupCommentChange();
            }
        }

        private void popupCommentChange()
        {
            // Picks the overlay text for the current source: a source with no title gets the
            // D_TXT_TIMELINE_STR_5_3 string, and photos and videos show their comment or, when it
            // is empty, their own resource string. Any other type that has a title keeps whatever
            // text was shown before.
            SourceAdvance sourcecInfo = PbSourceMgr.GetCurrentSource();
            if (sourcecInfo.HasNoTitle)
            {
                popupComment.Text = StringLoader.GlobalStringLoader.GetString("D_TXT_TIMELINE_STR_5_3");
            }
            else if (sourcecInfo.Type == SourceType.PhotoData)
            {
                // For example, a photo whose comment is "Beach" shows "Beach", while a photo with
                // an empty or null comment shows the D_TXT_TIMELINE_STR_5_4 string.
                if (string.IsNullOrEmpty(sourcecInfo.CommentInfo))
                {
                    popupComment.Text = StringLoader.GlobalStringLoader.GetString("D_TXT_TIMELINE_STR_5_4");
                }
                else
                {
                    popupComment.Text = sourcecInfo.CommentInfo;
                }
            }
            else if (sourcecInfo.Type == SourceType.VideoData)
            {
                if (string.IsNullOrEmpty(sourcecInfo.CommentInfo))
                {
                    popupComment.Text = StringLoader.GlobalStringLoader.GetString("D_TXT_TIMELINE_STR_5_1");
                }
                else
                {
                    popupComment.Text = sourcecInfo.CommentInfo;
                }
            }
            //TextBlockがnullの場合、カーソルしか表示しない。今対応
            if (string.IsNullOrEmpty(sourcecInfo.CommentInfo))
            {
                // Opacity depends on the comment alone, not on which branch ran above:
                // PopupTextBorder is fully opaque only when the comment is empty, and fully
                // transparent whenever a comment exists. A source with no title but with a comment
                // therefore gets opacity 0 while its text is the placeholder.
                PopupTextBorder.Opacity = 1;
            }
            else
            {
                PopupTextBorder.Opacity = 0;
            }
        }

        /// <summary>
        /// シーン調整ボタンクリックイベント
        /// </summary>
        /// <param name="sender">送信者</param>
        /// <param name="e">イベント引数</param>
        private void OnScenceAdjustClick(object sender, EventArgs e)
        {
            // Forwards the scene-adjust click, with its sender and arguments unchanged, to
            // ScenceAdjust subscribers.
            if (ScenceAdjust != null)
            {
                ScenceAdjust(sender, e);
            }
        }

        /// <summary>
        /// ボリューム値変更イベント
        /// </summary>
        /// <param name="sender">送信者</param>
        /// <param name="e">イベント引数</param>
        private void OnVolumeValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
        }

        /// <summary>
        /// ボリュームMuteモード変更イベント
        /// </summary>
        /// <param name="sender">送信者</param>
        /// <param name="e">イベント引数</param>
        private void OnVolumeMuteChanged(object sender, RoutedPropertyChangedEventArgs<bool> e)
        {
        }

        private void MainWindow_LocationChanged(object sender, EventArgs e)
        {
            // Runs only while the global application state is Edit; in any other state this
            // handler neither reopens, closes nor moves the popup.
            if (Sony.PELVOVAN.VMC.FrameUI.StateManager.CurrentState == StateEnum.Edit)
            {
                // The bounds check needs playBorder to be loaded, because PointToScreen throws on
                // an element that is not connected to a presentation source.
                if (playArea.playBorder.IsLoaded &&
                    m_editorStatus == EditorStatus.Edit)
                {
                    // These are the player's corners in device-independent screen coordinates. For
                    // example, a 640x360 player at 100,50 spans 100..740 by 50..410, and it is hidden
                    // on a 1920x1080 desktop only when part of it lies off that desktop.
                    Point offset = playArea.playBorder.PointToScreen(startPoint);
                    PresentationSource source = PresentationSource.FromVisual(playArea.playBorder);
                    if (source != null && source.CompositionTarget != null)
                    {
                        // PointToScreen returns device pixels, and TransformFromDevice turns them
                        // into device-independent units so they match SystemParameters. At 150%
                        // scaling, the device point 150,75 becomes 100,50.
                        offset = source.CompositionTarget.TransformFromDevice.Transform(offset);
                    }

                    //画面で表示される座標を取得する
                    double minPositionX = offset.X;
                    double minPositionY = offset.Y;

                    double maxPositionX = offset.X + playArea.playBorder.ActualWidth;
                    double maxPositionY = offset.Y + playArea.playBorder.ActualHeight;

                    //モニターの解像度を獲得する
                    double height = SystemParameters.VirtualScreenHeight;
                    // The whole virtual screen is checked, so a player on a secondary monitor or to
                    // the left of the primary one still counts as on-screen.
                    double width = SystemParameters.VirtualScreenWidth;
                    double left = SystemParameters.VirtualScreenLeft;
                    double top = SystemParameters.VirtualScreenTop;
                    //Popupの位置がモニターの範囲に超えるかどうか判定を行う。
                    if (minPositionX < left || minPositionY < top || maxPositionX > left + width || maxPositionY > top + height)
                    {
                        // Any overhang on any side closes the popup. Otherwise the popup reopens
                        // only when the player is not Playing, so moving the window during
                        // playback does not show the overlay.
                        screenPopup.IsOpen = false;
                    }
                    else if (PlayStatus.Playing != playArea.PlayStatus)
                    {
                        screenPopup.IsOpen = true;
                    }
                }
                if (screenPopup.IsOpen)
                {
                    // A Popup does not follow its target when the window moves, so the non-public
                    // UpdatePosition is called through reflection to make it recompute its screen
                    // position. This runs in Edit state even when playBorder is not loaded.
                    MethodInfo mi = typeof(System.Windows.Controls.Primitives.Popup).GetMethod("UpdatePosition",
                         BindingFlags.NonPublic | BindingFlags.Instance);
                    mi.Invoke(screenPopup, null);
                }
            }

        }

        private void MainWindow_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            // This is the same forced reposition as on a move, but a resize has no Edit-state
            // check and no bounds check; the popup only needs to be open.
            if (screenPopup.IsOpen)
            {
                MethodInfo mi = typeof(System.Windows.Controls.Primitives.Popup).GetMethod("UpdatePosition",
                                     BindingFlags.NonPublic | BindingFlags.Instance);
                mi.Invoke(screenPopup, null);
            }
        }

        private void ChangePreviewLayout()
        {
            // These handlers keep screenPopup over the player when the main window moves or is
            // resized.
            Application.Current.MainWindow.LocationChanged += new EventHandler(MainWindow_LocationChanged);
            Application.Current.MainWindow.SizeChanged += new SizeChangedEventHandler(MainWindow_SizeChanged);
            // PopupのWidthとHeightを実際のplayerのサイズに

            System.Windows.Data.Binding heightbinding = new Binding();
            // The popup borders are bound to the player's ActualHeight and ActualWidth, so they
            // match the rendered player size and follow it whenever it changes.
            heightbinding.Source = playArea.SizeBorder;
            heightbinding.Path = new PropertyPath("ActualHeight");
            heightbinding.Mode = BindingMode.Default;

            PopupBorder.SetBinding(Border.HeightProperty, heightbinding);
            PopupTextBoxBorder.SetBinding(Border.HeightProperty, heightbinding);

            System.Windows.Data.Binding Widthbinding = new Binding();
            Widthbinding.Source = playArea.SizeBorder;
            Widthbinding.Path = new PropertyPath("ActualWidth");
            Widthbinding.Mode = BindingMode.Default;
            PopupBorder.SetBinding(Border.WidthProperty, Widthbinding);
            PopupTextBoxBorder.SetBinding(Border.WidthProperty, Widthbinding);

            //playerControl is replace with btnGridoklick popup -- modify
            RowDefinition FindrowControl = playArea.FindName("GrdPlayThree") as RowDefinition;
            // These are looked up by name inside playArea's XAML namescope. Only the row is
            // null-checked, so screenArea and gPlayState must exist there.
            Grid FindControl = playArea.FindName("screenArea") as Grid;
            Grid FindrowState = playArea.FindName("gPlayState") as Grid;

            if (FindrowControl != null)
            {
                // Setting the GrdPlayThree row to zero height means that row takes no space in the
                // player.
                FindrowControl.Height = new GridLength(0);
            }
            // gPlayState must leave screenArea before it is added to btn_slider_Grid, because a
            // WPF element can have only one parent and adding it while still attached throws.
            FindControl.Children.Remove(FindrowState);
            // The emptied screenArea now covers the screen: the Edit stage shows a still picture in it.
            Grid.SetRow(FindControl, 0);

            btn_slider_Grid.Children.Add(FindrowState);
            // gPlayState now sits in column 1 of btn_slider_Grid, this control's own grid, rather
            // than inside the player.
            Grid.SetColumn(FindrowState, 1);


        }

        /// <summary>
        /// 再生
        /// </summary>
        /// <param name="sender">送信者</param>
        /// <param name="e">イベント引数</param>
        private void OnCtrlPlayClick(object sender, RoutedEventArgs e)
        {
            // This is the same toggle as OnPlayClick step for step, including counting Pausing as
            // active; a change to one handler needs the same change in the other for the two
            // buttons to keep behaving alike.
            if (PlayStatus.Playing == playArea.PlayStatus || PlayStatus.Pausing == playArea.PlayStatus)
            {
                playArea.PausePreview();

                btnPlay.Visibility = Visibility.Visible;
                btnPause.Visibility = Visibility.Hidden;

                btnPlay.Focus();

                if (ClickToPause != null)
                {
                    if (m_editorStatus == EditorStatus.Edit)
                    {
                        popupCommentChange();
                    }
                    ClickToPause(sender, e);
                }
            }
            else
            {
                playArea.PlayPreview();

                btnPlay.Visibility = Visibility.Hidden;
                btnPause.Visibility = Visibility.Visible;

                btnPause.Focus();

                if (ClickToPlay != null)
                {
                    ClickToPlay(sender, e);
                }
            }
        }


        #region Event forComment

        public event EventHandler tbCommentPreviewKeyDown;

        /// <summary>
        /// The comment-box handlers below re-raise each input event with its original sender and
        /// arguments typed as plain EventHandler, so subscribers must cast e back to reach key or
        /// focus details.
        /// </summary>
        void OntbCommentPreviewKeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            if(tbCommentPreviewKeyDown!=null)
                tbCommentPreviewKeyDown(sender, e);
        }

        public event EventHandler tboxCommentEditTextChanged;
        void OntboxCommentEditTextChanged(object sender, TextChangedEventArgs e)
        {
            if (tboxCommentEditTextChanged != null)
                tboxCommentEditTextChanged(sender, e);
        }


        public event EventHandler tboxCommentEditGotFocus;
        void OntboxCommentEditGotFocus(object sender, RoutedEventArgs e)
        {
            if (tboxCommentEditGotFocus != null)
                tboxCommentEditGotFocus(sender, e);
        }


        public event EventHandler tbCommentLostFocus;
        void OntbCommentLostFocus(object sender, RoutedEventArgs e)
        {
            if (tbCommentLostFocus != null)
                tbCommentLostFocus(sender, e);

        }



        public event EventHandler CommentMouseLeftButtonDown;
        void OnCommentMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
        }

        /// <summary>
        /// Mouse-down on the comment border, not OnCommentMouseLeftButtonDown, is what raises
        /// CommentMouseLeftButtonDown.
        /// </summary>
        void OnBorderMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (CommentMouseLeftButtonDown != null)
                CommentMouseLeftButtonDown(sender, e);
        }
        #endregion


        /// <summary>
        /// EditorStatePage raises this through a static event. The text is refreshed here whatever
        /// the editor status is, unlike the other refresh calls in this control.
        /// </summary>
        void EditorStatePage_NotifyCancelEventHandler(object sender, EventArgs e)
        {
            popupCommentChange();
        }

        /// <summary>
        /// popup header button releasecaptureを実行する処理である。
        /// </summary>
        /// <param name="sender">送信者</param>
        /// <param name="e">イベント引数</param>
        private void OnTouchHandle(object sender, TouchEventArgs e)
        {
            // Marking the touch event handled stops it from reaching handlers further along its
            // route, except handlers registered to receive handled events.
            e.Handled = true;
        }
    }
}
