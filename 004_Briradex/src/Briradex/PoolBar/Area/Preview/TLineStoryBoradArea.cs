/*
 * Shows the source collection held by PbSourceMgr as a storyboard list (MaterialListBox) and turns
 * clicks, arrow keys, context-menu commands and drag-and-drop in that list into events for the
 * owning view. Selection changes move the visible IsPlaying marker, set PbSourceMgr's current
 * source and report whether scene adjustment is possible. A drop can do one of three things:
 * replace a scene with a dragged material, raise MaterialAdded for a single dropped picture file,
 * or move or exchange scenes through a confirmed source command. Both OnItemDrop and
 * OnListViewDrop receive item drops, and m_IsItemDroped makes sure only one of them acts.
 * m_CanSelectChanged is cleared by a left-button press and set again by the follow-up click, key
 * or drop, so that frame-driven SetItemSelected calls do not override a selection the user is
 * making.
 */
using System;
using System.Collections;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using Poolbar.DataSource.ProjectData;
using Poolbar.DataSource.PreviewData;
using PbCore;
using PbControls;
using PbAreas;
using Poolbar.EngineFacade;
using System.Windows.Media;

namespace Briradex.PoolBar.Area.Preview
{
	/// <summary>
	/// TLineStoryBoradArea.xaml 的交互逻辑
	/// </summary>
	public partial class TLineStoryBoradArea : UserControl
	{
		/// <summary>
		/// Sentinel for "no item". m_CurrentIndex starts at it. GetDragDropScence also leaves both
		/// indices at it when it cannot resolve the dragged scene and the target scene.
		/// </summary>
		const int INVALID_INDEX = -1;

        #region 事件定义

        #region  处理预览区的相关事件
        /// <summary>
        /// Raised after a right click on an item, once the current source has been updated, with
        /// that item's TimelineRange.
        /// </summary>
        public event StoryBoardAreaEventHandler ItemMouseRClick ;
        public event StoryBoardAreaEventHandler ItemDBClick ;
        /// <summary>
        /// Every raise of this event in the class carries the TimelineRange of the item that should
        /// become current. The sender is either this control or the element that produced the
        /// click.
        /// </summary>
        public event StoryBoardAreaEventHandler ItemSelectChanged ;
        #endregion

        #region 处理场景区的相关事件
        /// <summary>
        /// ItemPreDrop and ItemDroped bracket each replace, move and exchange. PreDrop fires before
        /// the project is marked changed and the source manager is modified, and Droped fires
        /// after.
        /// </summary>
        public event StoryBoardAreaEventHandler ItemDroped ;
        public event StoryBoardAreaEventHandler ItemPreDrop ;
        /// <summary>
        /// ItemPlay and ItemScenceAdjust are forwarded from the context-menu buttons with null
        /// event arguments.
        /// </summary>
        public event StoryBoardAreaEventHandler ItemPlay ;
        public event StoryBoardAreaEventHandler ItemScenceAdjust ;
        /// <summary>
        /// Raised on each accepted selection change. NewValue is true only when the newly selected
        /// item's Type is Scence.
        /// </summary>
        public event RoutedPropertyChangedEventHandler<bool> ScenceAdjustEnable ;
        /// <summary>
        /// Raised only when exactly one picture file (and no folder) is dropped. The event also
        /// carries the list item it was dropped on.
        /// </summary>
        public event EventHandler<AddMaterialEventArgs> MaterialAdded;
		#endregion

		#endregion


		/// <summary>
		/// Construt
		/// </summary>
		public TLineStoryBoradArea()
		{
			// m_IsInitialize is set only after the components are built and the images are
			// attached for the full range 0..Count. Until then, OnMaterialListSelectChanged forces
			// the selection back to -1 and does nothing else.
			this.InitializeComponent();
			
			//首先绑定全部的素材图标
			PbSourceMgr.AttachImage(0, PbSourceMgr.GetSourceCollection().Count, this.MaterialListBox);
			m_IsInitialize = true;
		}


		/// <summary>
		/// get Source Collection
		/// </summary>
		public SourceAdvanceCollection SourceCollection
		{
			get
			{
				// Each read asks PbSourceMgr again, so indices used here match whatever collection
				// the manager currently holds.
				return PbSourceMgr.GetSourceCollection();
			}
		}

        /// <summary>
        /// 返回当前激活的ListView
        /// </summary>
        public StoryBoardListView ActiveListView
        {
            get
            {
                // The control has one list, so this always returns MaterialListBox.
                return MaterialListBox;
            }
        }

        /// <summary>
        /// Cleared by a left-button press on an item and set again by the click, right click,
        /// double click, arrow key or drop that follows. While it is false, SetItemSelected(ulong)
        /// leaves the selection alone.
        /// </summary>
        private bool m_CanSelectChanged = true;

		private string m_WinKey = string.Empty;
		/// <summary>
		/// Passed to WndWaitHook.GetWaitHook to choose which wait-cursor hook this control drives.
		/// It stays empty unless the owner sets it.
		/// </summary>
		public string WinKey
		{
			get
			{
				return m_WinKey;
			}
			set
			{
				m_WinKey = value;
			}
		}

		/// <summary>
		/// Index whose IsPlaying marker is currently Visible. The selection handler uses it to hide
		/// the old marker and to ignore a reselection of the same index.
		/// </summary>
		private int m_CurrentIndex = INVALID_INDEX;

