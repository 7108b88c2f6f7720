/*
 * Runs the editor page, which has a text tab for editing comments and fonts and a timeline tab for
 * arranging scenes, and ties together the storyboard, the preview player, the font expander and
 * the material list. OnEnter registers the page-wide events and shortcuts, prepares the preview
 * from the static CurrentFrame and wires whichever tab is active. OnLeaving unwires that tab,
 * which may ask whether to save, then releases the preview and stores the frame. The expander
 * receives this page as its font data; SaveChange and the font-change handler copy the page's font
 * values back into the current source's title. Material adds and thumbnail loads run as queued
 * task commands whose callbacks are moved onto the UI thread before they touch controls.
 */
namespace Sony.PELVOVAN.VMC.FrameUI
{
	using System;
	using System.Collections.Generic; 
    using System.IO;
    using System.Runtime.InteropServices;
    using System.Reflection;
    using System.Threading;
	using System.Windows;
	using System.Windows.Controls;
	using System.Windows.Controls.Primitives;
	using System.Windows.Input;
	using System.Windows.Media;
    using System.Windows.Media.Imaging;
    using System.Windows.Interop;
    using System.Windows.Threading;

    using Poolbar.DataSource;
	using Poolbar.DataSource.ProjectData;
	using Poolbar.DataSource.TemplateData;
	using Poolbar.DataSource.PMBData;
    using Poolbar.EngineFacade;
    using Poolbar.HelperFacade;

	using PbCore;
	using PbAreas;
	using PbControls;
	using PreviewControls;
	using PbResource;

	using Briradex.PoolBar.Area.Edit;
	using Briradex.PoolBar.Area.Material;
	using Briradex.PoolBar.Area.Preview;
    using Briradex.PoolBar.FrameUI.DataModule.Project;

    public partial class EditorStatePage : UserControl, StateItem, ILocation, IDisposable, UIInterCmd, IFontSetData, IMessageBoxParent, System.Windows.Forms.IWin32Window
	{
		#region 悝僅揭燴

		/// <summary>
		/// The first three values are compared with the template manager's current category and
		/// template indexes, and used as an offset from the end of the source collection, in
		/// GetSourceCollection; the movie-length value is the threshold there.
		/// </summary>
		private const int INVALID_CATEGORY_INDEX = 8; 
		private const int INVALID_TEMPLATE_INDEX = 4;
		private const int INVALID_COUNT_INDEX = 4;
		private const int INVALID_MOVIELENGTH_INDEX = 67967;

		/// <summary>
		/// Fallback pair for GetSourceCollection: when a comment has no doubled
		/// Environment.NewLine, doubled bare line feeds are collapsed to single ones instead.
		/// </summary>
		private const string STR_SPACE_INPUT = "\n";
		private const string STR_DOUBLESPACE_INPUT = "\n\n";
        
		/// <summary>
		/// Key under which the main window's wait hook is registered in InitTxt and unregistered in
		/// OnLeaving; the preview area, play area and storyboard get the same key.
		/// </summary>
		private const string WAITHOOK_KEY = "VMC_Edit";
		/// <summary>
		/// Starting value of UserFontSize, and the size SetDataEmpty falls back to when the current
		/// source has no title.
		/// </summary>
		private const int DEFAULT_FONT_SIZE = 12;
		/// <summary>
		/// Wait hook used while the scene-adjust dialog is open; this page only fetches it by this
		/// key and never registers it.
		/// </summary>
		private const string DTLINE_WINDOW_KEY = "DTlineWindowKey";
        #endregion 悝僅揭燴

		#region 笝腔 On_Backbtn 岆忒 髡夔岆 SetFlickable

	    /// <summary>
	    /// Backing delegate for OnFlickTo; the back button raises it with StateEnum.Preview.
	    /// </summary>
	    private FlickTo _flickTo;
	    public event FlickTo OnFlickTo
	    {
	        add { _flickTo += value; }

	        remove { _flickTo -= value; }
	    }
        
        public static RoutedCommand m_AccessKeyPlay = new RoutedCommand(); // 【F6】
        public static RoutedCommand m_AccessKeyBlodCheck = new RoutedCommand(); // 【Ctrl】【B】
        public static RoutedCommand m_AccessKeyItalicCheck = new RoutedCommand(); // 【Ctrl】【I】 
        /// <summary>
        /// Static, so the playback position outlives a single page visit: OnLeaving writes it,
        /// OnEnter hands it to the preview, and SavePreviewStatus, RestorePreviewStatus and
        /// CloseScenceAdjustDialog read or replace it.
        /// </summary>
        public static double CurrentFrame = 0;

        private FlickDirection _location;
	    #endregion 笝腔 On_Backbtn 岆忒 髡夔岆 SetFlickable

		#region 恅璃扢离

        #region 指剿恅璃

		/// <summary>
		/// Static, so listeners do not need the page instance; raised when the text tab gains
		/// selection while playback is not running and a current source exists.
		/// </summary>
		public static event EventHandler NotifyCancelEventHandler;

		/// <summary>
		/// Raised by SetMainFrameBackground with a background path, only when it has subscribers.
		/// </summary>
		public event BackgroundChanged OnSetMainFrameBackground;

        #endregion 指剿恅璃 
		#endregion 恅璃扢离

		public EditorStatePage()
		{
			InitializeComponent();
		}

		public void PrepareData()
		{

		}

		private void SetMainFrameBackground(string backPath)
		{
			if (OnSetMainFrameBackground != null)
			{
				OnSetMainFrameBackground(backPath);
			}
		}

		/// <summary>
		/// Stores the selected tab index as a DWORD under the current user's edit key, so
		/// GetTabIndexFromRegister can restore it on the next Loaded.
		/// </summary>
		public void Dispose()
		{
            SimpleLog.LogNormal("Editor");
            RegisterManager.RegEntry.SetKey(RegisterEntry.CurrentUserKey, @"Software\Sony Corporation\PELVOVAN Movie Creator\1.0\Movie\Edit", TabCtrl.SelectedIndex, @"TabIndex");
		}

		/// <summary>
		/// Reads back the index that Dispose stored; any value other than 0 or 1, for example 7, is
		/// replaced with 0, so the tab control is only given one of those two indexes.
		/// </summary>
		private int GetTabIndexFromRegister()
		{
			int nTabIndex = RegisterManager.RegEntry.GetDWordKey(RegisterEntry.CurrentUserKey, @"Software\Sony Corporation\PELVOVAN Movie Creator\1.0\Movie\Edit", @"TabIndex");

			if(0!=nTabIndex && 1!=nTabIndex)
			{
				nTabIndex = 0;
			}

			return nTabIndex;
		}

		public FlickDirection Location
		{
			get { return _location; }
			set { _location = value; }
		}

		/// <summary>
		/// Guards that make InitTxt and InitTLine run once, and that UninitTxt and UninitTLine
		/// check and clear, so handlers are not attached twice.
		/// </summary>
		private bool bIsInitTxt = false;
		private bool bIsInitTLine = false;

		/// <summary>
		/// Kept in fields so that UnregisterShortKey can remove the very instances RegisterShortKey
		/// added to the main window.
		/// </summary>
		private CommandBinding m_CommandPlay;
		private CommandBinding m_CommandBlodCheck;
		private CommandBinding m_CommandItalicCheck;
		private InputBinding m_InputF6;
		private InputBinding m_InputCtrlP;
		private InputBinding m_InputCtrlB;
		private InputBinding m_InputCtrlI;

		/// <summary>
		/// Switched between the text and timeline help contexts whenever the tab changes.
		/// </summary>
		private HTMLHelpContextID _helpID;

		#region UI 璃

		/// <summary>
		/// Sets the tab header texts and the tab index the first time the control is shown; the
		/// header TextBlocks come from the tab templates, so a header whose template lacks the
		/// named element is left unchanged.
		/// </summary>
		private void UserControl_Loaded(object sender, RoutedEventArgs e)
		{
			materialList.MaterialList.Background = Brushes.Transparent;
			materialList.TextGrid.Background = Brushes.Transparent;

		    // FindName searches the applied template of the tab item; the as-cast yields null if
		    // the element is not a TextBlock, and that header is then skipped.
		    var txtTextblock =  TxtTab.Template.FindName("TabItem", TxtTab) as TextBlock;
		    if (txtTextblock != null)
		    {
		        txtTextblock.Text = StringLoader.GlobalStringLoader.GetString(@"D_TXT_STR_12");
		        txtTextblock.FontFamily = FontDef.lightFont;
		    }
		    var materialTextblock = MaterialTab.Template.FindName("TabItem", MaterialTab) as TextBlock;
		    if (materialTextblock != null)
		    {
		        materialTextblock.Text = StringLoader.GlobalStringLoader.GetString(@"D_TXT_STR_13");
		        materialTextblock.FontFamily = FontDef.lightFont;
		    }


		    // Assigning the stored index can raise OnTabCtrlSelectionChanged, which wires the
		    // matching tab.
		    TabCtrl.SelectedIndex = GetTabIndexFromRegister();

            materialList.IsEditState = true;
			materialList.clickEvent += materialList_clickEvent;
			materialList.closeEvent += materialList_closeEvent;
		}
        #region STR_SPACE_INPUT
		/// <summary>
		/// Static relays of the preview area's comment-box events, raised by the previewArea_
		/// handlers below so code without a page reference can react to comment editing.
		/// </summary>
		public static event EventHandler static_tbCommentPreviewKeyDown;
        public static event EventHandler static_tboxCommentEditTextChanged;
        public static event EventHandler static_tboxCommentEditGotFocus;
        public static event EventHandler static_tbCommentLostFocus;
        public static event EventHandler static_CommentMouseLeftButtonDown;
        #endregion
        /// <summary>
        /// Undoes materialList_clickEvent: removes the still frame, shows the live screen again and
        /// restores the comment text border, but only when the text tab is selected.
        /// </summary>
        void materialList_closeEvent()
		{
			previewArea.playArea.screenArea.Children.Clear();
			previewArea.playArea.screen.Visibility = Visibility.Visible;
			previewArea.playArea.screenArea.Visibility = Visibility.Collapsed;
			if(TxtTab.IsSelected)
			{
				previewArea.PopupTextBoxBorder.Visibility = Visibility.Visible;
			}
		}

		/// <summary>
		/// Overlays a still image of the project at the preview's current time and hides both the
		/// live screen and the comment border; each call adds one Image, and
		/// materialList_closeEvent clears them all.
		/// </summary>
		void materialList_clickEvent()
		{
			BitmapSource bmSource = null;
			PbProjectMgr.GetImageByTime(previewArea.CurrentTime, out bmSource);
			var image = new Image { Source = bmSource, Stretch = Stretch.Uniform };
		    previewArea.playArea.screenArea.Children.Add(image);
			previewArea.playArea.screenArea.Visibility = Visibility.Visible;
            previewArea.PopupTextBoxBorder.Visibility = Visibility.Collapsed;
            previewArea.playArea.screen.Visibility = Visibility.Collapsed;
		}

