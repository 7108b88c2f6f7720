// The story board of the Edit stage: the timeline story board (scene order, exchange, materials
// dropped on scenes, scene adjust) plus the caption editing of the text tab. There a click on the
// preview's caption starts editing the current scene's caption in the preview's edit box; what is
// typed becomes the scene's caption, and Esc or leaving the box ends the editing. The edit box
// events arrive through EditorStatePage's static events.
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Briradex.PoolBar.Area.Preview;
using PbControls;
using PbCore;
using Sony.PELVOVAN.VMC.FrameUI;

namespace Briradex.PoolBar.Area.Edit
{
    /// <summary>
    /// Layers onto the timeline story board: it listens to the same list box events after the base
    /// handlers and raises its own events, each carrying the clicked or current scene's
    /// TimelineRange.
    /// </summary>
    public class EditStoryBoradArea : TLineStoryBoradArea
    {
        private PreviewArea m_PreviewArea;
        /// <summary>
        /// TLine by default; only Txt allows caption editing and gives scenes the shared Play menu.
        /// </summary>
        private EditorStatus m_EditorStatus = EditorStatus.TLine;
        /// <summary>
        /// True from BeginCommentEdit until ExitComment. It stops a second start, stops
        /// ExitCommentEdit from being raised twice, and typed text is written into the scene only
        /// while it is set.
        /// </summary>
        private bool m_IsCommentEditing = false;
        private bool m_IsCommentOrTitleChange = false;
        /// <summary>
        /// The EditorStatePage events are static and hold this instance through its handlers, so
        /// they are subscribed at most once and dropped on Unloaded.
        /// </summary>
        private bool m_IsEditBoxHooked = false;
        /// <summary>
        /// Created on the first scene shown on the text tab and shared by all scenes.
        /// </summary>
        private ScenceItemContextMenu m_TxtContextMenu;
        /// <summary>
        /// For each source type, the last menu the timeline story board gave an item of that type.
        /// Filled in OnEditItemLoaded and used to give the menus back when the timeline tab
        /// returns. A type never loaded keeps whatever menu its items have.
        /// </summary>
        private readonly Dictionary<SourceType, ContextMenu> m_TLineMenus = new Dictionary<SourceType, ContextMenu>();

        public event StoryBoardAreaEventHandler PreviewItemClick;
        public event StoryBoardAreaEventHandler SourceDoubleClicked;
        public event StoryBoardAreaEventHandler CommentEditState;
        public event RoutedEventHandler ExitCommentEdit;
        public event RoutedEventHandler ContextMenuPlayClick;
        public event SelectionChangedEventHandler MeterialListSelectionChanged;
        public event EventHandler SourceItemIsNull;
        public event EventHandler<EditAddMaterialEventArgs> EditMaterialAdded;

        public EditStoryBoradArea()
        {
            // Added after the handlers of the timeline story board, so they run after them.
            MaterialListBox.ItemLoaded += OnEditItemLoaded;
            MaterialListBox.PreviewItemClick += OnEditItemClick;
            MaterialListBox.PreviewItemDbClick += OnEditItemDbClick;
            MaterialListBox.SelectionChanged += OnEditSelectionChanged;
            MaterialAdded += OnMaterialAdded;
            // Unhooked so the static events no longer reach a story board that has left the tree.
            Unloaded += delegate { HookEditBox(false); };
            // The flick box re-adds its pages when it is resized: the edit box is hooked again.
            Loaded += delegate { HookEditBox(null != m_PreviewArea); };
        }

        /// <summary>
        /// Hides the base setter: a new collection is bound straight to the list box.
        /// </summary>
        public new SourceAdvanceCollection SourceCollection
        {
            get { return base.SourceCollection; }
            set
            {
                MaterialListBox.ItemsSource = value;
                // The scenes of a timeline made since the story board was built get their pictures.
                PbSourceMgr.AttachImage(0, null == value ? 0 : value.Count, MaterialListBox);
            }
        }

        /// <summary>
        /// Set-only. Leaving the text tab ends any caption editing. Shown scenes change menus only
        /// when InitScenceItemContextMenu runs.
        /// </summary>
        public EditorStatus editorStatus
        {
            set
            {
                m_EditorStatus = value;
                if (EditorStatus.Txt != value)
                {
                    ExitComment();
                }
            }
        }

        /// <summary>
        /// Whether a caption was changed since the story board was set up.
        /// </summary>
        public bool IsCommentOrTitleChange
        {
            get { return m_IsCommentOrTitleChange; }
        }

        /// <summary>
        /// Whether the current scene has a caption (title) that can be edited.
        /// </summary>
        public bool IsCurrentSourceCanEdit
        {
            get
            {
                SourceAdvance source = PbSourceMgr.GetCurrentSource();
                return null != source && !source.HasNoTitle;
            }
        }