		/// <summary>
		/// Set by OnItemDrop when it handles a scene drop on an item. OnListViewDrop also receives
		/// that drop, so it clears the flag and returns.
		/// </summary>
		private bool m_IsItemDroped = false;

		/// <summary>
		/// True while either context menu is open. OnDrag_MouseMove checks it and will not start a
		/// drag while a menu is showing.
		/// </summary>
		private bool m_IsContextMenuShow = false;

        /// <summary>
        /// Set by a double click. The next left-button press then keeps m_CanSelectChanged true
        /// instead of clearing it, and clears this flag.
        /// </summary>
        private bool m_IsDoubleClicked = false;

        private bool m_IsInitialize = false;

		/// <summary>
		/// Looks up the first ScrollViewer in the list's visual tree on demand. A non-null result
		/// is cached; a null result, for example before the template is applied, is searched for
		/// again on the next read.
		/// </summary>
		private ScrollViewer TempScrollViewer
		{
			get
			{
				if (null == _tempScrollViewer)
				{
					_tempScrollViewer = PbVisualTreeHelp.FindVisualChild<ScrollViewer>(MaterialListBox);
				}
				return _tempScrollViewer;
			}
		}
		private ScrollViewer _tempScrollViewer;

		/// <summary>
		/// m_playCommand and m_playHandler are filled by OnLoaded from PbProjectMgr for the preview
		/// player, so they stay null until the control has loaded.
		/// </summary>
		private PreviewCommand m_playCommand = null;
		private PreviewHandler m_playHandler = null;
        public PreviewCommand PlayCommand
        {
            get 
            {
                return m_playCommand;
            }
        }

        /// <summary>
        /// Scence items get this menu, which includes the adjust entry. ScenceTitle items get the
        /// one below, whose ADJ button is disabled and which has no adjust handler.
        /// </summary>
        private ScenceItemContextMenu m_ScenceItemContextMenu;

        private ScenceItemContextMenu m_ScenceTitleItemContextMenu;

        private bool m_IsNewTimeLineRelease = false;
        public bool IsNewTimeLineRelease
        {
            get
            {
                return m_IsNewTimeLineRelease;
            }
            set
            {
                m_IsNewTimeLineRelease = value;
            }
        }


        /// <summary>
        /// Reads the list directly. The result is -1 when nothing is selected.
        /// </summary>
        public int GetCurrentSelectIndex()
        {
            return this.MaterialListBox.SelectedIndex;
        }

        //设置缩略图区域的OutDragOutLine事件
        public void SetOutDragOutControl(IAllowDragOutItemsControls dragOutControl)
        {
            this.ActiveListView.OutDragOutItemsControl = dragOutControl;
        }

        //设置预览区的选中素材
        public void SetItemSelected(ulong framenum)
        {
            // Maps the frame to an index. ulong.MaxValue gives 0 and any other frame gives the
            // last index. Only the 0 case is used, to scroll the first item into view. For
            // example, framenum = ulong.MaxValue scrolls to Items[0], unless a thumb drag is
            // running or scrolling is unavailable.
            int selIndex = 0;
            if (framenum == ulong.MaxValue)
            {
                selIndex = 0;
            }
            else
            {
                selIndex = this.MaterialListBox.Items.Count - 1;
            }

            if (0 == selIndex)
            {
                if (!this.MaterialListBox.IsDragThumb) //如果拖动不是thumb
                {
                    if (this.MaterialListBox.IsScrollAvail)
                    {
                        this.MaterialListBox.ScrollIntoView(this.MaterialListBox.Items[selIndex]);
                    }
                }
            }

            // Skipped when the list raised the change itself by an item click or key press, so the
            // user's choice wins. Otherwise FindPlayItem fills PlayingList for the frame and the
            // last entry is selected. For example, if PlayingList holds the items at indices 3 and
            // 4, index 4 is selected. An empty PlayingList clears the selection. Both outcomes
            // also need m_CanSelectChanged.
            if (!this.MaterialListBox.IsItemClickRaise && !this.MaterialListBox.IsKeyDownRaise)
            {
                SourceAdvanceCollection sourceAdvances = this.SourceCollection;
                sourceAdvances.FindPlayItem(framenum);
                if (0 < sourceAdvances.PlayingList.Count)
                {
                    if (m_CanSelectChanged == true)
                    {
                        int index = sourceAdvances.IndexOf(sourceAdvances.PlayingList[sourceAdvances.PlayingList.Count - 1]);
                        this.MaterialListBox.SelectedIndex = index;
                    }
                }
                else
                {
                    if (m_CanSelectChanged == true)
                    {
                        this.MaterialListBox.SelectedIndex = -1;
                    }
                }
            }
        }

        //设置预览区的选中素材
        public void SetItemSelected(int selectIndex)
        {
            // Sets the index without checking m_CanSelectChanged. The list then raises
            // OnMaterialListSelectChanged as for any other change.
            this.MaterialListBox.SelectedIndex = selectIndex;
        }
        