		#endregion UI 璃

		#region UI 覃蚚

		/// <summary>
		/// Asks the host to move to the preview state, then resets the player buttons so Play is
		/// shown and Pause hidden.
		/// </summary>
		private void OnClickBackbtn(object sender, RoutedEventArgs e)
		{
            if (_flickTo!= null)
            {
                _flickTo(StateEnum.Preview);
            }
		    previewArea.btnPause.Visibility = Visibility.Collapsed;
            previewArea.btnPlay.Visibility = Visibility.Visible;
		}

        public event SetFlickable OnSetFlickable;
        
        /// <summary>
        /// Forwards the flick permission to OnSetFlickable with StateEnum.None as the state.
        /// </summary>
        private void SetFlickable(bool canFlick)
		{
			if (OnSetFlickable != null)
			{
				OnSetFlickable(StateEnum.None, canFlick);
			}
		}

		/// <summary>
		/// SelectionChanged is a routed event that also bubbles up from lists and combo boxes
		/// inside the tabs, so only changes whose source is a TabControl switch modes.
		/// </summary>
		private void OnTabCtrlSelectionChanged(object sender, SelectionChangedEventArgs e)
		{
			if (e.OriginalSource is TabControl)
			{
				// Text tab: the page takes the shortcut keys back from the material list, the
				// timeline wiring is removed before the text wiring is attached, and the
				// storyboard stops accepting drops.
				if (TxtTab.IsSelected)
				{
					materialList.Unregistshortkey(null, null);
					RegisterShortKey();
					_helpID = HTMLHelpContextID.EditorStatePage;
					m_editorStatus = EditorStatus.Txt;
					storyBoardArea.AllowDrop = false;
					// With StateEnum.Edit the check in UninitTLine applies and PreLeaving never
					// refuses, so the result only reports whether the timeline was wired.
					bool uninitFlag = UninitTLine(StateEnum.Edit);
					InitTxt();
					previewArea.PopupTextBoxBorder.Visibility = Visibility.Visible;
					// While playing, the comment popup stays closed and editing is off; otherwise
					// the popup is reopened and editing enabled only when the page was entered
					// from the preview state.
					if (PlayStatus.Playing == previewArea.PlayStatus)
					{
						previewArea.screenPopup.IsOpen = false;
						expander.SetEnableEdit(false);
					}
					else
					{
						if (StateEnum.Preview == m_OldState)
						{
							previewArea.screenPopup.IsOpen = true;
							expander.SetEnableEdit(true);
						}

						// 存在資料時才呼叫Event-Handler
						SourceAdvance item = PbSourceMgr.GetCurrentSource();
						// Raised only when a current source exists and someone has subscribed.
						if (null != item && null != NotifyCancelEventHandler)
						    NotifyCancelEventHandler(sender, e);
					}
				}
				else
				{
					// Timeline tab: comment editing on the storyboard is ended before the text
					// wiring is torn down, which saves or rolls back title changes, and the
					// comment popup is closed.
					_helpID = HTMLHelpContextID.EditorStatePageTimeLine;
					m_editorStatus = EditorStatus.TLine;
					storyBoardArea.AllowDrop = true;
					storyBoardArea.ExitComment();
					bool uninitFlag = UninitTxt(StateEnum.Edit);
					InitTLine();
					previewArea.screenPopup.IsOpen = false;
					previewArea.PopupTextBoxBorder.Visibility = Visibility.Collapsed;
				}
				// Both branches end by pushing the new mode to the storyboard and preview, then
				// rebuilding the scene item context menu for that mode.
				SetEditStatus();
				storyBoardArea.InitScenceItemContextMenu();
			}
		}

		/// <summary>
		/// Returns the global source collection, first collapsing doubled line breaks in one title
		/// comment when the movie length and template indexes match the constants. Example: with 10
		/// sources the title at index 6 is changed; "a\r\n\r\nb" becomes "a\r\nb", and only if no
		/// CRLF pair exists is "a\n\nb" turned into "a\nb". The items are edited in place, so the
		/// change persists in the shared collection.
		/// </summary>
		private SourceAdvanceCollection GetSourceCollection()
		{
			SourceAdvanceCollection srcCol = null;
			srcCol = PbSourceMgr.GetSourceCollection();
			if (PbProjectMgr.CurrentMovieLength >= INVALID_MOVIELENGTH_INDEX)
			{
				int title = srcCol.Count - INVALID_COUNT_INDEX;
				if (INVALID_CATEGORY_INDEX == PbTemplateMgr.CurrentCategoryIndex && INVALID_TEMPLATE_INDEX == PbTemplateMgr.CurrentTemplateIndex)
				{
					if (srcCol[title].CommentInfo.Contains(Environment.NewLine + Environment.NewLine))
					{
						srcCol[title].CommentInfo = srcCol[title].CommentInfo.Replace(Environment.NewLine + Environment.NewLine, Environment.NewLine);
					}
					else if (srcCol[title].CommentInfo.Contains(STR_DOUBLESPACE_INPUT))
					{
						srcCol[title].CommentInfo = srcCol[title].CommentInfo.Replace(STR_DOUBLESPACE_INPUT, STR_SPACE_INPUT);
					}
				}
			}

			return srcCol;
		}

		#endregion UI 覃蚚

		#region 苤揭燴

		/// <summary>
		/// Set by OnEnter and reset to None by OnLeave; the tab switch uses it to reopen the
		/// comment popup only after arriving from the preview state.
		/// </summary>
		private StateEnum m_OldState = StateEnum.None;
        /// <summary>
        /// Index of m_CurSource in the source manager, set together with it in SetFontAreaData; -1
        /// until then.
        /// </summary>
        private int m_CurSourceIndex = -1;
		/// <summary>
		/// The fields from here to m_userFontSize hold the font settings the expander works on
		/// through this page; colors are kept as ARGB here and converted to ABGR whenever they are
		/// written into a title.
		/// </summary>
		private string m_font = string.Empty;

		public string Font
		{
			get { return m_font; }
			set { m_font = value; }
		}

		private bool m_IsBlod = false;

		public bool IsBlod
		{
			get { return m_IsBlod; }
			set { m_IsBlod = value; }
		}

		private bool m_IsItalic = false;

		public bool IsItalic
		{
			get { return m_IsItalic; }
			set { m_IsItalic = value; }
		}

		private bool m_IsOverFontSize = false;

	    public bool IsOverFontSize
		{
			get { return m_IsOverFontSize; }
			set { m_IsOverFontSize = value; }
		}

	    private ulong m_FontColor = 0;

	    public ulong FontColor
		{
			get { return m_FontColor; }
			set { m_FontColor = value; }
		}

        private ulong m_BorderColor = 0;

        public ulong BorderColor
		{
			get { return m_BorderColor; }
			set { m_BorderColor = value; }
		}

        private ulong m_ShadowColor = 0;

        public ulong ShadowColor
		{
			get { return m_ShadowColor; }
			set { m_ShadowColor = value; }
		}

		/// <summary>
		/// A double here, but written to titles as ulong, so a fraction is cut off: 12.7 becomes
		/// 12.
		/// </summary>
		private double m_userFontSize = DEFAULT_FONT_SIZE; 

        public double UserFontSize
		{
			get { return m_userFontSize; }
			set { m_userFontSize = value; }
		}

        /// <summary>
        /// Filled in InitTxt by the template manager and handed back to it in UninitTxt when title
        /// changes are rolled back.
        /// </summary>
        private List<ITitle> m_CloneTitleCollection = null;// 这里使用的是浅拷贝直接处理地址
		/// <summary>
		/// Registered in InitTxt; Onexpander_CommonUseChanged shows its wait cursor while applying
		/// fonts to every source.
		/// </summary>
		private IWndWaitHook m_WaitHook = null;

        /// <summary>
        /// Source whose title the font handlers edit; replaced only when SetFontAreaData finds a
        /// current source.
        /// </summary>
        private ISource m_CurSource = null;
		/// <summary>
		/// Looked up from the main window on each access.
		/// </summary>
		public IntPtr Hwnd
		{
			get { return WindowHandleGetter.GetWindowHandle(Application.Current.MainWindow); }
		}

        /// <summary>
        /// Implements the WinForms IWin32Window, so the page can own WinForms dialogs through the
        /// main window handle.
        /// </summary>
        public IntPtr Handle { get { return this.Hwnd; } }

        public Window WPFWindow
        {
            get { return System.Windows.Application.Current.MainWindow; }
        }

        public System.Windows.Forms.IWin32Window WinForm { get { return this; } }

        #region 拖拉到時間軸時，可以快速移轉過來
            /// <summary>
            /// Set when the storyboard starts editing a comment and cleared when that editing ends.
            /// </summary>
            private bool m_IsCommentEditState = false; // 是否為註解編輯狀態
            private bool m_IsFontSetAreaClick = false; // 點選Expander使得註解編輯離開
            private bool m_IsPMBInputChanged = false;
            /// <summary>
            /// Set by SaveChange; UninitTxt saves the title collection when this or another change
            /// flag is set, and rolls it back otherwise.
            /// </summary>
            private bool m_IsFontSetAreaChanged = false;
        #endregion

        /// <summary>
        /// Playback status captured by SavePreviewStatus and replayed by RestorePreviewStatus.
        /// </summary>
        private PlayStatus m_prePlayStatus = PlayStatus.Stopped;
		/// <summary>
		/// Status remembered when the port disconnects, so a reconnect resumes playback only if it
		/// was playing.
		/// </summary>
		private PlayStatus m_tempPlayStatus = PlayStatus.Stopped;
		/// <summary>
		/// Chooses in OnLeaving between a full preview release and releasing only the play handle;
		/// consumed and reset there.
		/// </summary>
		private bool m_IsRelease = false;
        /// <summary>
        /// Non-null only while the scene-adjust dialog is shown; CloseScenceAdjustDialog reads it
        /// before ShowScenceAdjustDialog clears it.
        /// </summary>
        private MaterialEditor m_materialEditor = null;
        /// <summary>
        /// Set when the scene editor changes a scene; the next OnPreviewStart in timeline mode
        /// consumes it and skips syncing the selection once.
        /// </summary>
        private bool m_IsTimeLineRelease = false;
        /// <summary>
        /// Storyboard item targeted by the latest material drop; AttachImage later swaps the loaded
        /// material into whatever item this holds at that moment.
        /// </summary>
        private PbControls.StoryBoardListViewItem _templistItem = null;
        /// <summary>
        /// When true, ShowScenceAdjustDialog does not re-register with the port state manager after
        /// its dialog closes.
        /// </summary>
        private bool m_IsClose = false;
        /// <summary>
        /// Kept false while the page loads font values into its properties, so
        /// expander_FontInfomationChange ignores the change events raised during the load; true
        /// afterwards.
        /// </summary>
        private bool m_IsUpdateFontInfo = false;

        private EditorStatus m_editorStatus = EditorStatus.Txt;// 編輯狀態  
		public bool IsRelease
		{
			get {return m_IsRelease;}
			set {m_IsRelease = value;}
		}