        /// <summary>
        /// Must run before caption editing can start, because BeginCommentEdit returns while
        /// m_PreviewArea is null and Loaded rehooks only once it is set. Both caption flags are
        /// reset here.
        /// </summary>
        public void InitStoryBoradArea(PreviewArea previewArea)
        {
            m_PreviewArea = previewArea;
            m_IsCommentEditing = false;
            m_IsCommentOrTitleChange = false;
            HookEditBox(true);
        }

        /// <summary>
        /// Gives the shown scenes the context menu of the current mode: Play only on the text tab,
        /// the timeline menus (Play, Scene Adjust) on the timeline tab.
        /// </summary>
        public void InitScenceItemContextMenu()
        {
            // ContainerFromIndex gives null for items with no container yet; those get their menu
            // in OnEditItemLoaded when they load.
            for (int i = 0; i < MaterialListBox.Items.Count; i++)
            {
                StoryBoardListViewItem item = MaterialListBox.ItemContainerGenerator.ContainerFromIndex(i) as StoryBoardListViewItem;
                if (null != item)
                {
                    SetItemContextMenu(item);
                }
            }
        }

        /// <summary>
        /// Does nothing when no editing is under way, so it can be called from every path that ends
        /// editing.
        /// </summary>
        public void ExitComment()
        {
            if (!m_IsCommentEditing)
            {
                return;
            }
            m_IsCommentEditing = false;
            if (null != ExitCommentEdit)
            {
                ExitCommentEdit(this, new RoutedEventArgs());
            }
        }

        public void SetOutDragOutControl(object dragOutControl)
        {
            // A control that is not IAllowDragOutItemsControls is passed on as null.
            base.SetOutDragOutControl(dragOutControl as IAllowDragOutItemsControls);
        }

        /// <summary>
        /// Items whose data is not a SourceAdvance keep the menu they have.
        /// </summary>
        private void SetItemContextMenu(StoryBoardListViewItem item)
        {
            SourceAdvance source = item.DataItem as SourceAdvance;
            if (null == source)
            {
                return;
            }
            // On the timeline tab, a type with no stored menu leaves the item's current menu,
            // which may still be the text-tab menu.
            if (EditorStatus.Txt == m_EditorStatus)
            {
                if (null == m_TxtContextMenu)
                {
                    m_TxtContextMenu = new ScenceItemContextMenu();
                    m_TxtContextMenu.SetStoryBoardUIType(StoryBoardUIEnum.Area_StoryBoard);
                    m_TxtContextMenu.PlayMenuClick += OnTxtPlayMenuClick;
                }
                item.ContextMenu = m_TxtContextMenu;
            }
            else
            {
                ContextMenu menu;
                if (m_TLineMenus.TryGetValue(source.Type, out menu))
                {
                    item.ContextMenu = menu;
                }
            }
        }

        private void OnEditItemLoaded(object sender, RoutedEventArgs e)
        {
            StoryBoardListViewItem item = e.OriginalSource as StoryBoardListViewItem;
            SourceAdvance source = null == item ? null : item.DataItem as SourceAdvance;
            if (null == source)
            {
                return;
            }
            // The timeline story board has just given the item its menu: kept for the timeline tab.
            if (null != item.ContextMenu && item.ContextMenu != m_TxtContextMenu)
            {
                m_TLineMenus[source.Type] = item.ContextMenu;
            }
            // Picks the menu for the current tab, so on the text tab the timeline menu just stored
            // is replaced at once.
            SetItemContextMenu(item);
        }

        private void OnTxtPlayMenuClick(object sender, RoutedEventArgs e)
        {
            if (null != ContextMenuPlayClick)
            {
                ContextMenuPlayClick(this, e);
            }
        }

        /// <summary>
        /// The scene of the list item that raised the event, or null for any other source.
        /// </summary>
        private static SourceAdvance SourceOf(RoutedEventArgs e)
        {
            StoryBoardListViewItem item = e.OriginalSource as StoryBoardListViewItem;
            return null == item ? null : item.DataItem as SourceAdvance;
        }

        private void OnEditItemClick(object sender, RoutedEventArgs e)
        {
            SourceAdvance source = SourceOf(e);
            if (null != source && null != PreviewItemClick)
            {
                PreviewItemClick(this, new StoryBoradAreaEventArgs(source.TimelineRange));
            }
        }

        private void OnEditItemDbClick(object sender, RoutedEventArgs e)
        {
            SourceAdvance source = SourceOf(e);
            if (null != source && null != SourceDoubleClicked)
            {
                SourceDoubleClicked(this, new StoryBoradAreaEventArgs(source.TimelineRange));
            }
        }

        private void OnEditSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // SelectionChanged is a routed event and also bubbles up from selectors inside the
            // items; only the story board's own selection counts.
            if (e.OriginalSource != MaterialListBox)
            {
                return;
            }
            // The caption belongs to the current scene, so changing the selection ends its editing
            // before listeners react.
            ExitComment();
            if (null == MaterialListBox.SelectedItem)
            {
                if (null != SourceItemIsNull)
                {
                    SourceItemIsNull(this, EventArgs.Empty);
                }
            }
            else if (null != MeterialListSelectionChanged)
            {
                MeterialListSelectionChanged(this, e);
            }
        }