        //新建场景数弹出菜单
        private void InitScenceItemContextMenu()
        {
            // Each menu is built once, on the first item load, and then shared by every item of
            // its type.
            if (null == m_ScenceItemContextMenu)
            {
                m_ScenceItemContextMenu = new ScenceItemContextMenu();
                m_ScenceItemContextMenu.SetStoryBoardUIType( StoryBoardUIEnum.Area_TrimLine);

                //---------------------------------------------------
                //作用:添加上下文结束菜单按钮事件
                //---------------------------------------------------
                m_ScenceItemContextMenu.Opened += new RoutedEventHandler(ContextMenu_Opened);
                m_ScenceItemContextMenu.Closed += new RoutedEventHandler(ContextMenu_Closed);
                m_ScenceItemContextMenu.PlayMenuClick += new RoutedEventHandler(ContextMenu_PlayMenuClick);
                m_ScenceItemContextMenu.ScenceAdjustMenuClick += new RoutedEventHandler(ContextMenu_ScenceAdjustMenuClick);
            }

            // The title menu wires Opened, Closed and Play only, so the adjust command cannot be
            // raised from a ScenceTitle item.
            if (null == m_ScenceTitleItemContextMenu)
            {
                m_ScenceTitleItemContextMenu = new ScenceItemContextMenu();
                m_ScenceTitleItemContextMenu.SetStoryBoardUIType(StoryBoardUIEnum.Area_TrimLine);
                m_ScenceTitleItemContextMenu.SetADJButtonEnable( false );
                //---------------------------------------------------
                //作用:添加上下文结束菜单按钮事件
                //---------------------------------------------------
                m_ScenceTitleItemContextMenu.Opened += new RoutedEventHandler(ContextMenu_Opened);
                m_ScenceTitleItemContextMenu.Closed += new RoutedEventHandler(ContextMenu_Closed);
                m_ScenceTitleItemContextMenu.PlayMenuClick += new RoutedEventHandler(ContextMenu_PlayMenuClick);
            }
        }


        //---------------------------------------------------
        //作用:添加上下文结束菜单按钮事件
        //---------------------------------------------------
        private void ContextMenu_Opened(object sender, RoutedEventArgs e)
        {
            // m_IsContextMenuShow is read by OnDrag_MouseMove so a right-click menu does not turn
            // into a drag.
            m_IsContextMenuShow = true;
        }


        private void ContextMenu_Closed(object sender, RoutedEventArgs e)
        {
            m_IsContextMenuShow = false;
        }

        private void ContextMenu_PlayMenuClick(object sender, RoutedEventArgs e)
        {
            // Forwards the menu button as sender with null arguments. Nothing is raised when no
            // handler is attached.
            if (null != ItemPlay)
            {
                this.ItemPlay(sender, null);
            }
        }

        private void ContextMenu_ScenceAdjustMenuClick(object sender, RoutedEventArgs e)
        {
            if (null != ItemScenceAdjust)
            {
                this.ItemScenceAdjust(sender, null);
            }
        }

		private void OnLoaded(object sender, RoutedEventArgs e)
		{
            //此处得到StoryBoard的Scrollviwer
            Style style = this.Resources["SimpleScrollViewer"] as Style;
            // The resource style is applied only if the style exists and the inner ScrollViewer
            // was found. After that, the preview play command and handler are fetched into the
            // fields through out parameters.
            if (null != style && null!= TempScrollViewer)
            {
                TempScrollViewer.Style = style;
            }
            PbProjectMgr.GetCurrentProjectPlay(PlayerWindType.Preview, out m_playCommand, out m_playHandler); 
		}


		/// <summary>
		/// 查找水平滚动条
		/// </summary>
		private childItem FindVisualChildScrollBar<childItem>(DependencyObject obj)
            where childItem : DependencyObject
		{
			// Depth-first search over the visual children. It returns the first child that is a
			// childItem and also a horizontal ScrollBar. A child of the requested type that fails
			// the orientation test is neither returned nor descended into, because the recursion
			// is only in the else branch. Returns null if nothing matches.
			int childrenCount = VisualTreeHelper.GetChildrenCount(obj);

			for (int i = 0; i < childrenCount; i++)
			{
				DependencyObject child = VisualTreeHelper.GetChild(obj, i);

				//获得最里层的条状物
				if (child != null
					&& child is childItem)
				{
					ScrollBar theScrollBar = child as ScrollBar;

					if (theScrollBar != null
						&& theScrollBar.Orientation == Orientation.Horizontal) //如果是水平的滚动条
					{
						return (childItem)child;
					}
				}
				else
				{
					childItem childOfChild = FindVisualChildScrollBar<childItem>(child);

					if (childOfChild != null)
						return childOfChild;
				}
			}
			return null;
		}


        private void OnItemLoaded(object sender, RoutedEventArgs e)
        {
            //初始化菜单
            this.InitScenceItemContextMenu();

            // Chooses the context menu by the item's SourceType. Items of other types keep
            // whatever ContextMenu they already had.
            StoryBoardListViewItem realitem = e.OriginalSource as StoryBoardListViewItem;
            if (null != realitem)
            {
                SourceAdvance SourceAdvanceitem = realitem.DataItem as SourceAdvance;
                if (SourceType.Scence == SourceAdvanceitem.Type)
                {
                    (realitem as FrameworkElement).ContextMenu = m_ScenceItemContextMenu;
                }
                else if (SourceType.ScenceTitle == SourceAdvanceitem.Type)
                {
                    (realitem as FrameworkElement).ContextMenu = m_ScenceTitleItemContextMenu;
                }
            }
        }