		public EditorStatus editorStatus
		{			
			get {return m_editorStatus;}
			set{ m_editorStatus = value; }			
		}

		public int MaterialListCount
		{
			get { return materialList.MaterialCollection.Count; }
		}

		/// <summary>
		/// After the page transition, the comment popup is reopened in text mode and Popup's
		/// non-public UpdatePosition is called through reflection, so the popup is placed again
		/// relative to its target.
		/// </summary>
		public void OnAnimationEnded(StateEnum oldState)
		{
			if (EditorStatus.Txt == m_editorStatus)
			{
				previewArea.screenPopup.IsOpen = true;
				MethodInfo methodInfo = typeof(Popup).GetMethod("UpdatePosition", BindingFlags.NonPublic | BindingFlags.Instance);
				methodInfo.Invoke(previewArea.screenPopup, null);
			}
		}

		/// <summary>
		/// Accepts every command without acting on it.
		/// </summary>
		public bool HandleCommand(UIInterCmdArgs args)
		{
			return true;
		}

		public event RaiseCommandDelegate RaiseCommandEvent;

		/// <summary>
		/// Raises RaiseCommandEvent only when there is a subscriber and the arguments are not null.
		/// </summary>
		private void RaiseCommand(UIInterCmdArgs args)
		{
			if (RaiseCommandEvent != null && args != null)
			{
				RaiseCommandEvent(args);
			}
		}

		public HTMLHelpContextID HelpID
		{
			get { return _helpID; }
			set { _helpID = value; }
		}

		/// <summary>
		/// A click on the page takes the shortcut keys back from the material list, re-registers
		/// the page's own bindings and lets the list react to the change.
		/// </summary>
		private void OnMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
		{
			materialList.Unregistshortkey(null, null);
			RegisterShortKey();
			materialList.OnIsShortKeyabledChanged();
		}

		/// <summary>
		/// Order matters: events and shortcuts are registered first, the play area is prepared from
		/// the static CurrentFrame, the storyboard receives the normalized source collection, font
		/// data is loaded with the change guard off, and only then is the active tab wired.
		/// </summary>
		public void OnEnter(StateEnum oldState)
		{
			BackBtn.Focus();
			RegisterEvents();
			RegisterShortKey();
			m_OldState = oldState;
			previewArea.playArea.WinKey = WAITHOOK_KEY;
			previewArea.playArea.CurrentFrame = CurrentFrame;
            previewArea.playArea.InitPlay();
            previewArea.playArea.TimelineStatus.IsEditScence = false;
            previewArea.PlayerWindowType = PlayerWindType.PlayerWindType_Edit;
            previewArea.CurrentFrame = CurrentFrame;

			// GetSourceCollection may rewrite one title comment before the storyboard sees the
			// collection.
			storyBoardArea.SourceCollection = GetSourceCollection();
            storyBoardArea.InitStoryBoradArea(previewArea);
			if (EditorStatus.Txt == m_editorStatus)
			{
				SetFontAreaEnable();

                // The guard is off during the load, so the change events SetFontAreaData causes
                // are not written back into the title.
                m_IsUpdateFontInfo = false;
				SetFontAreaData();
                m_IsUpdateFontInfo = true;
			}
			previewArea.WinKey = WAITHOOK_KEY;
			storyBoardArea.WinKey = WAITHOOK_KEY;
			if (EditorStatus.Txt == m_editorStatus)
			{
				InitTxt();
			}
			else
			{
				InitTLine();
			}

			// DwmGetCompositionTimingInfo requires cbSize set to the structure size, and
			// EnsureHandle creates the main window's HWND if none exists yet.
			DwmTimingInfo dwmTimingInfo = new DwmTimingInfo();
			dwmTimingInfo.cbSize = Marshal.SizeOf(dwmTimingInfo);
			WindowInteropHelper wih = new WindowInteropHelper(Application.Current.MainWindow);
			wih.EnsureHandle();
			int hRes = APIs.DwmGetCompositionTimingInfo(wih.Handle, ref dwmTimingInfo);

			// Resource references are resolved dynamically, so the edit-mode template and style
			// selectors follow the resource dictionaries.
			materialList.MaterialList.SetResourceReference(ItemsControl.ItemTemplateSelectorProperty, "MaterialTemplateSelector");
			materialList.MaterialList.SetResourceReference(ItemsControl.ItemContainerStyleSelectorProperty, "MaterialStyleSelectorEdit");
			// Reruns the material area's load logic directly so it applies with the selectors just
			// assigned.
			materialList.MaterialArea_Loaded(null, null);

			materialList.ContainAddMaterialBtn.Height = new GridLength(62);
			materialList.ContainDeleteBtn.Height = new GridLength(62);
			materialList.AddMaterialBtn.Margin = new Thickness(10, 15, 0, 15);
			materialList.AddMaterialBtn.MinWidth = 100;
			materialList.AddMaterialBtn.VerticalAlignment = VerticalAlignment.Top;
			materialList.DeleteBtn.MinWidth = 100;
			materialList.BottomButton.Margin = new Thickness(0, -15, 0, 0);

			materialList.MaterialList.Background = Brushes.Transparent;
			materialList.TextGrid.Background = Brushes.Transparent;
			
        }

		/// <summary>
		/// Clears the remembered state and takes the shortcut keys away from the material list.
		/// </summary>
		public void OnLeave(StateEnum newState)
		{			
            m_OldState = StateEnum.None;
            materialList.Unregistshortkey(null, null);
        }

		/// <summary>
		/// Only a move to the media player prompts, and only when the project was never saved or
		/// has changes. Yes saves, through a save-as dialog for a never-saved project; No continues
		/// without saving; any other result returns false and stops the move. If the save-as dialog
		/// is dismissed, the move still continues.
		/// </summary>
		private bool PreLeaving(StateEnum nextState)
		{
            if (StateEnum.Mediaplayer == nextState)
			{
				if (PbProjectMgr.IsNeverSaved || PbProjectMgr.IsChanged)
				{
                    MessageBoxResult result = PbMessageBox.ShowSaveProjectInfo(Application.Current.MainWindow as IMessageBoxParent);
					switch (result)
					{
						case MessageBoxResult.Yes:

							if (PbProjectMgr.IsNeverSaved)
							{
								showSaveAs();
							}
							else if (PbProjectMgr.IsChanged)
							{
                                PbProjectMgr.SaveProject(PbProjectMgr.CurrentProject.Filename, false, Hwnd);
							}
							break;
						case MessageBoxResult.No:
							break;
						default:
							return false;
					}
				}
			}
			return true;
		}

		/// <summary>
		/// Returning false keeps the page active. The active tab is unwired first, since that step
		/// can prompt and refuse; only after it succeeds are events, shortcuts, the wait hook and
		/// the timeline released, the frame kept in CurrentFrame and thumbnail loading stopped.
		/// </summary>
		public bool OnLeaving(StateEnum nextState)
		{
            if (nextState == StateEnum.Preview)
            {
                // Submits a numeric event entry to the helper facade when leaving for the preview
                // state.
                PbFacadeManager.CreateHelperFacde().SubmitEventEntry(25u);
            }

			if (EditorStatus.Txt == m_editorStatus)
			{
				if (false == UninitTxt(nextState))
				{
					return false;
				}
                previewArea.screenPopup.IsOpen = false;             
			}
			else
			{
				if (false == UninitTLine(nextState))
				{
                    return false;
				}
            }
            
			UnregisterEvents();
            UnregisterShortKey();
            // Pairs with the registration in InitTxt under the same key.
            WndWaitHook.UnRegisteWindow(WAITHOOK_KEY);
			previewArea.playArea.EndPreivew();
			previewArea.playArea.ReleaseTimeline();

            // Clears the playing marker on the current source so it is not shown as playing once
            // the page is gone.
            SourceAdvance item = PbSourceMgr.GetCurrentSource();
            if (null != item)
            {
               item.IsPlaying = System.Windows.Visibility.Hidden;
            }

            // Stored statically so OnEnter can resume from this frame on the next visit.
            CurrentFrame = previewArea.CurrentFrame;
            if (m_IsRelease)
            {
                previewArea.Release();
                m_IsRelease = false;
            }
            else
            {
                previewArea.ReleasePlayHandle();
            }
            
            // Stops background thumbnail loading and empties the play list of the shared source
            // collection.
            PbSourceMgr.StopAttachImage();
            PbSourceMgr.GetSourceCollection().ClearPlayList();

            return true;
		}

		/// <summary>
		/// Shows the project save dialog and, on OK, writes a hidden JPEG thumbnail into the
		/// project folder before saving. The thumbnail name is "VMC" plus the base name of a fresh
		/// temp file: for a temp path ending in \tmp1A2.tmp it becomes \VMCtmp1A2.JPG.
		/// </summary>
		private void showSaveAs()
		{
		    var fileDialog = OpenFileDialogManager.GetProjectFileSaveDialog(Hwnd, PbProjectMgr.ProjectIndex);			
			if (VistaFileDialogResualt.Ok == fileDialog.Show())
			{
				//工程缩略图，存储的格式	 
				BitmapSource bmSource = null;
				// Captures an image of the project into bmSource.
				PbProjectMgr.GetImageByTime(out bmSource);
				string filenamePart = String.Concat(Path.DirectorySeparatorChar.ToString(), @"VMC");
				// GetTempFileName creates an empty file to reserve the name; only the name is
				// used, so that file is deleted right away.
				string tempPathStr = Path.GetTempFileName();
				File.Delete(tempPathStr);

				// Takes the text between the last directory separator and the last dot, the bare
				// temp file name.
				string temStr = tempPathStr.Substring(tempPathStr.LastIndexOf(Path.DirectorySeparatorChar) + 1, tempPathStr.LastIndexOf('.') - tempPathStr.LastIndexOf(Path.DirectorySeparatorChar) - 1);

				filenamePart += temStr;
				filenamePart += ".JPG";

		        string screenNailPath = string.Empty;
		        screenNailPath = screenNailPath + PBEnvironment.ProjectFolder + filenamePart;

				// The frame is encoded to JPEG in memory and decoded by System.Drawing, whose
				// Save(string) keeps the decoded JPEG format when it writes the file.
				JpegBitmapEncoder encoder = new JpegBitmapEncoder();
				encoder.Frames.Add(BitmapFrame.Create(bmSource));
				MemoryStream ms = new MemoryStream();
				encoder.Save(ms);
				System.Drawing.Image thumbnailImage = System.Drawing.Image.FromStream(ms);
				thumbnailImage.Save(screenNailPath);
				//缩略图需要隐藏，传递给vpy								
				File.SetAttributes(screenNailPath, FileAttributes.Hidden);
				// Writes the project XML with the thumbnail path to the chosen file, then saves
				// the project to the same file.
				ProjectMgr m_toWriteProject = new ProjectMgr();
				m_toWriteProject.WriteXml(fileDialog.SaveFileName, screenNailPath, String.Empty);

                PbProjectMgr.SaveProject(fileDialog.SaveFileName, false, Hwnd);
			}
		}