        /// <summary>
        /// The base event carries one file; it is wrapped in a list for EditAddMaterialEventArgs.
        /// It is dropped when there is no file or no listener.
        /// </summary>
        private void OnMaterialAdded(object sender, AddMaterialEventArgs e)
        {
            if (null == e.MaterialFile || null == EditMaterialAdded)
            {
                return;
            }
            MaterialArrayList files = new MaterialArrayList();
            files.Add(e.MaterialFile);
            EditMaterialAdded(this, new EditAddMaterialEventArgs(files, e.ListItem));
        }

        #region caption editing

        private void HookEditBox(bool isHook)
        {
            // Repeated calls with the same value do nothing, so InitStoryBoradArea followed by
            // Loaded subscribes only once.
            if (isHook == m_IsEditBoxHooked)
            {
                return;
            }
            m_IsEditBoxHooked = isHook;
            if (isHook)
            {
                EditorStatePage.static_CommentMouseLeftButtonDown += OnCommentMouseLeftButtonDown;
                EditorStatePage.static_tboxCommentEditGotFocus += OnCommentEditGotFocus;
                EditorStatePage.static_tboxCommentEditTextChanged += OnCommentEditTextChanged;
                EditorStatePage.static_tbCommentPreviewKeyDown += OnCommentPreviewKeyDown;
                EditorStatePage.static_tbCommentLostFocus += OnCommentLostFocus;
            }
            else
            {
                EditorStatePage.static_CommentMouseLeftButtonDown -= OnCommentMouseLeftButtonDown;
                EditorStatePage.static_tboxCommentEditGotFocus -= OnCommentEditGotFocus;
                EditorStatePage.static_tboxCommentEditTextChanged -= OnCommentEditTextChanged;
                EditorStatePage.static_tbCommentPreviewKeyDown -= OnCommentPreviewKeyDown;
                EditorStatePage.static_tbCommentLostFocus -= OnCommentLostFocus;
            }
        }

        /// <summary>
        /// Starts editing only on the text tab, with a preview set and a current scene that has a
        /// title, and never while editing is already under way.
        /// </summary>
        private void BeginCommentEdit(bool isFocusBox)
        {
            SourceAdvance source = PbSourceMgr.GetCurrentSource();
            if (m_IsCommentEditing || EditorStatus.Txt != m_EditorStatus || null == m_PreviewArea || null == source || source.HasNoTitle)
            {
                return;
            }
            // Set before the text is loaded into the box. The TextChanged that follows finds
            // box.Text equal to CommentInfo and marks nothing as changed.
            m_IsCommentEditing = true;
            TextBox box = m_PreviewArea.tboxCommentEdit;
            box.Text = source.CommentInfo;
            // The caret goes after the last character, so typing extends the existing caption.
            box.CaretIndex = box.Text.Length;
            // A click on the caption calls this with true. Focus then raises GotFocus, which calls
            // this again with false and returns at once because the flag is already set.
            if (isFocusBox)
            {
                box.Focus();
            }
            if (null != CommentEditState)
            {
                CommentEditState(this, new StoryBoradAreaEventArgs(source.TimelineRange));
            }
        }

        private void OnCommentMouseLeftButtonDown(object sender, EventArgs e)
        {
            BeginCommentEdit(true);
        }

        private void OnCommentEditGotFocus(object sender, EventArgs e)
        {
            BeginCommentEdit(false);
        }

        private void OnCommentEditTextChanged(object sender, EventArgs e)
        {
            TextBox box = sender as TextBox;
            SourceAdvance source = PbSourceMgr.GetCurrentSource();
            // Written only while editing, and only when the text differs from the scene's caption.
            // For example, loading "Beach" into the box changes nothing, while typing "Beach 2"
            // stores it and marks the project changed.
            if (m_IsCommentEditing && null != box && null != source && !source.HasNoTitle && box.Text != source.CommentInfo)
            {
                source.CommentInfo = box.Text;
                m_IsCommentOrTitleChange = true;
                // Now, so that closing the program from here offers to save the caption.
                PbProjectMgr.SetProjectChanged(IntPtr.Zero);
            }
        }

        private void OnCommentPreviewKeyDown(object sender, EventArgs e)
        {
            KeyEventArgs args = e as KeyEventArgs;
            if (null != args && Key.Escape == args.Key)
            {
                // Marked handled so the Esc key goes no further once it has ended the editing.
                args.Handled = true;
                ExitComment();
            }
        }

        /// <summary>
        /// Leaving the box ends editing. The text already typed stays in the scene, because each
        /// change was stored as it came.
        /// </summary>
        private void OnCommentLostFocus(object sender, EventArgs e)
        {
            ExitComment();
        }

        #endregion
    }
}