        //预览区内列表选中改变事件
        private void OnMaterialListSelectChanged(object sender, RoutedEventArgs e)
        {
            // The selected item is scrolled into view only when no thumb drag is running,
            // something is selected, scrolling is available and the control is loaded.
            if (!this.MaterialListBox.IsDragThumb)//如果拖动不是thumb
            {
                if (this.MaterialListBox.SelectedItem != null)
                {
                    if (this.MaterialListBox.IsScrollAvail)
                    {
                        if (this.IsLoaded)
                        {
                            this.MaterialListBox.ScrollIntoView(this.MaterialListBox.Items[this.MaterialListBox.SelectedIndex]);
                        }
                    }
                }
            }
            
            //初始化的时候要将MaterialListBox.SelectedIndex设置为InVisual_Index
            if (!m_IsInitialize)
            {
                // A selection made before the constructor finished is undone here, which re-enters
                // this handler with index -1.
                this.MaterialListBox.SelectedIndex = -1;
                return;
            }

            //当初始化的时候MaterialListBox.SelectedIndex == InVisual_Index || MaterialListBox.SelectedIndex == -1 直接退出
            if (!m_IsInitialize || MaterialListBox.SelectedIndex < 0)
            {
                // No scene is current now (also when the scenes were made anew for a new timeline).
                m_CurrentIndex = INVALID_INDEX;
                return;
            }

			//---------------------------------------------------
			//作用:修改链表当前播放状态
			//---------------------------------------------------
			if (MaterialListBox.SelectedIndex >= 0)
			{
				//如果是选中状态
				if (m_CurrentIndex == MaterialListBox.SelectedIndex)
				{
					// Reselecting the item that is already current changes neither the current
					// source nor the markers.
					return;
				}

				//---------------------------------------------------
				//作用:修改当前IndeX值
				//---------------------------------------------------
				PbSourceMgr.SetCurrentSource(MaterialListBox.SelectedIndex);
                // The old marker is hidden only when there was a valid previous index, so the
                // first selection after a reset skips this step.
                if (m_CurrentIndex >= 0)
                {
				    this.SourceCollection[m_CurrentIndex].IsPlaying = Visibility.Hidden;
                }

				//---------------------------------------------------
				//作用:通知流程条得状态
				//---------------------------------------------------
				m_CurrentIndex = MaterialListBox.SelectedIndex;
                // m_CurrentIndex is updated before the new marker is shown, so the next change can
                // hide exactly this item.
                this.SourceCollection[m_CurrentIndex].IsPlaying = Visibility.Visible;


                if (MaterialListBox.SelectedIndex < 0)
                {
                    if( null != ScenceAdjustEnable )
                    {
                        ScenceAdjustEnable( this, new RoutedPropertyChangedEventArgs<bool>( true, false ) );
                    }
                }
                else if (SourceType.Scence == this.SourceCollection[MaterialListBox.SelectedIndex].Type)
                {
                    if (null != ScenceAdjustEnable)
                    {
                        // Worked values: selecting a Scence item sends OldValue true and NewValue
                        // true. Selecting a ScenceTitle or any other type sends true and false.
                        ScenceAdjustEnable(this, new RoutedPropertyChangedEventArgs<bool>(true, true));
                    }
                }
                else
                {
                    if (null != ScenceAdjustEnable)
                    {
                        ScenceAdjustEnable(this, new RoutedPropertyChangedEventArgs<bool>(true, false));
                    }
                }
             }
        }


		// 拖出
		private void OnDragOutLine(object sender, DragOutLineEventArgs e)
		{
			// While a drag reaches the left or right edge of the list, the inner scroller moves
			// one line in that direction. Any other OutLineType does nothing.
			switch (e.OutLineType)
			{
                case OutLineType.Left:
                    {
                        e.InnerSrcoll.LineLeft();
                    }
                    break;
                case OutLineType.Right:
                    {
                        e.InnerSrcoll.LineRight();
                    }
                    break;
			}
		}


		/// <summary>
		/// Handles DragEnter with no action, so entering the list does not change the drag effects.
		/// </summary>
		private void OnDragEnter(object sender, DragEventArgs e)
		{
        }




        /// <summary>
        /// 将素材拖放到场景上去
        /// </summary>
        /// <param name="material">素材</param>
        /// <param name="lvItem">目标场景</param>
        public void MaterialOnScenceExchange(IMaterialAdvanceBase material, StoryBoardListViewItem lvItem)
        {
            // Public entry for dropping a material on a given item. It follows the material branch
            // of OnItemDrop and also keeps the wait cursor forced on around the replace. The
            // forced wait is turned off at the end whether or not the replace succeeded.
            WndWaitHook.GetWaitHook(WinKey).IsAwaysWait = true;
            WndWaitHook.GetWaitHook(WinKey).ChangeWaitCursor(true);
            SourceAdvance sa = lvItem.DataItem as SourceAdvance;
            // Returns false for null inputs or a missing file, and in that case selection and the
            // current source stay unchanged.
            bool ret = this.DropMaterialOnScence(material, sa);
            if (ret == true)
            {
                if (null != this.ItemSelectChanged)
                {
                    this.ItemSelectChanged(this, new StoryBoradAreaEventArgs(sa.TimelineRange));
                }

                //修改场景区选中状态
                Selector.SetIsSelected(lvItem, true);

                // The current source is taken from SelectedIndex after lvItem has been marked
                // selected, so PbSourceMgr follows the item that received the material.
                PbSourceMgr.SetCurrentSource(MaterialListBox.SelectedIndex);
            }

            WndWaitHook.GetWaitHook(WinKey).IsAwaysWait = false;
            WndWaitHook.GetWaitHook(WinKey).ChangeWaitCursor(false);
        }