		/// <summary>
		/// Runs once until UninitTxt clears the flag. It snapshots the title collection so changes
		/// can be rolled back, registers the main-window wait hook the expander uses, and attaches
		/// the handlers for font editing, storyboard clicks, comment editing and play and pause.
		/// </summary>
		private void InitTxt()
		{
			if (bIsInitTxt)
				return;
			bIsInitTxt = true;
			// Cleared here and set again by UninitTxt, so the source manager can tell whether the
			// text dialog is open.
			PbSourceMgr.IsClosedTxtDlg = false;

			//TitleCollectionの複製
			PbTemplateMgr.CloneTitleCollection(out m_CloneTitleCollection);

			expander.CommonUseDlgOwner = Application.Current.MainWindow;
			expander.SetRelatingStoryBorad(storyBoardArea);
			m_WaitHook = WndWaitHook.RegisteWindow(Application.Current.MainWindow, WAITHOOK_KEY);
			expander.SetWndWaitHook(m_WaitHook);
            
			expander.CommonFontUseChanged += Onexpander_CommonUseChanged;
			expander.AllReseted += OnAllReseted;
			expander.FontInfomationChange += expander_FontInfomationChange;

			storyBoardArea.PreviewItemClick += OnStoryBoardItemMouseClick;
			storyBoardArea.SourceDoubleClicked += OnstoryBoardArea_SourceDoubleClicked;
            storyBoardArea.CommentEditState += OnCommentEditState;
            storyBoardArea.ExitCommentEdit += storyBoardArea_ExitCommentEdit;
            storyBoardArea.MeterialListSelectionChanged += OnMeterialListSelectionChanged;

            storyBoardArea.ContextMenuPlayClick += storyBoardArea_ContextMenuPlayClick;
            storyBoardArea.SourceItemIsNull += storyBoardArea_SourceItemIsNull;

			previewArea.tbCommentPreviewKeyDown += previewArea_tbCommentPreviewKeyDown;
			previewArea.tboxCommentEditTextChanged += previewArea_tboxCommentEditTextChanged;
			previewArea.tboxCommentEditGotFocus += previewArea_tboxCommentEditGotFocus;
            previewArea.tbCommentLostFocus += previewArea_tbCommentLostFocus;
            previewArea.CommentMouseLeftButtonDown += previewArea_CommentMouseLeftButtonDown;

            previewArea.ClickToPlay += previewArea_ClickToPlay;
            previewArea.ClickToPause += previewArea_ClickToPause;
		}

		/// <summary>
		/// Saves pending font edits, then keeps the title changes if anything changed or rolls both
		/// title collections back, all inside one timeline change bracket. PreLeaving runs
		/// afterwards and can refuse only a move to the media player, so a refusal returns false
		/// after the titles were already kept or rolled back. For the media player the init flag is
		/// not checked here, as the comment below says.
		/// </summary>
		private bool UninitTxt(StateEnum nextState)
		{
            // When the next state is Mediaplayer, the init flag is not checked here. It is cleared
            // once the text handlers are detached, so a later InitTxt attaches them again.
            if (StateEnum.Mediaplayer != nextState)
            {
                if (false == bIsInitTxt)
                {
                    return false;
                }
                bIsInitTxt = false;
            }
			// Opens a timeline change that ExTimelineChanged below closes, around the font save
			// and the title save or rollback.
			PbPreviewMgr.BeforeExTimelineChange();
			SaveChange();

			//ここで、タイトルの保存をする
			//変更があった場合、ProjectChangedにする必要あり
			if (m_IsPMBInputChanged || m_IsFontSetAreaChanged || storyBoardArea.IsCommentOrTitleChange)
			{
                // Marks the project as changed before saving the title collection.
                PbProjectMgr.SetProjectChanged(Hwnd);
				SaveTitleCollection();
			}
			else
			{
				// Rolls back both the source manager's titles and the template manager's titles,
				// the latter from the clone made in InitTxt.
				UndoTitleCollection();
				PbTemplateMgr.UndoTitleCollection(m_CloneTitleCollection);
			}

			PbPreviewMgr.ExTimelineChanged();

			if (false == PreLeaving(nextState))
				return false;

			// Marks the text dialog closed; InitTxt clears this again.
			PbSourceMgr.IsClosedTxtDlg = true;

			expander.CommonFontUseChanged -= Onexpander_CommonUseChanged;
			expander.AllReseted -= OnAllReseted;
			expander.FontInfomationChange -= expander_FontInfomationChange;
			storyBoardArea.PreviewItemClick -= OnStoryBoardItemMouseClick;
			storyBoardArea.SourceDoubleClicked -= OnstoryBoardArea_SourceDoubleClicked;
            storyBoardArea.CommentEditState -= OnCommentEditState;
            storyBoardArea.ExitCommentEdit -= storyBoardArea_ExitCommentEdit;
            storyBoardArea.MeterialListSelectionChanged -= OnMeterialListSelectionChanged;
            storyBoardArea.ContextMenuPlayClick -= storyBoardArea_ContextMenuPlayClick;
			previewArea.tbCommentPreviewKeyDown -= previewArea_tbCommentPreviewKeyDown;
			previewArea.tboxCommentEditTextChanged -= previewArea_tboxCommentEditTextChanged;
            previewArea.tboxCommentEditGotFocus -= previewArea_tboxCommentEditGotFocus;
            previewArea.tbCommentLostFocus -= previewArea_tbCommentLostFocus;
            previewArea.CommentMouseLeftButtonDown -= previewArea_CommentMouseLeftButtonDown;
            previewArea.ClickToPlay -= previewArea_ClickToPlay;
            previewArea.ClickToPause -= previewArea_ClickToPause;
            bIsInitTxt = false;
            
			return true;
		}

		/// <summary>
		/// Runs once until UninitTLine clears the flag; it marks the material list as being inside
		/// the timeline, lets storyboard items be dragged to the material list's view, and attaches
		/// drop, play, scene-adjust and material-preview handlers.
		/// </summary>
		private void InitTLine()
		{
			if (bIsInitTLine)
				return;
			bIsInitTLine = true;
			materialList.IsInTimeLineDialog = true;
            storyBoardArea.SetOutDragOutControl(materialList.ActiveListView);

			storyBoardArea.ItemDBClick += OnStoryBoardItemDBClick;
			storyBoardArea.ItemPreDrop += OnStoryBoardItemPreDrop;
			storyBoardArea.ItemDroped += OnStoryBoardItemDropped;
			storyBoardArea.ItemPlay += OnStoryBoardItemPlay;

			storyBoardArea.ItemScenceAdjust += OnStoryBoardItemScenceAdjust;
			storyBoardArea.ScenceAdjustEnable += OnStoryBoardScenceAdjustEnable;
            storyBoardArea.EditMaterialAdded += storyBoardArea_MaterialAdded;

			previewArea.ScenceAdjust += OnPreviewScenceAdjust;

			materialList.PreviewOpening += OnMaterialPreviewOpening;
			materialList.PreviewClosed += OnMaterialPreviewClosed;
		}

		/// <summary>
		/// PreLeaving runs before any handler is detached. It can refuse only the media player
		/// move, and that path skips the flag step, so a refusal leaves the timeline wiring and the
		/// flag as they were.
		/// </summary>
		private bool UninitTLine(StateEnum nextState)
		{
            // Same rule as UninitTxt: leaving for Mediaplayer skips the init-flag check and clears
            // the flag once the handlers are detached.
            if (StateEnum.Mediaplayer != nextState)
            {
                if (bIsInitTLine == false)
                    return false;
                bIsInitTLine = false;
            }
            if (false == PreLeaving(nextState))
				return false;

			storyBoardArea.ItemDBClick -= OnStoryBoardItemDBClick;
			storyBoardArea.ItemPreDrop -= OnStoryBoardItemPreDrop;
			storyBoardArea.ItemDroped -= OnStoryBoardItemDropped;
			storyBoardArea.ItemPlay -= OnStoryBoardItemPlay;

			storyBoardArea.ItemScenceAdjust -= OnStoryBoardItemScenceAdjust;
			storyBoardArea.ScenceAdjustEnable -= OnStoryBoardScenceAdjustEnable;
            storyBoardArea.EditMaterialAdded -= storyBoardArea_MaterialAdded;

			previewArea.ScenceAdjust -= OnPreviewScenceAdjust;

			materialList.PreviewOpening -= OnMaterialPreviewOpening;
			materialList.PreviewClosed -= OnMaterialPreviewClosed;
			bIsInitTLine = false;

            // Frees PMB data held by the manager, but only if an instance exists, so none is
            // created here.
            if (PMBDataManager.IsHasInstance)
            {
                PMBDataManager.Instance().ReleaseResource();
            }
			return true;
		}

		/// <summary>
		/// Events kept for the whole page visit, as opposed to the per-tab ones; UnregisterEvents
		/// in OnLeaving removes them. The port state manager is attached to the main window so
		/// connection changes can pause and resume playback.
		/// </summary>
		private void RegisterEvents()
		{
			storyBoardArea.ItemMouseRClick += OnStoryBoardItemMouseRClick;
			storyBoardArea.ItemSelectChanged += OnStoryBoardItemSelectChanged;

			previewArea.PreviewPlay += OnPreviewPlay;
			previewArea.PreviewStart += OnPreviewStart;
			previewArea.PreviewEnd += OnPreviewEnd;
			previewArea.PreviewError += OnPreviewError;

            PortStateManager.GetPortStateManager().RegisterWindow(Application.Current.MainWindow);
            PortStateManager.GetPortStateManager().PortStatusChanged += m_PortStateManager_PortStatusChanged;
            PortStateManager.GetPortStateManager().ShowDisconnectMessage += m_PortStateManager_ShowDisconnectMessage;
		}

		/// <summary>
		/// Shows the disconnect information on the UI thread; from another thread the same handler
		/// is queued at Send priority and runs again on the dispatcher.
		/// </summary>
		void m_PortStateManager_ShowDisconnectMessage(object sender, RoutedEventArgs e)
		{
			if (Dispatcher.CheckAccess())
			{
                PortStateManager.GetPortStateManager().ShowDisconnectInfo();
			}
			else
			{
				Dispatcher.BeginInvoke(DispatcherPriority.Send, new RoutedEventHandler(m_PortStateManager_ShowDisconnectMessage), sender,  e);
			}
		}

		private void UnregisterEvents()
		{
			storyBoardArea.ItemSelectChanged -= OnStoryBoardItemSelectChanged;
			storyBoardArea.ItemMouseRClick -= OnStoryBoardItemMouseRClick;

			previewArea.PreviewPlay -= OnPreviewPlay;
			previewArea.PreviewStart -= OnPreviewStart;
			previewArea.PreviewEnd -= OnPreviewEnd;
			previewArea.PreviewError -= OnPreviewError;
		    var mgr = PortStateManager.GetPortStateManager();
            mgr.UnregisterWindow();
            mgr.PortStatusChanged -= m_PortStateManager_PortStatusChanged;
            mgr.ShowDisconnectMessage -= m_PortStateManager_ShowDisconnectMessage;
		}