        /// <summary>
        /// 拖放到场景上
        /// </summary>
        private void OnItemDrop(object sender, ItemDragEventArgs e)
        {
            // The wait cursor is switched on here and not switched off again in this handler.
            WndWaitHook.GetWaitHook(WinKey).ChangeWaitCursor(true);
            
            IDataObject di = e.DragEventArgs.Data as IDataObject;
            // Checks the dropped data for a StillPicture first and then for an Animation. Any
            // other payload leaves material null and goes to the else branch.
            IMaterialAdvanceBase material = (IMaterialAdvanceBase)di.GetData(typeof(StillPicture));
            if (null == material)
            {
                material = (IMaterialAdvanceBase)di.GetData(typeof(Animation));
            }

            if (null != material)//如果是素材拖动的操作
            {
                // Ends the list's drop visuals before the scene's content is replaced.
                MaterialListBox.RelaseOnDrop();
                
                StoryBoardListViewItem lviitem = (StoryBoardListViewItem)e.OriginalSource;
                SourceAdvance sa = lviitem.DataItem as SourceAdvance;

                bool ret = this.DropMaterialOnScence(material, sa);
                if (ret == true)
                {
                    if (null != this.ItemSelectChanged)
                    {
                        this.ItemSelectChanged(this, new StoryBoradAreaEventArgs (sa.TimelineRange));
                    }

                    //修改场景区选中状态
                    Selector.SetIsSelected(lviitem, true);

                    PbSourceMgr.SetCurrentSource(MaterialListBox.SelectedIndex);
                }
            }
            else  //添加素材的操作
            {
                // A non-material drop is either files from outside or a SourceAdvance dragged
                // inside the list. The file collector decides which case applies.
                IDragDropFileCollector dragFileCollector = (new DragDropFileCollectorBuilder(e.DragEventArgs.Data)).Build();
                dragFileCollector.CheckDropFileType();

                // Only one picture file, with no folder, becomes MaterialAdded, and the handler
                // returns without touching scenes. Several files or non-picture files fall through
                // to the scene logic, where GetDragDropScence finds no SourceAdvance and the
                // handler returns.
                if (dragFileCollector.IsFileDrop && !dragFileCollector.IsFolderDrop && (dragFileCollector.DragDropFileType == DragDropFileType.DragDrop_Picture))
                {
                    ArrayList materialFiles = dragFileCollector.CollectMaterialFiles();
                    if (1 == materialFiles.Count)//如果拖入的只有一个文件,那么就直接添加到素材区
                    {
                        if (null != MaterialAdded)
                        {
                            MaterialAdded(this, new AddMaterialEventArgs(dragFileCollector.CollectFirstMaterialFile(), e.OriginalSource as StoryBoardListViewItem)); 
                        }
                        return;
                    }
                }


                // Set before any later return, so OnListViewDrop ignores this same drop.
                m_IsItemDroped = true;

                SourceAdvance theDragSrcItem = null;
                SourceAdvance theDragDesItem = null;
                int srcindex = INVALID_INDEX;
                int desindex = INVALID_INDEX;
                // Resolves the dragged scene, the target scene and their indices, with the target
                // already shifted by the splitter side.
                GetDragDropScence(di, out theDragSrcItem, out theDragDesItem, out srcindex, out desindex);

                if ((null == theDragSrcItem)||(null == theDragDesItem))
                {
                    MaterialListBox.RelaseOnDrop();
                    return;
                }

            //---------------------------------------------------
			//作用:移动场景不做操作
			//---------------------------------------------------
                if (srcindex == desindex)
                {
                    // Dropping a scene on its own position only re-raises ItemSelectChanged with
                    // the source's range.
                    MaterialListBox.RelaseOnDrop();

                    WndWaitHook.GetWaitHook(WinKey).ChangeWaitCursor(true);

                    if (null != this.ItemSelectChanged)
                    {
                        this.ItemSelectChanged(this, new StoryBoradAreaEventArgs(theDragSrcItem.TimelineRange));
                    }
                    return;
                }

                // A left or right splitter on the hovered item means an insert, so DropScenceSort
                // is called. Both branches call the same method because GetDragDropScence has
                // already shifted desindex for the splitter side. With no splitter, the drop was
                // on the item itself and the scenes are exchanged.
                if (0 < (int)(MaterialListBox.LastDragItem.LineShow & LineShowType.LineShow_Left))
                {
                    this.DropScenceSort(srcindex, desindex);
                }
                else if (0 < (int)(MaterialListBox.LastDragItem.LineShow & LineShowType.LineShow_Right))
                {
                    this.DropScenceSort(srcindex, desindex);
                }
                else
                {
                    this.DropScenceExchange(srcindex, desindex);
                }

                //拖动完成之后仍然将新的Item设为选中状态
                MaterialListBox.RelaseOnDrop();

                //修改场景区选中状态
                Selector.SetIsSelected(MaterialListBox.LastDragItem, true);

                // The current source again follows SelectedIndex, after LastDragItem has been
                // marked selected.
                PbSourceMgr.SetCurrentSource(MaterialListBox.SelectedIndex);
            }
        }
        

		private void OnListViewDrop(object sender, DragEventArgs e)
		{
			// The drop was already handled by OnItemDrop, so the flag is cleared and nothing else
			// happens.
			if (m_IsItemDroped)
			{
				m_IsItemDroped = false;
				return;
			}

            MaterialListBox.RelaseOnDrop();

            SourceAdvance theDragSrcItem = null;
            SourceAdvance theDragDesItem = null;
            int srcindex = INVALID_INDEX;
            int desindex = INVALID_INDEX;
            GetDragDropScence(e.Data, out theDragSrcItem, out theDragDesItem, out srcindex, out desindex);

            // Only the source is checked here. A drop that reaches the list without passing
            // through OnItemDrop is always handled as a move, never as an exchange.
            if (null == theDragSrcItem)
            {
                return;
            }
            
            //---------------------------------------------------
			//作用:移动场景不做操作
			//---------------------------------------------------
            if (srcindex == desindex)
            {
                WndWaitHook.GetWaitHook(WinKey).ChangeWaitCursor(true);

                if (null != this.ItemSelectChanged)
                {
                    this.ItemSelectChanged(this, new StoryBoradAreaEventArgs (theDragSrcItem.TimelineRange));
                }
                return;
            }


            // Asks for confirmation and then moves the scene from srcindex to desindex.
            this.DropScenceSort(srcindex, desindex);

            //拖动完成之后仍然将新的Item设为选中状态
            //修改场景区选中状态
            Selector.SetIsSelected(MaterialListBox.LastDragItem, true);

            PbSourceMgr.SetCurrentSource(MaterialListBox.SelectedIndex);
		}

        //预览区内KeyDown事件
        private void OnPreviewKeyDown(object sender, KeyEventArgs e)
        {
            // Runs only when the list marks the change as key-driven. Right and Left choose the
            // neighbour at SelectedIndex ± 1. At either end the method returns early, for example
            // Left at index 0 gives 0 - 1 < 0, which leaves m_CanSelectChanged as it was and the
            // wait cursor on. Other keys raise nothing but still re-enable selection changes.
            if (MaterialListBox.IsKeyDownRaise)
            {
                WndWaitHook.GetWaitHook(WinKey).ChangeWaitCursor(true);
                SourceAdvanceCollection sourceAdvances = this.SourceCollection;
                
                SourceAdvance theDesItem = null;

                if (Key.Right == e.Key)
                {
                    if (MaterialListBox.SelectedIndex + 1 > MaterialListBox.Items.Count - 1)
                    {
                        return;
                    }
                    theDesItem = sourceAdvances[MaterialListBox.SelectedIndex + 1];
                }
                else if (Key.Left == e.Key)
                {
                    if (MaterialListBox.SelectedIndex - 1 < 0)
                    {
                        return;
                    }
                    theDesItem = sourceAdvances[MaterialListBox.SelectedIndex - 1];
                }

                if (null != theDesItem && null != this.ItemSelectChanged)
                {
                    this.ItemSelectChanged(this, new StoryBoradAreaEventArgs(theDesItem.TimelineRange));
                }

                m_CanSelectChanged = true;
            }
        }


		private void OnDrag_MouseMove(object sender, MouseEventArgs e)
		{
			// A drag starts only with the left button down, not on a thumb, with exactly one item
			// selected, and after an item click in the list.
			if (e.LeftButton == MouseButtonState.Pressed  &&
                !(e.OriginalSource is Thumb) && MaterialListBox.SelectedIndex > INVALID_INDEX &&
                1 == MaterialListBox.SelectedItems.Count&& MaterialListBox.IsItemClicked )
			{
                if (m_IsContextMenuShow)
                {
                    return;
                }
                // Both flags are reset before the drag starts, so one press can start at most one
                // DoDragDrop.
                MaterialListBox.PrepareDragItem = true;
                MaterialListBox.IsItemClicked = false;

				SourceAdvance listViewItem =
					(SourceAdvance)MaterialListBox.SelectedItem;

                MaterialListBox.StoryBoardDragType = StoryBoardDragTypeEnum.StoryBoardDragType_LocalAIO;//拖动素材到素材区
                
                try
                {
                    // The payload is the selected SourceAdvance itself. GetDragDropScence later
                    // reads it back by that type. Exceptions from DoDragDrop are swallowed, so a
                    // failed drag leaves the list as it was.
                    System.Windows.DragDrop.DoDragDrop(MaterialListBox, listViewItem, DragDropEffects.All);
                }
                catch
                {
                    
                }
			}
		}


        //预览区内点击左键抬起
        private void OnPreviewItemClick(object sender, RoutedEventArgs e)
        {
            // A completed left click re-enables frame-driven selection and reports the clicked
            // item's range.
            WndWaitHook.GetWaitHook(WinKey).ChangeWaitCursor(true);
            m_CanSelectChanged = true;
            StoryBoardListViewItem realitem = e.OriginalSource as StoryBoardListViewItem;
            if(null != realitem)
            {
                SourceAdvance SourceAdvanceitem = realitem.DataItem as SourceAdvance;

                if (null != SourceAdvanceitem && ( null != ItemSelectChanged ))
                {
                    ItemSelectChanged(sender, new StoryBoradAreaEventArgs( SourceAdvanceitem.TimelineRange ));
                }
            }
        }