		/// <summary>
		/// Opening a material preview records the playback state and pauses; closing it restores
		/// the state.
		/// </summary>
		private void OnMaterialPreviewOpening(object sender, RoutedEventArgs e)
		{
			SavePreviewStatus();
		}

		private void OnMaterialPreviewClosed(object sender, RoutedEventArgs e)
		{
			RestorePreviewStatus();			
		}

		/// <summary>
		/// The storyboard reports no usable source, so font editing is turned off.
		/// </summary>
		private void storyBoardArea_SourceItemIsNull(object sender, EventArgs e)
		{
			expander.SetEnableEdit(false);
		}

		void storyBoardArea_ContextMenuPlayClick(object sender, RoutedEventArgs e)
		{
            previewArea.PlayPreview();
            expander.SetEnableEdit(false);
        }
        /// <summary>
        /// A new storyboard selection reloads the font area for the new current source, with the
        /// change guard off during the load.
        /// </summary>
        private void OnMeterialListSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            SetFontAreaEnable();

            m_IsUpdateFontInfo = false;
            SetFontAreaData();
            m_IsUpdateFontInfo = true;
        }
        /// <summary>
        /// Ends comment editing, hands focus to the expander if the font area was clicked, then
        /// re-selects the current source's range so the preview follows it.
        /// </summary>
        private void storyBoardArea_ExitCommentEdit(object sender, RoutedEventArgs e)
        {
            m_IsCommentEditState = false;   

            if (m_IsFontSetAreaClick)
            {
                m_IsFontSetAreaClick = false;
                expander.Focus();
            }
            if (null != m_CurSource)
            {
                OnStoryBoardItemMouseClick(sender, new StoryBoradAreaEventArgs(m_CurSource.TimelineRange));           
            }
        }
		private void OnStoryBoardItemMouseClick(object sender, StoryBoradAreaEventArgs e)
		{
			if (null != e && null != e.Range)
			{
                UpdatePreviewArea(e.Range);
			}
		}

        /// <summary>
        /// While playing, the preview is paused, moved to the range and restarted, so playback
        /// continues from the new position; otherwise it is only moved.
        /// </summary>
        private void UpdatePreviewArea(IRange range)
        {
            if (PlayStatus.Playing == previewArea.PlayStatus)
            {
                previewArea.PausePreview();
                previewArea.SetPlayFrame(range);
                previewArea.PlayPreview();
            }
            else
                previewArea.SetPlayFrame(range);
        }

		/// <summary>
		/// A right click always pauses and moves the preview to the clicked range; font editing is
		/// re-enabled only in text mode.
		/// </summary>
		private void OnStoryBoardItemMouseRClick(object sender, StoryBoradAreaEventArgs e)
		{
			if (null == e || null == e.Range)
				return;

            previewArea.PausePreview();
            previewArea.SetPlayFrame(e.Range);
            if (EditorStatus.Txt == m_editorStatus)
			{
				SetFontAreaEnable();
			}
		}

		private void OnstoryBoardArea_SourceDoubleClicked(object sender, StoryBoradAreaEventArgs e)
		{
			if (null != e && null != e.Range)
			{
				if (PlayStatus.Playing == previewArea.PlayStatus) // 判斷目前狀態為播放
				{
					previewArea.PausePreview(); // 暫停動作
					previewArea.SetPlayFrame(e.Range); // 設定點選的Source
					previewArea.PlayPreview(); // 重新啟動播放
				}
				else
				{
					previewArea.SetPlayFrame(e.Range);
					previewArea.PlayPreview();
				}
				// Playback is running after either branch, so font editing is turned off.
				expander.SetEnableEdit(false);
			}
		}

        /// <summary>
        /// Marks comment editing as active and moves the preview to the item being commented,
        /// without starting playback.
        /// </summary>
        private void OnCommentEditState(object sender, StoryBoradAreaEventArgs e)
        {
            if (null != e && null != e.Range)
            {
                m_IsCommentEditState = true;
                previewArea.SetPlayFrame(e.Range);
            }
        }
		private void OnStoryBoardItemDBClick(object sender, StoryBoradAreaEventArgs e)
		{
			if (null != e && null != e.Range)
			{
				previewArea.SetPlayFrame(e.Range);
				previewArea.PlayPreview();
			}
		}

		private void OnStoryBoardItemSelectChanged(object sender, StoryBoradAreaEventArgs e)
		{
			if (null != e && null != e.Range)
			{
				previewArea.SetPlayFrame(e.Range);
			}
		}

		/// <summary>
		/// Before a drop, playback is paused and the preview released. A timeline change is opened
		/// only if none is open, with the storyboard flag recording it, so OnStoryBoardItemDropped
		/// closes exactly one change however many pre-drops occurred.
		/// </summary>
		private void OnStoryBoardItemPreDrop(object sender, StoryBoradAreaEventArgs e)
		{
			if (PlayStatus.Paused != previewArea.PlayStatus)
			{
				previewArea.PausePreview();
			}
			previewArea.Release();

			if (false == storyBoardArea.IsNewTimeLineRelease)
			{
				PbPreviewMgr.BeforeExTimelineChange();
				storyBoardArea.IsNewTimeLineRelease = true;
			}
		}

        /// <summary>
        /// Moves the preview to the dropped item and closes the timeline change opened in
        /// OnStoryBoardItemPreDrop, if one is open.
        /// </summary>
        private void OnStoryBoardItemDropped(object sender, StoryBoradAreaEventArgs e)
        {
            if (null != e && null != e.Range)
            {
                previewArea.SetPlayFrame(e.Range);
            }
            if (storyBoardArea.IsNewTimeLineRelease)
            {
                PbPreviewMgr.ExTimelineChanged();
                storyBoardArea.IsNewTimeLineRelease = false;
            }
                
        }
		private void OnStoryBoardItemPlay(object sender, StoryBoradAreaEventArgs e)
		{
			previewArea.PlayPreview();
		}

		private void OnStoryBoardItemScenceAdjust(object sender, StoryBoradAreaEventArgs e)
		{
			ShowScenceAdjustDialog();
		}

		/// <summary>
		/// Passes the storyboard's enabled state on to the preview's scene-adjust button.
		/// </summary>
		private void OnStoryBoardScenceAdjustEnable(object sender, RoutedPropertyChangedEventArgs<bool> e)
		{
			if (null != e)
			{
				previewArea.EnableScenceAdjustBtn(e.NewValue);
			}
		}

        /// <summary>
        /// A null or empty list is ignored. If the material list already holds a matching material
        /// it is swapped into the dropped item at once; otherwise the add waits for SystemIdle
        /// priority, then brings the main window forward and starts a background add task.
        /// </summary>
        void storyBoardArea_MaterialAdded(object sender, EditAddMaterialEventArgs e)
        {
            if (null == e.MaterialList || null != e.MaterialList && e.MaterialList.Count == 0)
            {
                return;
            }
            _templistItem = e.ListItem;                     

            //先查找timeline 上的，是否有相同的
            IMaterialAdvanceBase foundMat = materialList.FindMaterialItem(e.MaterialList);
            // FindMaterialItem searches the material list for a material matching the dropped
            // files.
            if (null != foundMat)
            {
                storyBoardArea.MaterialOnScenceExchange(foundMat, _templistItem);
                return;
            }                    

            this.Dispatcher.BeginInvoke(DispatcherPriority.SystemIdle, new ThreadStart(() =>
                {
                    if (null != e.MaterialList)
                    {
                        ForegroundSetter.ActiveForeWindow(Application.Current.MainWindow);
                        StartAddMaterial(e.MaterialList);
                    }
                }));
        }
        /// <summary>
        /// Queues the add on the task manager; TaskWorking reports each result, possibly from
        /// another thread, which is why the handlers check dispatcher access.
        /// </summary>
        private void StartAddMaterial(MaterialArrayList m_addFileNames)
        {
            AddMaterialTaskCommand addMaterialCommand = new AddMaterialTaskCommand(m_addFileNames);
            addMaterialCommand.TaskWorking += new TaskWorkingEventHandler(m_addMaterialCommand_TaskWorking);
            addMaterialCommand.IsAddedMaterial = true;
            ThreadTaskManager.Instance.AddCommand(addMaterialCommand);
        }

        /// <summary>
        /// When the limit is exceeded, a message is shown on the UI thread, re-entering through a
        /// synchronous Invoke if needed: a PassedCount of 1 gives the message with exporter info,
        /// above 1 the general one, 0 none. Other reports go to OnMaterialAdding unless TotalCount
        /// is -1, in which case nothing is done.
        /// </summary>
        void m_addMaterialCommand_TaskWorking(object sender, TaskWorkingEventArgs e)
        {
            AddMaterailTaskWorkingEventArgs v = (AddMaterailTaskWorkingEventArgs)e;
            if (v.IsNumBeyond)
            {
                if (Dispatcher.CheckAccess())
                {
                    if (1 == v.PassedCount)
                    {
                        PbMessageBox.ShowMaterialBeyondWithExporterInfo(PBEnvironment.MaterialMax, this);
                    }
                    else if (1 < v.PassedCount)
                    {
                        PbMessageBox.ShowMaterialBeyondInfo(this);
                    }
                    return;
                }
                else
                {
                    Dispatcher.Invoke(DispatcherPriority.Send, new TaskWorkingEventHandler(m_addMaterialCommand_TaskWorking), sender, e);
                    return;
                }
            }
            else if (-1 != v.TotalCount)
            {
                OnMaterialAdding(sender, v);
                return;
            }
        }

        private void ShowMVCWarning()
        {
            bool done = false;
            PbMessageBox.ShowMVCWaringMessage(Application.Current.MainWindow as IMessageBoxParent, out done);
        }