        //预览区内点击左键按下
        private void OnPreviewItemMouseLeftButtonDown(object sender, RoutedEventArgs e)
        {
            // A press normally blocks SetItemSelected(ulong) until the matching click. The first
            // press after a double click does not, and clears the double-click flag.
            if (!m_IsDoubleClicked)
            {
                m_CanSelectChanged = false;
            }
            m_IsDoubleClicked = false;
        }



        //预览区内点击右键
        private void OnPreviewItemRClick(object sender, RoutedEventArgs e)
		{
            WndWaitHook.GetWaitHook(WinKey).ChangeWaitCursor(true);
			m_CanSelectChanged = true;
            StoryBoardListViewItem realitem = e.OriginalSource as StoryBoardListViewItem;
            if(null != realitem )
            {
                SourceAdvance SourceAdvanceitem = realitem.DataItem as SourceAdvance;
                if (null != SourceAdvanceitem)
                {
                    // The current source is updated before ItemMouseRClick is raised, so handlers
                    // see the right-clicked item as current.
                    PbSourceMgr.SetCurrentSource(MaterialListBox.SelectedIndex);

                    if (null != ItemMouseRClick)
                    {
                        ItemMouseRClick(sender, new StoryBoradAreaEventArgs (SourceAdvanceitem.TimelineRange));
                    }
                }
            }
		}

        //预览区内双击事件
        private void OnPreviewItemDbClick(object sender, RoutedEventArgs e)
        {
            // Unlike the other click handlers, a double click turns the wait cursor off.
            WndWaitHook.GetWaitHook(WinKey).ChangeWaitCursor(false);
            m_IsDoubleClicked = true;
            m_CanSelectChanged = true;
            StoryBoardListViewItem realitem = e.OriginalSource as StoryBoardListViewItem;
            if(null != realitem)
            {
                SourceAdvance SourceAdvanceitem = realitem.DataItem as SourceAdvance;
                if (null != SourceAdvanceitem && ( null != this.ItemDBClick))
                {
                    this.ItemDBClick(sender, new StoryBoradAreaEventArgs(SourceAdvanceitem.TimelineRange));
                }
            }
        }

        //场景的更换
        private bool DropMaterialOnScence(IMaterialAdvanceBase material, SourceAdvance sa)
        {
            // Returns true only after the source has actually been replaced. Null inputs and
            // missing files return false before any event or project change.
            if ((null == material) || (null == sa))
            {
                return false;
            }
            //---------------------------------------------------
            //作用:检查文件是否存在,不存在就提示错误,并且从素材列表中移除
            //---------------------------------------------------
            if (false == File.Exists(material.Filename))
            {
                // For a missing file, an error is shown and the material is removed from the
                // material manager. Animations are removed through their Header, and all other
                // materials are removed as themselves.
                ErrorCase.ShowErrorMessage(ErrorId.File_NotFound);

                IAnimation animation = material as IAnimation;
                if (null != animation)
                {
                    PbMaterialMgr.RemoveMaterial(animation.Header);
                }
                else
                {
                    PbMaterialMgr.RemoveMaterial(material);
                }
                return false;
            }

            // Still pictures start at frame 0. An animation starts at its StartFrame, for example
            // StartFrame 12 makes ReplaceSource use frame 12.
            ulong framenum = 0;
            //---------------------------------------------------
            //作用:动画素材要加加上起始帧
            //---------------------------------------------------
            if (MaterialType.Animation == material.Type)
            {
                IAnimation theDragItem = material as IAnimation;
                if (null != theDragItem)
                {
                    framenum = theDragItem.StartFrame;
                }
            }

            //---------------------------------------------------
            //作用:使用StoryBoradChanged消息，在最下层有交换插入记录，此处只是为了更换场景保险起见，故冗余
            //---------------------------------------------------
            if (null != ItemPreDrop)
            {
                ItemPreDrop(this, new StoryBoradAreaEventArgs(sa.TimelineRange));
            }

            //---------------------------------------------------
            //作用:设置工程为改变的状态
            //---------------------------------------------------
            PbProjectMgr.SetProjectChanged(WindowHandleGetter.GetWindowHandle(Application.Current.MainWindow));


            //---------------------------------------------------
            //作用:更换本场景工程
            //---------------------------------------------------
            PbSourceMgr.ReplaceSource(material, sa, framenum, sa.Material);
            // Selection changes are re-enabled before ItemDroped, so handlers of that event can
            // move the selection again.
            m_CanSelectChanged = true;

            //---------------------------------------------------
            //作用:触发场景区的事件处理方法
            //---------------------------------------------------
            if (null != ItemDroped)
            {
                ItemDroped(this, new StoryBoradAreaEventArgs (sa.TimelineRange));
            }
            return true;
        }