        /// <summary>
        /// Runs on the UI thread, invoking itself there if needed. An added material gets the PMB
        /// date, joins the global material collection, receives the PMB 3D setting if it is not an
        /// original 3D file and PMB data exists, and then has its thumbnail loaded by a queued
        /// task. Three error IDs show a message; the add-exception error and any other error are
        /// dropped silently.
        /// </summary>
        private void OnMaterialAdding(object sender, TaskWorkingEventArgs e)
        {
            if (Dispatcher.CheckAccess())
            {
                AddMaterailTaskWorkingEventArgs v = (AddMaterailTaskWorkingEventArgs)e;
                if (null != v.Material)
                {
                    // Latches: once any added material is MVC the flag stays true.
                    if (false == m_HasMVC)
                    {
                        m_HasMVC = v.IsMVC;
                    }
                    SetDateTimeFromPMB(v.Material);
                    PbMaterialMgr.GetMaterialCollection().Add(v.Material);
                    if (false == v.Material.IsOriginal3D)
                    {
                        if (PMBDataManager.IsHasData)
                        {
                            SetPMBInformation(v.Material);
                        }
                    }
                    AttachImageTaskCommand attachImageCommand = new AttachImageTaskCommand();
                    attachImageCommand.TaskWorking += new TaskWorkingEventHandler(AttachImage);
                    attachImageCommand.AttachImageMaterialList.Add(v.Material);
                    ThreadTaskManager.Instance.AddCommand(attachImageCommand);
                }
                else if (null != v.Error)
                {
                    switch (v.Error.ErrorID)
                    {
                        case ErrorId.FAIL_NOT_SUPPORTED_OUTER_EXPORTED_FILE_ERROR:
                            ErrorCase.ShowErrorMessage(ErrorId.FAIL_NOT_SUPPORTED_OUTER_EXPORTED_FILE_ERROR,this);
                            break;
                        case ErrorId.FAIL_NOT_SUPPORTED_EXPORTED_FILE_ERROR:
                            ErrorCase.ShowErrorMessage(ErrorId.FAIL_NOT_SUPPORTED_EXPORTED_FILE_ERROR,this);
                            break;
                        case ErrorId.FAIL_FILE_NOT_FOUND_ERROR:
                            ErrorCase.ShowErrorMessage(ErrorId.FAIL_FILE_NOT_FOUND_ERROR,this);
                            break;
                        case ErrorId.FAIL_ADD_MATERIAL_EXCEPTION_ERROR:
                            break;
                    }
                }
            }
            else
            {
                Dispatcher.Invoke(DispatcherPriority.Send, new TaskWorkingEventHandler(OnMaterialAdding), sender, e);
                return;
            }
        }