        //场景的移动和交换
        private void GetDragDropScence(IDataObject dataObject, out SourceAdvance src, out SourceAdvance des, out int srcindex, out int desindex)
        {
            // All outputs are reset first, so each early return yields null scenes and
            // INVALID_INDEX.
            src = null;
            des = null;
            srcindex = INVALID_INDEX;
            desindex = INVALID_INDEX;

            if(null == dataObject)
            {
                return;
            }
            if ((null == MaterialListBox.LastDragItem))
            {
                return;
            }


            // The source comes from the drag payload, which OnDrag_MouseMove sets to a
            // SourceAdvance. The target is the last item hovered during the drag.
            src = (SourceAdvance)dataObject.GetData(typeof(SourceAdvance));
            if (null == src)
            {
                return;
            }

            //得到具体的拖动目标的源
            des = MaterialListBox.LastDragItem.DataItem as SourceAdvance;
            if (null == des)
            {
                return;
            }
            srcindex = PbSourceMgr.GetSourceCollection().IndexOf(src);
            desindex = PbSourceMgr.GetSourceCollection().IndexOf(des);

            // When moving right onto an item whose left splitter shows, the target becomes the
            // previous index. For example, dragging index 1 onto index 4 gives desindex 3. When
            // moving left with the right splitter shown, the target becomes the next index: index
            // 5 onto index 2 gives desindex 3. The result is kept within 0..Count-1, and des is
            // read again at the new index.
            if (srcindex < desindex)//如果是往后
            {
                if (MaterialListBox.LastDragItem.IsShowLeftSplitter)//如果显示左边的分割线
                {
                    desindex--;
                    if (desindex < 0)
                    {
                        desindex = 0;
                    }
                    des = PbSourceMgr.GetSourceCollection()[desindex];
                }
            }
            else if (srcindex > desindex)
            {
                if( MaterialListBox.LastDragItem.IsShowRightSplitter)
                {
                    desindex++;
                    if (desindex >= PbSourceMgr.GetSourceCollection().Count)
                    {
                        desindex = PbSourceMgr.GetSourceCollection().Count - 1;
                    }
                    des = PbSourceMgr.GetSourceCollection()[desindex];
                }
            }
        }


        private void DropScenceSort(int srcIndex, int desIndex)
        {
            bool isClickNeverAskAgain = false;
            IMessageBoxParent parent = null;
            Window curWindow = Window.GetWindow(this);
            if (null != curWindow)
            {
                parent = curWindow as IMessageBoxParent;
            }

            // Nothing changes if the user answers No. The owning window is passed as parent only
            // if it implements IMessageBoxParent; otherwise null is passed.
            if (MessageBoxResult.No == PbMessageBox.ShowSceneMoveInfo(parent, out isClickNeverAskAgain))
            {
                return;
            }

            WndWaitHook.GetWaitHook(WinKey).IsAwaysWait = true;
            WndWaitHook.GetWaitHook(WinKey).ChangeWaitCursor(true);

            // The target is read before the command runs, so ItemPreDrop and ItemDroped both
            // report the range of the item that was at desIndex before the move.
            SourceAdvance theDesItem = this.SourceCollection[desIndex];

            if (null != ItemPreDrop)
            {
                ItemPreDrop(this, new StoryBoradAreaEventArgs(theDesItem.TimelineRange));
            }
            //---------------------------------------------------
            //作用:设置工程为改变的状态
            //---------------------------------------------------
            PbProjectMgr.SetProjectChanged(WindowHandleGetter.GetWindowHandle(Application.Current.MainWindow));

            ManagerCommandBase command = SourceCommandFactory.Create(srcIndex, desIndex);
            // ForwardExcute performs the move. DropScenceExchange uses ExchangeExcute on the same
            // kind of command instead.
            command.ForwardExcute();
            m_CanSelectChanged = true;

            if (null != ItemDroped)
            {
                ItemDroped(this, new StoryBoradAreaEventArgs(theDesItem.TimelineRange));
            }
            WndWaitHook.GetWaitHook(WinKey).IsAwaysWait = false;
            WndWaitHook.GetWaitHook(WinKey).ChangeWaitCursor(false);
        }

        private void DropScenceExchange(int srcIndex, int desIndex)
        {
            bool isClickNeverAskAgain = false;
            IMessageBoxParent parent = null;
            Window curWindow = Window.GetWindow(this);
            if (null != curWindow)
            {
                parent = curWindow as IMessageBoxParent;
            }

            // Same confirmation as DropScenceSort. Answering No leaves both scenes where they are.
            if (MessageBoxResult.No == PbMessageBox.ShowSceneMoveInfo(parent,out isClickNeverAskAgain))
            {
                return;
            }
            WndWaitHook.GetWaitHook(WinKey).IsAwaysWait = true;
            WndWaitHook.GetWaitHook(WinKey).ChangeWaitCursor(true);

            // As in DropScenceSort, the target is captured before the swap, so both events carry
            // the range of the item originally at desIndex.
            SourceAdvance theDesItem = this.SourceCollection[desIndex];

            if (null != ItemPreDrop)
            {
                ItemPreDrop(this, new StoryBoradAreaEventArgs (theDesItem.TimelineRange));
            }
            //---------------------------------------------------
            //作用:设置工程为改变的状态
            //---------------------------------------------------
            PbProjectMgr.SetProjectChanged(WindowHandleGetter.GetWindowHandle(Application.Current.MainWindow));

            ManagerCommandBase command = SourceCommandFactory.Create(srcIndex, desIndex);
            // Swaps the two sources instead of moving one of them. The events, project-changed
            // flag and wait handling around it match DropScenceSort.
            command.ExchangeExcute();
            m_CanSelectChanged = true;

            if (null != ItemDroped)
            {
                ItemDroped(this, new StoryBoradAreaEventArgs(theDesItem.TimelineRange));
            }
            WndWaitHook.GetWaitHook(WinKey).IsAwaysWait = false;
            WndWaitHook.GetWaitHook(WinKey).ChangeWaitCursor(false);
        }
    }
}