        /// <summary>
        /// Changes nothing unless the PMB entry for the file is marked 3D; then still pictures get
        /// the cross 2D structure and every other material the stereoscopic 3D one.
        /// </summary>
        private void SetPMBInformation(MaterialAdvanceBase material)
        {
            if (null != material)
            {
                PMBDataItem pmbDataItem = PMBDataManager.Instance().FindItem(material.FilePath);
                if (null != pmbDataItem)
                {
                    if (pmbDataItem.Is3D)
                    {
                        IStillPicture still = material as IStillPicture;
                        if (null != still)
                        {
                            material.TreeDFrameStructure = TreeDStructureInfoEnum.UnilateralCross2D;
                        }
                        else
                        {
                            material.TreeDFrameStructure = TreeDStructureInfoEnum.Stereoscopic3D;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// On the UI thread, stores the loaded thumbnail in the material and swaps the material
        /// into the item in _templistItem.
        /// </summary>
        private void AttachImage(object sender, TaskWorkingEventArgs e)
        {
            if (Dispatcher.CheckAccess())
            {
                AttachImageTaskWorkingEventArgs v = (AttachImageTaskWorkingEventArgs)e;
                v.Material.ThumbnailImage = v.ImageSource;
                storyBoardArea.MaterialOnScenceExchange(v.Material,_templistItem);
                return;
            }
            else
            {
                Dispatcher.Invoke(DispatcherPriority.Send, new TaskWorkingEventHandler(AttachImage), sender, e);
                return;
            }
        }
        /// <summary>
        /// Set in OnMaterialAdding once any added material is MVC.
        /// </summary>
        private bool m_HasMVC = false;

		/// <summary>
		/// Copies the PMB date to the material only when PMB info exists and its date is not empty,
		/// so an existing date is otherwise kept.
		/// </summary>
		private void SetDateTimeFromPMB(IMaterial material)
		{
			String pathName = material.Filename;
            IHelperFacade m_pHelperFacade = HelperFacade.CreateInstance();
            IPMBInfo m_pInfo = m_pHelperFacade.GetInfoFromPMB(pathName);
			if (null != m_pInfo && false == String.IsNullOrEmpty(m_pInfo.DateTime))
			{
				material.DateTime = m_pInfo.DateTime;
			}
		}
        #region STR_SPACE_INPUT
        /// <summary>
        /// These handlers forward the preview area's comment-box events unchanged to the static
        /// events declared near the top.
        /// </summary>
        void previewArea_tbCommentPreviewKeyDown(object sender, EventArgs e)
		{
			if (static_tbCommentPreviewKeyDown != null)
                static_tbCommentPreviewKeyDown(sender, e);
		}

		void previewArea_tboxCommentEditTextChanged(object sender, EventArgs e)
		{
			if (static_tboxCommentEditTextChanged != null)
				static_tboxCommentEditTextChanged(sender, e);
		}

		void previewArea_tboxCommentEditGotFocus(object sender, EventArgs e)
		{
            if (static_tboxCommentEditGotFocus != null)
                static_tboxCommentEditGotFocus(sender, e);
		}

        void previewArea_tbCommentLostFocus(object sender, EventArgs e)
        {
            if (static_tbCommentLostFocus != null)
                static_tbCommentLostFocus(sender, e);
        }

        void previewArea_CommentMouseLeftButtonDown(object sender, EventArgs e)
        {
            if (static_CommentMouseLeftButtonDown != null)
                static_CommentMouseLeftButtonDown(sender, e);
        }
        #endregion
        /// <summary>
        /// After a click to pause, font editing is enabled again if the source allows it, and the
        /// comment popup reopens in text mode.
        /// </summary>
        void previewArea_ClickToPause(object sender, EventArgs e)
        {
            SetFontAreaEnable();
            if (EditorStatus.Txt == m_editorStatus)
            {
                previewArea.screenPopup.IsOpen = true;
            }
        }

        /// <summary>
        /// Playback started by a click turns font editing off and hides the comment popup in text
        /// mode.
        /// </summary>
        void previewArea_ClickToPlay(object sender, EventArgs e)
        {
            expander.SetEnableEdit(false);
            if (EditorStatus.Txt == m_editorStatus)
            {
                previewArea.screenPopup.IsOpen = false;
            }
        }

        #region 蛁砩they's preview event
        /// <summary>
        /// Keeps the storyboard selection on the item at the frame being played.
        /// </summary>
        void OnPreviewPlay(object sender, PlayEventArgs e)
        {
            if (null != e)
            {
                storyBoardArea.SetItemSelected(e.CurrentFrameIndex);
            }
        }

		/// <summary>
		/// In timeline mode right after a scene change, the first start only consumes
		/// m_IsTimeLineRelease and leaves the selection alone; every other start selects the item
		/// at the current frame.
		/// </summary>
		private void OnPreviewStart(object sender, PlayEventArgs e)
        {
            if (null == e)
            {
                return;
            }
            if (EditorStatus.Txt == m_editorStatus)
            {
                SetFontAreaEnable();
            }
            if (EditorStatus.TLine == m_editorStatus && m_IsTimeLineRelease)
            {
                m_IsTimeLineRelease = false;
                return;
            }
            storyBoardArea.SetItemSelected(e.CurrentFrameIndex);
        }

        /// <summary>
        /// At the end of playback the storyboard can scroll again and selects index 0; text mode
        /// reopens the comment popup.
        /// </summary>
        void OnPreviewEnd(object sender, PlayEventArgs e)
        {
            storyBoardArea.ActiveListView.IsScrollAvail = true;
            storyBoardArea.SetItemSelected(0);
            if (EditorStatus.Txt == m_editorStatus)
            {
                SetFontAreaEnable();
                previewArea.screenPopup.IsOpen = true;
            }
        }

		/// <summary>
		/// After a playback error the storyboard can scroll again and its selection is set with
		/// ulong.MaxValue instead of a frame index.
		/// </summary>
		void OnPreviewError(object sender, PlayEventArgs e)
		{
			storyBoardArea.ActiveListView.IsScrollAvail = true;
			storyBoardArea.SetItemSelected(ulong.MaxValue);
		}
        #endregion

        /// <summary>
        /// Loads the title's default font values into the page with the guard off, refreshes the
        /// expander, then lets SaveChange write them into the title, which it does only when the
        /// expander reports changes. The reset sits inside one timeline change, and the preview is
        /// finally moved back to the source's range. BorderColor is not part of the reset.
        /// </summary>
        private void OnAllReseted(object sender, RoutedEventArgs e)
        {
            if (null != m_CurSource && null != m_CurSource.Title)
            {
                // [1.6.3.5] CloneComment放在CommonFontUseStatusChanged
                if (!String.IsNullOrEmpty(m_CurSource.VedioFile))
                {
                    PbSourceMgr.CloneComment(m_CurSourceIndex);
                }
                    
                PbPreviewMgr.BeforeExTimelineChange();
                
                m_IsUpdateFontInfo = false;

                ITitle defaultTitle = m_CurSource.Title;
                Font = FontComboBox.CheckFontInList(defaultTitle.DefaultFont);
                IsBlod = defaultTitle.TitleEx.DefaultIsBold;
                IsItalic = defaultTitle.TitleEx.DefaultIsItalic;
                IsOverFontSize = defaultTitle.TitleEx.DefaultIsOver;
                UserFontSize = defaultTitle.TitleEx.DefaultTextSize;
                FontColor = ColorEntry.ABGRtoARGB(defaultTitle.TitleEx.DefaultTextColor);
                ShadowColor = ColorEntry.ABGRtoARGB(defaultTitle.TitleEx.DefaultShadowColor);
                
                expander.Refresh();
                m_IsUpdateFontInfo = true;

                SaveChange();
                
                PbPreviewMgr.ExTimelineChanged();
                OnStoryBoardItemMouseClick(sender, new StoryBoradAreaEventArgs(m_CurSource.TimelineRange));

            }
        }
		//改变扩张剪贴瞬间
		private void OnPreviewScenceAdjust(object sender, EventArgs e)
		{
			// Makes the storyboard's selected item current, if one is selected, so the dialog
			// opens on it; with no selection the current source stays unchanged.
			int index = storyBoardArea.GetCurrentSelectIndex();
			if (-1 < index)
			{
				PbSourceMgr.SetCurrentSource(index);
			}

			ShowScenceAdjustDialog();
		}

        /// <summary>
        /// Any earlier bindings are removed first, so repeated calls from OnEnter, tab switches and
        /// clicks do not pile up duplicates. The bindings are added to the main window, so the keys
        /// work anywhere in it; F6 and Ctrl+P both trigger play.
        /// </summary>
        private void RegisterShortKey()
        {
            if (null != m_CommandPlay)
            {
                UnregisterShortKey();
            }
            m_CommandPlay = new CommandBinding(m_AccessKeyPlay, OnAccessKeyPlay);
            m_InputF6 = new InputBinding(m_AccessKeyPlay, new KeyGesture(Key.F6));
            m_InputCtrlP = new InputBinding(m_AccessKeyPlay, new KeyGesture(Key.P, ModifierKeys.Control));

            m_CommandBlodCheck = new CommandBinding(m_AccessKeyBlodCheck, OnAccessKeyBlodCheck);
            m_InputCtrlB = new InputBinding(m_AccessKeyBlodCheck, new KeyGesture(Key.B, ModifierKeys.Control));

            m_CommandItalicCheck = new CommandBinding(m_AccessKeyItalicCheck, OnAccessKeyItalicCheck);
            m_InputCtrlI = new InputBinding(m_AccessKeyItalicCheck, new KeyGesture(Key.I, ModifierKeys.Control));

            Application.Current.MainWindow.CommandBindings.Add(m_CommandPlay);
            Application.Current.MainWindow.InputBindings.Add(m_InputF6);
            Application.Current.MainWindow.InputBindings.Add(m_InputCtrlP);

            Application.Current.MainWindow.CommandBindings.Add(m_CommandBlodCheck);
            Application.Current.MainWindow.InputBindings.Add(m_InputCtrlB);

            Application.Current.MainWindow.CommandBindings.Add(m_CommandItalicCheck);
            Application.Current.MainWindow.InputBindings.Add(m_InputCtrlI);
        }

        /// <summary>
        /// Removes the exact binding instances stored by RegisterShortKey.
        /// </summary>
        private void UnregisterShortKey()
        {
            Application.Current.MainWindow.CommandBindings.Remove(m_CommandPlay);
            Application.Current.MainWindow.InputBindings.Remove(m_InputF6);
            Application.Current.MainWindow.InputBindings.Remove(m_InputCtrlP);

            Application.Current.MainWindow.CommandBindings.Remove(m_CommandBlodCheck);
            Application.Current.MainWindow.InputBindings.Remove(m_InputCtrlB);

            Application.Current.MainWindow.CommandBindings.Remove(m_CommandItalicCheck);
            Application.Current.MainWindow.InputBindings.Remove(m_InputCtrlI);
        }

        /// <summary>
        /// Toggles between playing and paused; in text mode pausing reopens the comment editor and
        /// playing hides it. A stopped preview is not started, and in every case the wait cursor of
        /// the page's hook is cleared.
        /// </summary>
        private void OnAccessKeyPlay(object sender, RoutedEventArgs e)
        {
            switch (previewArea.PlayStatus)
            {
                case PlayStatus.Playing:
                    previewArea.PausePreview(); 
                    previewArea.btnPlay.Focus();
                    if (EditorStatus.Txt == m_editorStatus)
                    {
                        expander.SetEnableEdit(true);
                        previewArea.screenPopup.IsOpen = true;
                        previewArea.tboxCommentEdit.Visibility = Visibility.Visible;
                    }
                    break;
                case PlayStatus.Paused:
                    previewArea.PlayPreview(); 
                    previewArea.btnPause.Focus();
                    if (EditorStatus.Txt == m_editorStatus)
                    {
                        expander.SetEnableEdit(false);
                        previewArea.screenPopup.IsOpen = false;
                        previewArea.tboxCommentEdit.Visibility = Visibility.Collapsed;
                        previewArea.playArea.screen.Visibility = Visibility.Visible;
                    }
                    break;
            }

            WndWaitHook.GetWaitHook(WAITHOOK_KEY).ChangeWaitCursor(false);
        }

        /// <summary>
        /// Bold and italic shortcuts reach the expander only in text mode.
        /// </summary>
        private void OnAccessKeyBlodCheck(object sender, RoutedEventArgs e)
        {
            if (EditorStatus.Txt == m_editorStatus)
            {
                expander.OnAccessKeyBlodCheck(sender, e);
            }          
        }

        private void OnAccessKeyItalicCheck(object sender, RoutedEventArgs e)
        {
            if (EditorStatus.Txt == m_editorStatus)
            {
                expander.OnAccessKeyItalicCheck(sender, e);
            }
        }

        private PlayStatus PreviewStatus
        {
            get { return m_prePlayStatus; }
            set { m_prePlayStatus = value; }
        }

        /// <summary>
        /// Records the status and frame before pausing: Playing and Paused keep the current frame,
        /// Stopped resets it to 0, and any other status leaves CurrentFrame as it was.
        /// </summary>
        private void SavePreviewStatus()
        {
            PreviewStatus = previewArea.PlayStatus;
            switch (PreviewStatus)
            {
                case PlayStatus.Playing:
                    CurrentFrame = previewArea.CurrentFrame;
                    break;
                case PlayStatus.Paused:
                    CurrentFrame = previewArea.CurrentFrame;
                    break;
                case PlayStatus.Stopped:
                    CurrentFrame = 0;
                    break;
            }
            previewArea.PausePreview();
        }

        /// <summary>
        /// Always moves to CurrentFrame first; then restarts playback only if it was playing,
        /// pauses again if it was paused, and stops there for every other status.
        /// </summary>
        private void RestorePreviewStatus()
        {
            previewArea.SetPlayFrame(CurrentFrame);
            switch (PreviewStatus)
            {
                default:
                    return;
                case PlayStatus.Playing:
                    previewArea.PlayPreview();
                    break;
                case PlayStatus.Paused:
                    previewArea.PausePreview();
                    break;
            }
        }
        /// <summary>
        /// Opens the scene editor modally for the current source, starting at its active range's
        /// begin; with no current source nothing happens. Thumbnail loading and dragging are
        /// suspended, and the port manager is detached while the dialog is open. Closed runs before
        /// ShowDialog returns, so CloseScenceAdjustDialog can still read m_materialEditor.
        /// </summary>
        private void ShowScenceAdjustDialog()
        {
            SourceAdvance sourceItem = PbSourceMgr.GetCurrentSource();
            if (null == sourceItem)
            {
                return;
            }
            WndWaitHook.GetWaitHook(DTLINE_WINDOW_KEY).ChangeWaitCursor(true);
            materialList.CanDragDrop = false;
            PbSourceMgr.SuspendAttachImage();
            m_materialEditor = PreviewControlManager.CreateMaterialEditor(sourceItem.ActiveRange.FrameBegin, sourceItem.ActiveRange.TimeBegin, null);
            m_materialEditor.Owner = Application.Current.MainWindow;
            SavePreviewStatus();
            m_materialEditor.Closed += CloseScenceAdjustDialog;
            m_materialEditor.ScenceChanged += OnScenceAdjustChanged;
            PortStateManager.GetPortStateManager().UnregisterWindow();
            PortStateManager.GetPortStateManager().PortStatusChanged -= m_PortStateManager_PortStatusChanged;
            PortStateManager.GetPortStateManager().ShowDisconnectMessage -= m_PortStateManager_ShowDisconnectMessage;
            
            m_materialEditor.ShowDialog();
            // The port state manager is attached again only when m_IsClose is false.
            if (m_IsClose == false)
            {
                PortStateManager.GetPortStateManager().RegisterWindow(Application.Current.MainWindow);
                PortStateManager.GetPortStateManager().PortStatusChanged += m_PortStateManager_PortStatusChanged;
                PortStateManager.GetPortStateManager().ShowDisconnectMessage += m_PortStateManager_ShowDisconnectMessage;
            }
            materialList.CanDragDrop = true;
            m_materialEditor = null;
        }

		/// <summary>
		/// The scene changed in the editor: the preview is released, and the next preview start in
		/// timeline mode is told to skip the selection sync.
		/// </summary>
		private void OnScenceAdjustChanged(object sender, EventArgs e)
		{
			previewArea.Release();
            m_IsTimeLineRelease = true;
		}

		/// <summary>
		/// Reactivates the main window and resumes thumbnail loading; without a current source it
		/// returns at once. If the scene moved, playback resumes from the middle of the source's
		/// timeline range, and a paused preview also re-selects the current source in the
		/// storyboard.
		/// </summary>
		private void CloseScenceAdjustDialog(object sender, EventArgs e)
		{
            Application.Current.MainWindow.Activate();
			PbSourceMgr.ResumeAttachImage();

            SourceAdvance sourceItem = PbSourceMgr.GetCurrentSource();
            if (null == sourceItem)
            {
                return;
            }

			// Keeps the wait cursor on while the preview status is restored; turned off again
			// below.
			WndWaitHook.GetWaitHook(DTLINE_WINDOW_KEY).IsAwaysWait = true;
			WndWaitHook.GetWaitHook(DTLINE_WINDOW_KEY).ChangeWaitCursor(true);

			if (m_materialEditor.IsScenceMoved)
			{
				// Integer midpoint: begin 300 and duration 121 give 121/2 = 60, so frame 360.
				ulong mid = sourceItem.TimelineRange.FrameDuration/2 + sourceItem.TimelineRange.FrameBegin;
				CurrentFrame = mid;
			}
			if (PlayStatus.Paused == m_prePlayStatus)
			{
				storyBoardArea.SetItemSelected(PbSourceMgr.GetCurrentSourceIndex());
			}
			RestorePreviewStatus();
			WndWaitHook.GetWaitHook(DTLINE_WINDOW_KEY).IsAwaysWait = false;
			WndWaitHook.GetWaitHook(DTLINE_WINDOW_KEY).ChangeWaitCursor(false);
            
			materialList.CanDragDrop = true;
		}

		/// <summary>
		/// Copies only the settings flagged in setting onto title. Text, edge and shadow colors are
		/// replaced only when the title's existing color is enabled, so a disabled color stays
		/// disabled; the edge color comes from BorderColor.
		/// </summary>
		private void CopyTo(ITitle title, CommonUseEnum setting)
		{
			ColorEntry color = ColorEntry.Empty;
			if (expander.HasInEnum(setting, CommonUseEnum.Font))
			{
				title.Font = FontComboBox.CheckFontInList(Font);
			}
			if (expander.HasInEnum(setting, CommonUseEnum.Bold))
			{
				title.TitleEx.IsBold = IsBlod;
			}
			if (expander.HasInEnum(setting, CommonUseEnum.Italic))
			{
				title.TitleEx.IsItalic = IsItalic;
			}
			if (expander.HasInEnum(setting, CommonUseEnum.FontSize))
			{
				title.TitleEx.TextSize = (ulong)UserFontSize;
			}
			if (expander.HasInEnum(setting, CommonUseEnum.BigFont))
			{
				title.TitleEx.IsOver = IsOverFontSize;
			}
			if (expander.HasInEnum(setting, CommonUseEnum.Color))
			{
				color.ARGB = ColorEntry.ABGRtoARGB(title.TitleEx.TextColor);
				if (color.IsEnable)
				{
					title.TitleEx.TextColor = ColorEntry.ARGBtoABGR(FontColor);
				}
			}
			if (expander.HasInEnum(setting, CommonUseEnum.Edge))
			{
				color.ARGB = ColorEntry.ABGRtoARGB(title.TitleEx.EdgeColor);
				if (color.IsEnable)
				{
					title.TitleEx.EdgeColor = ColorEntry.ARGBtoABGR(BorderColor);
				}
			}
			if (expander.HasInEnum(setting, CommonUseEnum.Shadow))
			{
				color.ARGB = ColorEntry.ABGRtoARGB(title.TitleEx.ShadowColor);
				if (color.IsEnable)
				{
					title.TitleEx.ShadowColor = ColorEntry.ARGBtoABGR(ShadowColor);
				}
			}
		}

        /// <summary>
        /// With no current source nothing changes and m_CurSource keeps its old value. Otherwise
        /// the page is loaded from the source's title, or from defaults if it has none, and the
        /// expander is reset to unchanged and filled from this page.
        /// </summary>
        private void SetFontAreaData()
        {
            SourceAdvance item = PbSourceMgr.GetCurrentSource();

            if (null != item)
            {
                m_CurSource = item.Source;
                m_CurSourceIndex = PbSourceMgr.GetCurrentSourceIndex();
                if (null != m_CurSource.Title)
                {
                    SetFontData(m_CurSource.Title);
                    expander.IsFontSetChanged = false;
                    expander.SetSourceType = item.Type;
                    expander.SetData(this);
                    expander.InitializeFontData();
                }
                else
                {
                    SetDataEmpty();
                    expander.IsFontSetChanged = false;
                    expander.SetSourceType = item.Type;
                    expander.SetData(this);
                    expander.InitializeFontData();
                }
            }
        }

        /// <summary>
        /// While playing the expander is left as it is; otherwise editing follows whether the
        /// storyboard's current source can be edited.
        /// </summary>
        private void SetFontAreaEnable()
        {
            if (PlayStatus.Playing != previewArea.PlayStatus)
            {
                if (storyBoardArea.IsCurrentSourceCanEdit)
                {
                    expander.SetEnableEdit(true);
                }
                else
                {
                    expander.SetEnableEdit(false);
                }
            }            
        }

        /// <summary>
        /// Runs only when the expander reports changes, and then writes every font setting into the
        /// current title, converting colors to ABGR, marks the font area as changed and updates
        /// matching comments for all font attributes.
        /// </summary>
        private void SaveChange()
        {
            if (null != m_CurSource && null != m_CurSource.Title && expander.IsFontSetChanged)
            {    
                m_CurSource.Title.Font = FontComboBox.CheckFontInList(Font);
                m_CurSource.Title.TitleEx.IsBold = IsBlod;
                m_CurSource.Title.TitleEx.IsItalic = IsItalic;
                m_CurSource.Title.TitleEx.TextSize = (ulong)UserFontSize;
                m_CurSource.Title.TitleEx.IsOver = IsOverFontSize;
                m_CurSource.Title.TitleEx.TextColor = ColorEntry.ARGBtoABGR(FontColor);
                m_CurSource.Title.TitleEx.EdgeColor = ColorEntry.ARGBtoABGR(BorderColor);
                m_CurSource.Title.TitleEx.ShadowColor = ColorEntry.ARGBtoABGR(ShadowColor);

                if (false == m_IsFontSetAreaChanged)
                {
                    m_IsFontSetAreaChanged = true;
                }               
                PbSourceMgr.UpdateSameComment(m_CurSourceIndex, FontInfoType.All);
            }
        }
        /// <summary>
        /// Titles store colors as ABGR; the page keeps them as ARGB.
        /// </summary>
        private void SetFontData(ITitle title)
        {
            Font = FontComboBox.CheckFontInList(title.Font);
            IsBlod = title.TitleEx.IsBold;
            IsItalic = title.TitleEx.IsItalic;
            UserFontSize = title.TitleEx.TextSize;
            IsOverFontSize = title.TitleEx.IsOver;

            FontColor = ColorEntry.ABGRtoARGB(title.TitleEx.TextColor);
            BorderColor = ColorEntry.ABGRtoARGB(title.TitleEx.EdgeColor);
            ShadowColor = ColorEntry.ABGRtoARGB(title.TitleEx.ShadowColor);
        }

        /// <summary>
        /// Default values used when the current source has no title: the default font, empty
        /// colors, no styles and DEFAULT_FONT_SIZE.
        /// </summary>
        private void SetDataEmpty()
        {
            Font = FontComboBox.GetDefaultFontName();
            FontColor = ColorEntry.Empty.ARGB;
            IsBlod = false;
            IsItalic = false;
            IsOverFontSize = false;
            UserFontSize = DEFAULT_FONT_SIZE;
            BorderColor = ColorEntry.Empty.ARGB;
            ShadowColor = ColorEntry.Empty.ARGB;
        }

        /// <summary>
        /// On disconnect, a preview that is not paused is paused and its status remembered, so a
        /// stopped preview is also paused here; on reconnect playback restarts only if it had been
        /// playing, and the memory is cleared. Calls from other threads are queued to the
        /// dispatcher.
        /// </summary>
        void m_PortStateManager_PortStatusChanged(object sender, PortStatusChangedEventArgs e)
        {
            if (Dispatcher.CheckAccess())
            {
                if (e.IsConnect)
                {
                    if (PlayStatus.Playing == m_tempPlayStatus)
                    {
                        m_tempPlayStatus = PlayStatus.Stopped;
                        previewArea.PlayPreview();
                    }
                }
                else
                {
                    if (previewArea.PlayStatus != PlayStatus.Paused)
                    {
                        m_tempPlayStatus = previewArea.PlayStatus;
                        previewArea.PausePreview();
                    }

                }
            }
            else
            {
                Dispatcher.BeginInvoke(DispatcherPriority.Send, new PortStatusChangedEventHandler(m_PortStateManager_PortStatusChanged), sender, e);
            }
        }

        private void UndoTitleCollection()
        {
            PbSourceMgr.UndoTitleCollection();
        }

        private void SaveTitleCollection()
        {
            PbSourceMgr.SaveTitleCollection();
        }

        void expander_FontInfomationChange(object sender, FontInfoChangedEventArgs e)
        {
            // [1.6.3.5] 設定字型之時候不想進來亂
            if (true == m_IsUpdateFontInfo && null != m_CurSource && null != m_CurSource.Title)
            {
                // The size is captured before the switch so that a size change can be restored for
                // video sources after the comment is cloned.
                bool flag = false;
                ulong originalTextSize = m_CurSource.Title.TitleEx.TextSize;
                // Only the changed attribute is written into the title; the helper facade receives
                // a numeric event entry for font name, bold, italic and color changes. Any other
                // type writes nothing but still runs the update steps below.
                switch (e.Type)
                {
                    case FontInfoType.FontName:
                        m_CurSource.Title.Font = FontComboBox.CheckFontInList(Font);
                        PbFacadeManager.CreateHelperFacde().SubmitEventEntry(30u, m_CurSource.Title.Font);
                        break;
                    case FontInfoType.Bold:
                        m_CurSource.Title.TitleEx.IsBold = IsBlod;
                        //記録
                        if (m_CurSource.Title.TitleEx.IsBold)
                        {
                            PbFacadeManager.CreateHelperFacde().SubmitEventEntry(31u);
                        }
                        else
                        {
                            PbFacadeManager.CreateHelperFacde().SubmitEventEntry(32u);
                        }
                        break;
                    case FontInfoType.Italic:
                        m_CurSource.Title.TitleEx.IsItalic = IsItalic;
                        //記録
                        if (m_CurSource.Title.TitleEx.IsItalic)
                        {
                            PbFacadeManager.CreateHelperFacde().SubmitEventEntry(33u);
                        }
                        else
                        {
                            PbFacadeManager.CreateHelperFacde().SubmitEventEntry(34u);
                        }
                        break;
                    case FontInfoType.FontSize:
                        flag = true;
                        m_CurSource.Title.TitleEx.TextSize = (ulong)UserFontSize;
                        break;
                    case FontInfoType.FontColor:
                        m_CurSource.Title.TitleEx.TextColor = ColorEntry.ARGBtoABGR(FontColor);
                        string strFontColor = ColorEntry.ulongToColorStr(m_CurSource.Title.TitleEx.TextColor);
                        PbFacadeManager.CreateHelperFacde().SubmitEventEntry(36u, strFontColor);
                        break;
                    case FontInfoType.ShadowColor:
                        m_CurSource.Title.TitleEx.ShadowColor = ColorEntry.ARGBtoABGR(ShadowColor);
                        string strShadowColor = ColorEntry.ulongToColorStr(m_CurSource.Title.TitleEx.ShadowColor);
                        PbFacadeManager.CreateHelperFacde().SubmitEventEntry(37u, strShadowColor);
                        break;
                }
                // A timeline change brackets the clone and update; the preview is then moved to
                // the source's range, restarting playback if it was running.
                PbPreviewMgr.BeforeExTimelineChange();
                // [1.6.3.5] CloneComment放這裡才有效
                if (!String.IsNullOrEmpty(m_CurSource.VedioFile))
                {
                    PbSourceMgr.CloneComment(m_CurSourceIndex);
                }

                PbSourceMgr.UpdateSameComment(m_CurSourceIndex, e.Type);
                // [1.6.3.5] 因為設定字型會導致TextSize改變，所以這邊要重設，不然CloneComment會導致字型大小和註解配置不同
                if (flag && !String.IsNullOrEmpty(m_CurSource.VedioFile))
                {
                    // Only after a size change on a source with a video file.
                    PbSourceMgr.SetOriginalTextSize(m_CurSourceIndex, originalTextSize);
                }
                
                PbPreviewMgr.ExTimelineChanged();
                UpdatePreviewArea(m_CurSource.TimelineRange);
            }
        }

        /// <summary>
        /// Applies the flagged settings to every source with a title whose type matches the apply
        /// scope, still pictures, videos or all, inside one timeline change, with the wait cursor
        /// shown; an apply type outside these three changes nothing.
        /// </summary>
        void Onexpander_CommonUseChanged(object sender, CommonFontUseChangedEventArgs e)
        {
            m_WaitHook.ChangeWaitCursor(true);
            PbPreviewMgr.BeforeExTimelineChange();
            SourceAdvanceCollection srcAdvanceCollection = PbSourceMgr.GetSourceCollection();
            for (int index = 0; index < srcAdvanceCollection.Count; index++)
            {
                switch (e.ApplyType)
                {
                    case FontApplyType.ApplyStillPicture:
                        if (SourceType.Image == srcAdvanceCollection[index].Type && null != srcAdvanceCollection[index].Title)
                        {
                            CopyTo(srcAdvanceCollection[index].Title, e.NewValue);
                        }
                        break;
                    case FontApplyType.ApplyVideo:
                        if (SourceType.Video == srcAdvanceCollection[index].Type && null != srcAdvanceCollection[index].Title)
                        {
                            CopyTo(srcAdvanceCollection[index].Title, e.NewValue);
                        }
                        break;
                    case FontApplyType.ApplyAll:
                        if (null != srcAdvanceCollection[index].Title)
                        {
                            CopyTo(srcAdvanceCollection[index].Title, e.NewValue);
                        }
                        break;
                }
            }

            PbPreviewMgr.ExTimelineChanged();
            m_WaitHook.ChangeWaitCursor(false);
        }

        /// <summary>
        /// Keeps the storyboard and preview on the same mode as the page; called after every tab
        /// switch.
        /// </summary>
        void SetEditStatus()
        {            
            storyBoardArea.editorStatus = m_editorStatus;
            previewArea.editorStatus = m_editorStatus;
        }

        #endregion 苤揭燴
    }
}
