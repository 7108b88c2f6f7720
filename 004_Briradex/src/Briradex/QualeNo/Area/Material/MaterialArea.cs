/*
 * Drives a WPF tray that lists the still pictures and animations of the collection shared through
 * PbMaterialMgr, and lets the user add, preview, expand, rotate, flip between 2D and 3D, delete
 * and drag these materials. When the control loads, keyboard shortcuts are bound on the hosting
 * window's root element. Most of them, like the item context menu, first ask
 * CheckMenuStatusAccordingItem which actions the current selection allows. Files dropped from
 * outside or picked in the add dialog pass SiftFilePath, which removes paths already in the tray,
 * and are then added through a modal progress window. Rotate and 3D changes gather the affected
 * materials in the materialList field and rebuild their thumbnails in one background task, and
 * while that list is not empty further rotate and 3D requests are ignored. The constructor
 * registers with the manager and messaging services, and UnIntialize undoes that and clears the
 * static templates.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.IO;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Threading;
using Qualeno.DataSource.ProjectData;
using Qualeno.EngineFacade;
using Microsoft.Windows.Themes;

using PbAreas;
using PbControls;
using PbCore;
using IAnimation = PbCore.IAnimation;
using PreviewControls;
using Sony.PELVOVAN.VMC.FrameUI;
using Briradex.PoolBar.Area.Material;

using System.IO.Compression;

namespace Briradex.QualeNo.Area.Material
{
	/// <summary>
	/// MaterialArea.xaml 的交互逻辑
	/// </summary>
	/// 
    public partial class MaterialArea :System.Windows.Controls.UserControl, IMaterialTrayUI ,INotifyPropertyChanged, IMaterialExpandChangedMessager, IMaterialSelectChangeMessager, IMessager
    {
        #region statement for new key
        
    	/// <summary>
    	/// Routed commands for the tray's keyboard shortcuts. They are static, so every instance
    	/// binds the same command objects. registshortkey ties each one to a handler and a key
    	/// gesture on the window's root element.
    	/// </summary>
    	static RoutedCommand m_previewRoutedCommand = new RoutedCommand();
        static RoutedCommand m_lRotateRoutedCommand = new RoutedCommand();
        static RoutedCommand m_rRotateRoutedCommand = new RoutedCommand();
        static RoutedCommand m_deleteRoutedCommand = new RoutedCommand();
        static RoutedCommand m_selectRouedCommand = new RoutedCommand();
        static RoutedCommand m_setTo3DRoutedCommand = new RoutedCommand();
        #endregion
        /// <summary>
        /// Building blocks for the extend interval, which is given in milliseconds. For example
        /// FIVE * ONE_THOUSAND is 5000 ms, and THREE_HUNDRED * ONE_THOUSAND is 300000 ms, which is
        /// five minutes.
        /// </summary>
        const int ONE = 1;
        const int FIVE = 5;
        const int TEN = 10;
        const int SIXTY = 60;
        const int THREE_HUNDRED = 300;
        const int ONE_THOUSAND = 1000;
        #region Members

		/// <summary>
		/// Backing field of CanDragDrop. Its setter copies the value onto AllowDrop of both the
		/// list and the tray. It is turned off while a preview or the progress dialog is open.
		/// </summary>
		private bool canDragDrop = true;		//Material Tray can drag or drop
        /// <summary>
        /// Together with the height below, this bounds the box that PreviewMaterial and
        /// previewWindow_beforeCloseLightBox fit a still picture into before it is centred in its
        /// cell.
        /// </summary>
        const int m_ciThumbnailMaxWidth = 90;	//The Max-width of Thumbnail
        const int m_ciThumbnailMaxHeight = 90;	//The Max-Height of Thumbnail

		/// <summary>
		/// Raised before a preview or the add dialog opens
		/// </summary>
		public event DoubleClickEvent clickEvent;

		/// <summary>
		/// Raised when a preview or the add dialog closes
		/// </summary>
		public event DoubleClickEvent closeEvent;

		/// <summary>
		/// Filled lazily by the MaterialCollection getter on first use.
		/// </summary>
		private MaterialAdvanceCollection materialAdvanceCollection;	//MaterialAdvanceCollection
        
        /// <summary>
        /// Rebuilt from the drag data on every DragOver event. OnMaterialListDrop then reads the
        /// instance built by the last DragOver, and the deferred add clears it.
        /// </summary>
        private IDragDropFileCollector fileCollector;    //add file collector var
        private DragDropFileCollectorBuilder collectorBuilder;  //add btuilder var
        #endregion

        #region Fields
        /// <summary>
        /// Start time of the current touch. Together with m_touchStartPoint and m_touchMoveStarted,
        /// OnTouchMove uses it to decide whether a touch turns into a drag.
        /// </summary>
        private DateTime m_touchStartTime = DateTime.Now;
        
        /// <summary>
        /// True while the tray is shown inside the timeline dialog. In that mode items can be
        /// dragged out, touch drags are active and the expand/close menu is visible.
        /// </summary>
        private bool isInTimeLineDialog = false;
        /// <summary>
        /// Index in the list of the item that is currently previewed. It starts at -1,
        /// previewWindow_SwitchPicEvent moves it, and it goes back to -1 when the lightbox closes.
        /// </summary>
        private int m_CurPreviewMaterialIndex = -1;
        private MaterialSingleContextMenu materialItemMenu;		//MaterialItem ContextMenu
        /// <summary>
        /// Non-null while a preview is open. While it is set, PreviewMaterial returns at once, and
        /// the rotate, 3D and select-all shortcuts do nothing.
        /// </summary>
        private MaterialPreview previewWindow;					//Preview Window
        private RoutedEventHandler previewOpening;
        private RoutedEventHandler previewClosed;
        /// <summary>
        /// Rubber-band selection adorner. OnItemContainerLoaded creates it, and OnDrag_MouseMove
        /// does not start a drag while it reports a drag selection.
        /// </summary>
        private ListViewAdorner adorner;
        /// <summary>
        /// Not the list view (that is MaterialList): this holds the materials whose thumbnails are
        /// waiting to be rebuilt. While it has entries, the rotate and 3D handlers return early,
        /// and it is emptied when the thumbnail task ends.
        /// </summary>
        public ArrayList materialList = new ArrayList();
        /// <summary>
        /// Static templates and styles read from this control's resources by InitializeResources.
        /// Each new instance overwrites them, the static getters expose them, and Dispose sets them
        /// to null for every instance.
        /// </summary>
        private static DataTemplate stillPictureTemplate;		//StillPicture ControlTemplate
        private static DataTemplate animationTemplate;			//Animation ControlTemplate
        private static DataTemplate animationExtendTemplate;	//Extend animation ControlTemplate
        private static Style stillPictureStyle;					//StillPicture listboxitem style
        private static Style stillPictureStyleEdit;				//Original StillPicture listboxitem style
        private static Style animationHeaderStyle;				//Animation header listboxitem style
        private static Style animationHeaderStyleEdit;			//Original Animation header listboxitem style
        private static Style animationExpandedStyle;			//Expand Animation listboxitem style
        private static Style animationExpandedStyleEdit;		//Original Expand Animation listboxitem style
        private static ControlTemplate pictureTemplate;			//The default background of StillPicture listboxitem
        private static ControlTemplate pictureTurnedTemplate;	//The background of turned StillPicture listboxitem
        /// <summary>
        /// Root visual of the hosting window, stored on Loaded. All shortcut command and input
        /// bindings are added to it and cleared from it.
        /// </summary>
        private UIElement m_rootElement;
        /// <summary>
        /// Set only while the modal add progress dialog is showing. Adds that arrive during that
        /// time are appended to the open dialog instead of opening a second one.
        /// </summary>
        private AddMaterialProgress m_ProgressWin;
		private System.Windows.Input.TouchPoint m_touchStartPoint;
		private bool m_touchMoveStarted = false;
        private bool m_IsEditState = false;
		#endregion

		#region Properties

		/// <summary>
		/// Built once on first read of Messagers.
		/// </summary>
		private Collection<MessagerType> messagers;
        /// <summary>
        /// The thumbnail rebuild task that is running, or null. It is cleared when the task reports
        /// that it has ended.
        /// </summary>
        private AttachImageTaskCommand changeThumbnailTask = null;

		#endregion

		#region Construct　Destructors

        /// <summary>
        /// InitializeComponent must run first, because InitializeResources and the later steps use
        /// the named elements and resources that it creates. Every registration made here is
        /// reversed in UnIntialize.
        /// </summary>
        public MaterialArea()
        {
            InitializeComponent();

            // Register event handler
            PbMaterialMgr.RegisteExtendIntervalChanged(OnExtendIntervalChanged);
            MessagerManager.RegisteMessager(this);
            InitializeResources();

            // ContextMenu Initialize
            materialItemMenu = new MaterialSingleContextMenu();
            RegisterItemMenuEventHandler();

            MaterialList.ContainerItemMouseDoubleClicked += MaterialList_ContainerItemMouseDoubleClicked;
            MaterialList.ContainerItemLoaded += new RoutedEventHandler(MaterialList_ContainerItemLoaded);

            // Hands the list view to the material manager. Dispose passes null to detach it again.
            PbMaterialMgr.BindingItemsControl(ActiveListView);

            this.Loaded += MaterialArea_Loaded;

            // Publishes this instance through PbSourceMgr. UnIntialize sets the reference back to
            // null.
            PbSourceMgr.MeterialArea = this;
            // On any change to the shared collection, including removals, the list scrolls to its
            // last item.
            MaterialCollection.CollectionChanged += new NotifyCollectionChangedEventHandler(MaterialCollection_CollectionChanged);
        }

        /// <summary>
        /// The add-material dialog while it is open. The close and add handlers set it back to
        /// null.
        /// </summary>
        private AddMaterialDlg m_AddMaterialDlg;

        /// <summary>
        /// Runs when the lightbox closes. It detaches the handlers, removes the preview from the
        /// main frame grid, and selects, focuses and scrolls to the container of the previewed
        /// material. Then it raises PreviewClosed, raises closeEvent in edit state to match the
        /// clickEvent that was raised on opening, and turns dropping back on.
        /// </summary>
        void previewWindow_ClosePreviewMaterial()
        {
            RoutingReleaseLightBox();
            MainFrame.materialPreviewGrid.Children.Remove(previewWindow);
			// Collects, waits for finalizers and collects again, so that objects held only by the
			// removed preview can be reclaimed right away.
			ForceGC();
            if (previewWindow != null)
            {
                // ContainerFromItem returns null when the material has no generated container, for
                // example after it was removed, so selection is restored only when a container
                // exists.
                ListViewItem item = ActiveListView.ItemContainerGenerator.ContainerFromItem(previewWindow.Material) as ListViewItem;
                if (item != null)
                {
                    item.IsSelected = true;
                    item.Focus();
                    ActiveListView.ScrollIntoView(item);
                }
                previewWindow = null;
            }
            if (previewClosed != null)
            {
                previewClosed(this, new RoutedEventArgs());
            }
            if (this.IsEditState) // if edit dialog exsited, close dialog say close timeline
            {
                closeEvent(); 
            }
            // Turns back on the dropping that PreviewMaterial turned off.
            CanDragDrop = true;
        }

        void MaterialCollection_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // Making the last item current and scrolling to it keeps newly appended materials in
            // view.
            MaterialList.Items.MoveCurrentToLast();
            MaterialList.ScrollIntoView(MaterialList.Items.CurrentItem);
        }

        #endregion

        #region IMultiSelectorAreaUI Properties

        /// <summary>
        /// When true, PreviewMaterial raises clickEvent before a preview opens, and the close
        /// handler raises closeEvent afterwards.
        /// </summary>
        public bool IsEditState
        {
            get { return this.m_IsEditState; }
            set { 
                this.m_IsEditState = value;;
            }
        }

        public AddMaterialProgress ProgressWin
        {
            get
            {
                return m_ProgressWin;
            }
        }

        /// <summary>
        /// The collection is fetched from PbMaterialMgr once and then cached. If the fetch returns
        /// null, it is tried again on the next read.
        /// </summary>
        public MaterialAdvanceCollection MaterialCollection
        {
            get
            {
                if (materialAdvanceCollection == null)
                {
                    materialAdvanceCollection = PbMaterialMgr.GetMaterialCollection();
                }
                return materialAdvanceCollection;
            }
        }

        /// <summary>
        /// These static getters return what InitializeResources loaded. They return null before any
        /// instance is built and after Dispose.
        /// </summary>
        public static DataTemplate StillPictureTemplate
		{
			get { return stillPictureTemplate; }
		}

		public static DataTemplate AnimationTemplate
		{
			get { return animationTemplate; }
		}

		public static DataTemplate AnimationExtendTemplate
		{
			get { return animationExtendTemplate; }
		}

		public static Style StillPictureStyle
		{
			get { return stillPictureStyle; }
		}

		public static Style StillPictureStyleEdit
		{
			get { return stillPictureStyleEdit; }
		}

		public static Style AnimationHeaderStyle
		{
			get { return animationHeaderStyle; }
		}

		public static Style AnimationHeaderStyleEdit
		{
			get { return animationHeaderStyleEdit; }
		}

		public static Style AnimationExpandedStyle
		{
			get
			{
				return animationExpandedStyle;
			}
		}

		public static Style AnimationExpandedStyleEdit
		{
			get
			{
				return animationExpandedStyleEdit;
			}
		}

		/// <summary>
		/// Alias for the MaterialList element, used by the manager binding and the drag code.
		/// </summary>
		public MaterialListView ActiveListView
		{
			get { return this.MaterialList; }
		}
		#endregion

		#region	IMultiSelectorAreaUI Methods

		/// <summary>
		/// Setting this also changes AllowDrop on both the list and the surrounding tray. The drag
		/// handlers additionally return early when it is false.
		/// </summary>
		public bool CanDragDrop
		{
			get { return this.canDragDrop; }
			set
			{
				canDragDrop = value;
				this.MaterialList.AllowDrop = value;
				this.Tray.AllowDrop = value;
			}
		}
		#endregion

		#region DependencyProperties

		/// <summary>
		/// Dependency property with a default of 0, so it can be used in bindings.
		/// </summary>
		public static readonly DependencyProperty ItemsCountProperty =
			DependencyProperty.Register("ItemsCount",
			typeof(int),
			typeof(MaterialArea),
			new UIPropertyMetadata(0));

		public int ItemsCount
		{
			get { return (int)GetValue(ItemsCountProperty); }
			set { SetValue(ItemsCountProperty, value); }
		}
		#endregion

		#region Properties

		/// <summary>
		/// Switching the mode raises PropertyChanged, shows or hides the expand/close menu, allows
		/// or forbids dragging items out, adjusts keyboard tab behaviour, and passes the same flag
		/// on to the item context menu.
		/// </summary>
		public bool IsInTimeLineDialog
		{
			set
			{
				isInTimeLineDialog = value;
				OnPropertyChanged("IsInTimeLineDialog");
				if (isInTimeLineDialog)
				{
					this.extandAndCloseContenxtMenu.Visibility = Visibility.Visible;
					this.MaterialList.AllowDragOut = true;
                    this.MaterialList.IsTabStop = false;		//skip tabstop
					this.DeleteBtn.IsTabStop = false;			//skip tabstop
                    this.AddMaterialBtn.IsTabStop = false;
				}
				else
				{
					this.extandAndCloseContenxtMenu.Visibility = Visibility.Hidden;
					this.MaterialList.AllowDragOut = false;
					this.MaterialList.TabIndex = 7;
					this.DeleteBtn.TabIndex = 8;
				}
				// Gives the shared item context menu the same mode as the tray.
				materialItemMenu.IsInTimeLineDialog = value;
			}
			get
			{
				return isInTimeLineDialog;
			}
		}

		/// <summary>
		/// A single handler that the host sets. It is invoked just before the lightbox is added to
		/// the grid.
		/// </summary>
		public RoutedEventHandler PreviewOpening
		{
			get { return previewOpening; }
			set { previewOpening = value; }
		}

		/// <summary>
		/// A single handler that the host sets. It is invoked after the lightbox has been removed
		/// and the selection restored.
		/// </summary>
		public RoutedEventHandler PreviewClosed
		{
			get { return previewClosed; }
			set { previewClosed = value; }
		}

		public System.Windows.Media.Brush MaterialBackground
		{
			set { MaterialList.Background = value; }
		}

		/// <summary>
		/// Names the two message types this area takes part in. Both of its message handlers below
		/// simply refresh the expand/close-all menu through CheckMenu.
		/// </summary>
		public Collection<MessagerType> Messagers
		{
			get
			{
				if (messagers == null)
				{
					messagers = new Collection<MessagerType>();
					messagers.Add(MessagerType.MaterialExpandChange);
					messagers.Add(MessagerType.MaterialChange);
				}
				return messagers;
			}
		}
		#endregion

		#region	Event Handlers

		/// <summary>
		/// OnLoad handler
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void OnLoaded(object sender, RoutedEventArgs e)
		{
			// Refreshes the enabled state of the expand-all and close-all items and puts the list
			// out of folder view mode.
			CheckMenu();
			MaterialList.IsFolderViewTray = false;
		}

		/// <summary>
		/// Stores the root visual only when the control sits in an HwndSource whose root is a
		/// UIElement, and registers the shortcuts there. After that it queues one thumbnail task
		/// per material, so a tray of 3 materials queues 3 separate commands.
		/// </summary>
		public void MaterialArea_Loaded(object sender, RoutedEventArgs e)
		{
			HwndSource windowSource = PresentationSource.FromVisual(this) as HwndSource;
			if (windowSource != null)
			{
				if (windowSource.RootVisual is UIElement)
				{
					this.m_rootElement = windowSource.RootVisual as UIElement;
					OnIsShortKeyabledChanged();
				}
			}

			MaterialAdvanceCollection materialList = PbMaterialMgr.GetMaterialCollection();
			if (materialList != null)
			{
				for (int i = 0; i < materialList.Count; i++)
				{
					AttachImageTaskCommand attachImageCommand = new AttachImageTaskCommand();
					attachImageCommand.AttachImageMaterialList.Add(materialList[i]);
					attachImageCommand.TaskWorking += AttachImageTaskWorking;
					attachImageCommand.TaskWorkEnded += command_TaskWorkEnded;
					ThreadTaskManager.Instance.AddCommand(attachImageCommand);
				}
			}
		}

		/// <summary>
		/// Can be called on a worker thread. If so, it re-invokes itself synchronously on the UI
		/// thread at Send priority. On the UI thread it assigns the loaded image as the material's
		/// thumbnail. The arguments must be AttachImageTaskWorkingEventArgs.
		/// </summary>
		private void AttachImageTaskWorking(object sender, TaskWorkingEventArgs e)
		{
            if (this.Dispatcher.CheckAccess())
            {
				AttachImageTaskWorkingEventArgs attachImageTaskWorkingEventArgs = (AttachImageTaskWorkingEventArgs)e;
				attachImageTaskWorkingEventArgs.Material.ThumbnailImage = attachImageTaskWorkingEventArgs.ImageSource;
			}
			else
			{
                this.Dispatcher.Invoke(DispatcherPriority.Send, new TaskWorkingEventHandler(AttachImageTaskWorking), sender, e);
			}
		}


		/// <summary>
		/// Detaches the progress handler from the finished command, so that command makes no
		/// further thumbnail callbacks into this control.
		/// </summary>
		private void command_TaskWorkEnded(object sender, TaskWorkEndedEventArgs e)
		{
			AttachImageTaskCommand attchImageCommand = (AttachImageTaskCommand)sender;

			attchImageCommand.TaskWorking -= AttachImageTaskWorking;
		}

		/// <summary>
		/// Enter is marked as handled and sent to OnPreview. OnPreview opens a preview only when
		/// exactly one item is selected.
		/// </summary>
		protected override void OnKeyDown(System.Windows.Input.KeyEventArgs e)
		{
			base.OnKeyDown(e);

			if (e.Key == Key.Return)
			{
                e.Handled = true;
                OnPreview(null, e);		
			}
		}

		/// <summary>
		/// Adds one CommandBinding, then up to two key gestures: key1 without modifiers and key2
		/// with the given modifier. Key.None skips a gesture. For the delete entry, key1 is Delete
		/// and key2 is None, so only the bare Delete key is bound.
		/// </summary>
		private void registshortkey(RoutedCommand routedcommand, ExecutedRoutedEventHandler handler, Key key1, Key key2, ModifierKeys modifierkey)
		{
			m_rootElement.CommandBindings.Add(new CommandBinding(routedcommand, handler));
			if (key1 != Key.None)
			{
				m_rootElement.InputBindings.Add(new InputBinding(routedcommand, new KeyGesture(key1)));
			}
			if (key2 != Key.None)
			{
				m_rootElement.InputBindings.Add(new InputBinding(routedcommand, new KeyGesture(key2, modifierkey)));
			}
		}

		/// <summary>
		/// Register the shortcut keys on the root element
		/// </summary>
		public void OnIsShortKeyabledChanged()
		{
			// Ctrl+R reaches OnRRotate and the handler that calls TrunRight. Ctrl+L reaches
			// OnLRotate and the handler that calls TurnLeft. Delete, Ctrl+A and Ctrl+S follow the
			// same pattern.
			registshortkey(m_rRotateRoutedCommand, OnRRotate, Key.None, Key.R, ModifierKeys.Control);
			registshortkey(m_lRotateRoutedCommand, OnLRotate, Key.None, Key.L, ModifierKeys.Control);
			registshortkey(m_deleteRoutedCommand, OnDelete, Key.Delete, Key.None, ModifierKeys.None);
			registshortkey(m_selectRouedCommand, AllSelected_shortkey, Key.None, Key.A, ModifierKeys.Control);
			registshortkey(m_setTo3DRoutedCommand, OnSetTo3DLogic, Key.None, Key.S, ModifierKeys.Control);
		}

		/// <summary>
		/// Each shortcut handler builds a fresh MenuStatusArgs from the current selection. It acts
		/// only if the same check that drives the context menu allows the action, in this case
		/// exactly one selected item.
		/// </summary>
		private void OnPreview(object sender, RoutedEventArgs e)
		{
            MenuStatusArgs menuStatus = new MenuStatusArgs();
			CheckMenuStatusAccordingItem(this, menuStatus);
			if (menuStatus.PreviewEnable)
			{
				MenuPreview_Click(sender, e);
			}
		}

		/// <summary>
		/// Rotation through the keyboard also requires that no preview is open, so keys pressed in
		/// the lightbox do not rotate tray items behind it.
		/// </summary>
		private void OnLRotate(object sender, RoutedEventArgs e)
		{
            MenuStatusArgs menuStatus = new MenuStatusArgs();
			CheckMenuStatusAccordingItem(this, menuStatus);
			if (menuStatus.RotateEnable && previewWindow == null)
			{
				MenuRotate90_Click(sender, e);
			}
		}

		private void OnRRotate(object sender, RoutedEventArgs e)
		{
            MenuStatusArgs menuStatus = new MenuStatusArgs();
			CheckMenuStatusAccordingItem(this, menuStatus);
			if (menuStatus.RotateEnable && previewWindow == null)
			{
				MenuRotateMinus90_Click(sender, e);
			}
		}

		/// <summary>
		/// Unlike the other shortcuts, the 3D toggle also checks that the control is enabled.
		/// </summary>
		private void OnSetTo3DLogic(object sender, RoutedEventArgs e)
		{
			if (IsEnabled)
			{
				MenuStatusArgs menuStatus = new MenuStatusArgs();
				CheckMenuStatusAccordingItem(this, menuStatus);
				if (menuStatus.SetTo3DEnable && previewWindow == null)
				{
					MenuSetTo3DClick(sender, e);
				}
			}
		}

		/// <summary>
		/// Delete is allowed when the selection holds at least one still picture or animation
		/// header. Expanded frames alone do not qualify.
		/// </summary>
		private void OnDelete(object sender, RoutedEventArgs e)
		{
            MenuStatusArgs menuStatus = new MenuStatusArgs();
			CheckMenuStatusAccordingItem(this, menuStatus);
			if (menuStatus.DeleteMaterialEnable)
			{
				MenuDelete_Click(sender, e);
			}
		}

		/// <summary>
		/// Initialize all Resources, mainly DataTemplate and ControlTemplate
		/// </summary>
		private void InitializeResources()
		{
     		// Every lookup uses "as", so a missing key or a resource of another type leaves the
     		// field null instead of throwing.
     		stillPictureTemplate = this.Resources["StillPictureTemplate"] as DataTemplate;
			animationTemplate = this.Resources["AnimationTemplate"] as DataTemplate;
			animationExtendTemplate = this.Resources["AnimationExtendTemplate"] as DataTemplate;
			stillPictureStyle = this.Resources["StillPictureStyle"] as Style;
			stillPictureStyleEdit = this.Resources["StillPictureStyleEdit"] as Style;
            animationHeaderStyle = this.Resources["AnimationHeaderStyle"] as Style;
			animationHeaderStyleEdit = this.Resources["AnimationHeaderStyleEdit"] as Style;
			animationExpandedStyle = this.Resources["AnimationExpandedStyle"] as Style;
			animationExpandedStyleEdit = this.Resources["AnimationExpandedStyleEdit"] as Style;
			pictureTemplate = this.Resources["PictureBackground"] as ControlTemplate;
			pictureTurnedTemplate = this.Resources["PictureTurnedBackground"] as ControlTemplate;
		}

        /// <summary>
        /// Dragging handler
        /// When Edit(time line dialog engaged) and mouse left key down also keep down query here,start tacking
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnDrag_MouseMove(object sender, MouseEventArgs e)
        {
            // A drag out starts only in timeline dialog mode, with the context menu closed, the
            // left button held, and a press that did not land on a scroll bar part. It also
            // requires exactly one selected item that was clicked, and no rubber-band selection
            // under way.
            if (isInTimeLineDialog && ! materialItemMenu.MenuShown && MouseButtonState.Pressed == e.LeftButton &&
                   !(e.OriginalSource is ScrollChrome) &&
                   !(e.OriginalSource is Thumb) &&
                   MaterialList.SelectedItems != null &&
                   MaterialList.SelectedItems.Count == 1&&
                   MaterialList.IsItemClicked
                  && !adorner.IsDragSelecting)
            {
                ActiveListView.PrepareDragItem = true;
                IMaterialAdvanceBase material = (IMaterialAdvanceBase)MaterialList.SelectedItem;
                // Clearing the click flag before the drag makes one press start at most one drag.
                MaterialList.IsItemClicked = false;

                try
                {
                    // DoDragDrop blocks until the drop finishes. Any exception it throws is
                    // swallowed, so a failed drag leaves the tray unchanged.
                    DragDrop.DoDragDrop(MaterialList, material, System.Windows.DragDropEffects.All);
                    
                }
                catch (Exception)
                {
                }
            }
        }

        /// <summary>
        /// Material Container DragOver Hander
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnMaterialListDragOver(object sender, DragEventArgs e)
        {
            // Each DragOver builds a new file collector from the drag data and chooses between
            // three cases. Materials dragged while in timeline mode, and materials dragged
            // otherwise, are both shown as Move with a drag preview. Anything else is treated as
            // outside files, which get Copy only when the collector rates their type OK.
            if (!CanDragDrop)
            {
                return;
            }

            //add a DragDropFileCollector as a file collector. it is in the PbCore.
            collectorBuilder = new DragDropFileCollectorBuilder(e.Data);
            // Build can return null, so the files are collected only when a collector exists.
            fileCollector = collectorBuilder.Build();
            if (fileCollector != null)
            {
                //collector FileCollection check function,it is also responsible for check directory file and check drag ok.
                fileCollector.CollectMaterialFiles();
            }
            
            if (IsInTimeLineDialog && fileCollector.CheckDragDataIsMaterial())
            {
                // Item in Tray, as MaterialArea
                ActiveListView.PrepareDragItem = true;
                e.Effects = DragDropEffects.Move;
                ActiveListView.PrepareDragItemBrushForItem();
                ActiveListView.UpdateDragItemLocation(null);
            }
            else if (!IsInTimeLineDialog && fileCollector.CheckDragDataIsMaterial())
            {
                ActiveListView.PrepareDragItem = true;
                e.Effects = DragDropEffects.Move;
                // Outside timeline mode the drag preview is labelled with the first dragged path
                // and the number of collected material files.
                ActiveListView.PrepareDragItemBrushForItem(fileCollector.FirstDragData as String, !IsInTimeLineDialog, fileCollector.CollectMaterialFiles().Count);
                ActiveListView.UpdateDragItemLocation(null);
                fileCollector.CheckDropFileType();
            }
            else
            {
                // Item from outer(explorer,desktop,etc)
                ActiveListView.PrepareDragItem = false;
                fileCollector.CheckDropFileType();
                if (CanDragDrop && DragDropFileType.OK == fileCollector.DragDropFileType)
                {
                    e.Effects = DragDropEffects.Copy;
                }
                else
                {
                    e.Effects = DragDropEffects.None;
                }
            }
            // Marking the event handled keeps the effect chosen here from being overridden further
            // up the tree.
            e.Handled = true;
        }

        /// <summary>
        /// Material Container Drop Handler
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnMaterialListDrop(object sender, DragEventArgs e)
        {
            // Uses the collector left by the last DragOver and acts only on file drops of type OK
            // or EmptyVideoFolder. If no files were collected, a message is shown and nothing is
            // added, unless the drop was an empty video folder. In that case the empty list is
            // passed on, and SiftFilePath leaves nothing to add.
            if (!CanDragDrop)
            {
                return;
            }
            if (fileCollector != null && fileCollector.IsFileDrop)
            {
                if (DragDropFileType.OK == fileCollector.DragDropFileType || fileCollector.DragDropFileType == DragDropFileType.EmptyVideoFolder)
                {
                    //list get and check code. 
                    MaterialArrayList materialList = fileCollector.CollectMaterialFiles();
                     if (( materialList == null || (materialList != null && materialList.Count == 0)))
                    {
                        if (fileCollector.DragDropFileType != DragDropFileType.EmptyVideoFolder)
                        {
                            PbMessageBox.ShowDragEmptyFolder(Application.Current.MainWindow as IMessageBoxParent);
                            return;
                        }
                    }
                    // The add is deferred to SystemIdle, so the drop handler returns and the drag
                    // operation finishes before the modal progress dialog opens.
                    this.Dispatcher.BeginInvoke(DispatcherPriority.SystemIdle, new ThreadStart(() =>
                    {
                        if (materialList != null)
                        {
                            // Brings the main window to the front, since the drop may come from
                            // another window.
                            ForegroundSetter.ActiveForeWindow(Application.Current.MainWindow);
                            ShowAddMaterialProgress(materialList);
                        }
                        fileCollector = null;
                        
                    }));
                }
            }
        }

        /// <summary>
        /// When the progress dialog reports an error, the main window is activated and dropping is
        /// turned back on.
        /// </summary>
        void Progress_ErrorExisted(object sender, EventArgs e)
        {
            ForegroundSetter.ActiveForeWindow(Application.Current.MainWindow);
            this.CanDragDrop = true;
        }

        /// <summary>
        /// Handle the change of the extend interval
        /// </summary>
        /// <param name="e"></param>
        private void OnExtendIntervalChanged(ExtendIntervalChangedEventArgs e)
        {
            ArrayList extendAnimationList = new ArrayList();
            for (int i = 0; i < MaterialList.Items.Count; i++)
            {
                IAnimation animation = MaterialList.Items[i] as IAnimation;
                if (animation == null)
                {
                    continue;
                }

                if (animation.AnimationExtendType == AnimationExtendType.Header && animation.IsExtend)
                {
                    PbMaterialMgr.CloseOneAnimation(animation, e.OldExtendMsec);
                    extendAnimationList.Add(animation);
                }
            }
            if (extendAnimationList.Count > 0)
            {
                ExtendMore(extendAnimationList);
            }
        }

        /// <summary>
        /// The button's Tag carries the material. A button in the Close state means the animation
        /// is collapsed, so it is expanded; any other state collapses it.
        /// </summary>
        public void OnExtendOne(object sender, RoutedEventArgs e)
        {
            ChangeButtonBase changeButton = sender as ChangeButtonBase;
            if (changeButton != null)
            {
                ArrayList materialList = new ArrayList();
                materialList.Add(changeButton.Tag);
                if (changeButton.ChangeStatus == ChangeStatus.Close)
                {
                    ExtendMore(materialList);
                }
                else
                {
                    CloseMore(materialList);
                }
                e.Handled = true;
            }
        }

        /// <summary>
        /// expand more methods
        /// </summary>
        public void ExtendMore(System.Collections.IList Items)
        {
            bool isNotFoundShown = false;
            for (int i = 0; i < Items.Count; i++)
            {
				IAnimation animation = Items[i] as IAnimation;
				if (animation == null)
				{
					continue;
				}

				if (animation.AnimationExtendType == AnimationExtendType.Header && !animation.IsExtend)
                {
					// the file may have been moved by the user
					if (!File.Exists(animation.Header.Filename))
                    {
                        if (!isNotFoundShown)
                        {
							ErrorCase.ShowErrorMessage(ErrorId.File_NotFound);
							isNotFoundShown=true;
						}
						// remove the invaild material
						PbMaterialMgr.RemoveMaterial(animation.Header);
					}
					else
					{
						if (PbMaterialMgr.IsBeyondThumbnailMax(animation))
						{
							PbMessageBox.ShowThumbnailMaxInfo(Application.Current.MainWindow as IMessageBoxParent);
							// Exceeding the thumbnail limit stops the whole loop. Headers already
							// expanded stay expanded, and later ones are not attempted.
							break;
						}

						PbMaterialMgr.ExtendOneAnimation(animation, PBEnvironment.AnimationExtendInterval);
					}
                }
            }
            // The ExpandOne message is sent even when nothing was expanded, so listeners refresh
            // in every case.
            MessagerManager.MaterialExpandChanged(this, MaterialExpandChangedType.ExpandOne);
        }

        /// <summary>
        /// close more methods
        /// </summary>
        public void CloseMore(System.Collections.IList Items)
        {
            // close all animation
            for (int i = 0; i < Items.Count; i++)
            {
                IAnimation animation = Items[i] as IAnimation; 
                if (animation == null)
                {
                    continue;
                }
                if (animation.AnimationExtendType == AnimationExtendType.Header &&
                    animation.IsExtend)
                {
                    PbMaterialMgr.CloseOneAnimation(animation, PBEnvironment.AnimationExtendInterval);
                }
                else if (AnimationExtendType.Extend == animation.AnimationExtendType &&
                    animation.Header.IsExtend)
                {
                    PbMaterialMgr.CloseOneAnimation(animation.Header, PBEnvironment.AnimationExtendInterval);
                }
            }

            MessagerManager.MaterialExpandChanged(this, MaterialExpandChangedType.CloseOne);
        }

        /// <summary>
        /// Extend all Click Hander
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnExtendAll(object sender, RoutedEventArgs e)
        {
            // The items are first copied into a separate list, so that entries added to the list
            // view while expanding are not visited by this pass.
            ArrayList materialList = new ArrayList();
            for (int i = 0; i < MaterialList.Items.Count; i++)
            {
                materialList.Add(MaterialList.Items[i]);
            }
            ExtendMore(materialList);
        }

        /// <summary>
        /// close all click handler
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public void OnCloseAll(object sender, RoutedEventArgs e)
        {
            // Copies the list before closing, for the same reason as expand-all.
            ArrayList materialList = new ArrayList();
            for (int i = 0; i < MaterialList.Items.Count; i++)
            {
                materialList.Add(MaterialList.Items[i]);
            }
            CloseMore(materialList);
        }

        /// <summary>
        /// MaterialItem DoubleClick Event Handler
        /// </summary>
        /// <param name="e"></param>
        private void MaterialList_ContainerItemMouseDoubleClicked(object sender, ContainerItemMouseDoubleClickEventArgs e)
        {
            // Finds where the double-click landed by using the touch point when the event came
            // from touch, and the mouse position otherwise, both relative to the item.
            MaterialListViewItem materialItem = e.SourceItem;
            IMaterialAdvanceBase material = (((ActiveListItem)e.SourceItem).DataItem as IMaterialAdvanceBase);

            Point position;
            TouchEventArgs tochArgs = null;
            MouseButtonEventArgs mouseArgs = null;
            tochArgs = e.OriginalRoutedevent as TouchEventArgs;
            mouseArgs = e.OriginalRoutedevent as MouseButtonEventArgs;
            if (tochArgs != null)
            {
                position = tochArgs.GetTouchPoint(materialItem).Position;
            }
            else
            {
                position = mouseArgs.GetPosition(materialItem);
            }

            HitTestResult htr = VisualTreeHelper.HitTest(materialItem, position);

            if (htr != null)
            {
                FrameworkElement elem = htr.VisualHit as FrameworkElement;

                // Double-clicks on the elements named Selected_Icon or ContentImage do not open a
                // preview.
                if (elem != null && (elem.Name == "Selected_Icon" || elem.Name == "ContentImage"))
                {
                    return;
                }
            }
            // The list is bound to the manager again before previewing, just as the context-menu
            // preview does.
            PbMaterialMgr.BindingItemsControl(this.ActiveListView);
            
            PreviewMaterial(material, materialItem);
        }

		/// <summary>
		/// Every generated item container gets the one shared context menu and the check that
		/// suppresses it when nothing is selected.
		/// </summary>
		void MaterialList_ContainerItemLoaded(object sender, RoutedEventArgs e)
		{
			MaterialListViewItem mlvItem = sender as MaterialListViewItem;
			if (mlvItem != null)
			{
				mlvItem.ContextMenu = materialItemMenu;
				mlvItem.ContextMenuOpening += DecideMenu;
			}
		}

		/// <summary>
		/// Suppress the item context menu when no item is selected
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void DecideMenu(object sender, ContextMenuEventArgs e)
		{
				// Marking ContextMenuOpening as handled keeps the menu from opening when the
				// selection is empty.
				if (MaterialList.SelectedItems.Count <= 0)
				{
					e.Handled = true;
					return;
				}
		}

		/// <summary>
		/// Connects each context-menu event to its handler. UnregisterItemMenuEventHandler removes
		/// exactly the same set, so the two lists must be changed together.
		/// </summary>
		private void RegisterItemMenuEventHandler()
        {
            materialItemMenu.Preview += new RoutedEventHandler(MenuPreview_Click);
            materialItemMenu.ExtendMore += new RoutedEventHandler(MenuExtendMore_Click);
            materialItemMenu.CloseMore += new RoutedEventHandler(MenuCloseMore_Click);
            materialItemMenu.OneSecond += new RoutedEventHandler(OneSec_Click);
            materialItemMenu.FiveSecond += new RoutedEventHandler(FiveSec_Click);
            materialItemMenu.TenSecond += new RoutedEventHandler(TenSec_Click);
            materialItemMenu.OneMinute += new RoutedEventHandler(OneMin_Click);
            materialItemMenu.FiveMinute += new RoutedEventHandler(FiveMin_Click);
            materialItemMenu.SetTo3D += new RoutedEventHandler(MenuSetTo3DClick);
            materialItemMenu.Rotate90 += new RoutedEventHandler(MenuRotate90_Click);
            materialItemMenu.RotateMinus90 += new RoutedEventHandler(MenuRotateMinus90_Click);
            materialItemMenu.DeleteMaterial += new RoutedEventHandler(MenuDelete_Click);
            // The menu raises CheckMenuStatus with a MenuStatusArgs before it shows, which is the
            // same check the shortcut handlers run.
            materialItemMenu.CheckMenuStatus += new RoutedEventHandler(CheckMenuStatusAccordingItem);
        }

        private void UnregisterItemMenuEventHandler()
        {
            materialItemMenu.Preview -= MenuPreview_Click;
            materialItemMenu.ExtendMore -= MenuExtendMore_Click;
            materialItemMenu.CloseMore -= MenuCloseMore_Click;
            materialItemMenu.OneSecond -= OneSec_Click;
            materialItemMenu.FiveSecond -= FiveSec_Click;
            materialItemMenu.TenSecond -= TenSec_Click;
            materialItemMenu.OneMinute -= OneMin_Click;
            materialItemMenu.FiveMinute -= FiveMin_Click;
            materialItemMenu.SetTo3D -= MenuSetTo3DClick;
            materialItemMenu.Rotate90 -= MenuRotate90_Click;
            materialItemMenu.RotateMinus90 -= MenuRotateMinus90_Click;
            materialItemMenu.DeleteMaterial -= MenuDelete_Click;
            materialItemMenu.CheckMenuStatus -= CheckMenuStatusAccordingItem;
        }

        /// <summary>
        /// ContextMenu Preveiw Click Handler
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void MenuPreview_Click(object sender, RoutedEventArgs e)
        {
            // No container is passed, so PreviewMaterial looks it up from the material's position
            // in the collection.
            IMaterialAdvanceBase material = MaterialList.SelectedItem as IMaterialAdvanceBase;
            PbMaterialMgr.BindingItemsControl(this.ActiveListView);            
            PreviewMaterial(material, null);
        }

        /// <summary>
        /// Preview the specific material or preview the selected one in MaterialTray
        /// </summary>
        /// <param name="material"></param>
        /// <param name="MaterialItem"></param>
        private void PreviewMaterial(IMaterialAdvanceBase material, MaterialListViewItem MaterialItem)
        {
            // Opens the lightbox for one material. If a preview is already open, it returns at
            // once. Otherwise it turns off dropping, records the material's index, and converts
            // the item's top-left corner to window coordinates. From there it builds the rectangle
            // the lightbox grows from, centred in a 130-pixel-wide cell.
            if (null != previewWindow)
            {
                return;
            }
            this.CanDragDrop = false;
            if (null != material)
            {
                m_CurPreviewMaterialIndex = MaterialCollection.IndexOf(material);
                if (MaterialItem == null)
                {
                    // Looks up the container by the collection index, which relies on UIChildren
                    // being in the same order as MaterialCollection.
                    MaterialItem = this.MaterialList.UIChildren[m_CurPreviewMaterialIndex] as MaterialListViewItem;
                }
                //close timeline dialog
                if (IsEditState) { clickEvent(); }

                Window win = Window.GetWindow(this);

                Point point = MaterialItem.TranslatePoint(new Point(0, 0), win);
                double previewWidth = 0;
                double previewHeight = 0;

                // For animations a positive Aspect gives a fixed width of 70. With Aspect 16/9,
                // for example, the height is about 39.4, x is offset by 30, and y by (115 - 39.4)
                // / 2 + 7, which is about 44.8.
                if (material is IAnimation)
                {
                    //(3d info in title have shadow, 100) h /4* aspect
                    if (material.Aspect >= 0)
                    {
                        previewWidth = 70;
                        previewHeight = previewWidth / material.Aspect;
                    }
                    else
                    {
                        previewHeight = 75; //↓not to big for lightbox
                        previewWidth = previewHeight * material.Aspect;

                    }
                    // The previewed material is made current before the preview is created.
                    // Animations start at their StartPoint, while stills start at 0.
                    PbMaterialMgr.SetCurrentPlayMaterial(material);
                    previewWindow = PreviewControlManager.CreateMaterialPreview(((IAnimation)material).StartPoint, false, MaterialItem.IsSelected,
                        new Rect(point.X + (130 - previewWidth) / 2, point.Y + (115 - previewHeight) / 2 + 7,
                        previewWidth, previewHeight));

                }
                else
                {
                    // A still without an image gets the full 90 by 90 box. A 1600 by 1200 image
                    // gets width 90 and height 90 / 1.333, which is 67.5, placed at offsets 20 and
                    // 31.25 in the 130 by 130 cell. A 1200 by 1600 image gets height 90 and width
                    // 67.5.
                    if (material.ImageSource == null)
                    {
                        previewHeight = m_ciThumbnailMaxHeight;
                        previewWidth = m_ciThumbnailMaxWidth;
                    }
                    else if (material.ImageSource.Width >= material.ImageSource.Height)
                    {
                        previewWidth = m_ciThumbnailMaxWidth;
                        previewHeight = previewWidth / (material.ImageSource.Width / material.ImageSource.Height);
                    }
                    else
                    {
                        previewHeight = m_ciThumbnailMaxHeight;
                        previewWidth = previewHeight * (material.ImageSource.Width / material.ImageSource.Height);
                    }
                    PbMaterialMgr.SetCurrentPlayMaterial(material);
                    previewWindow = PreviewControlManager.CreateMaterialPreview(0, false, MaterialItem.IsSelected,
                        new Rect(point.X + (130 - previewWidth) / 2, point.Y + (130 - previewHeight) / 2,
                        previewWidth, previewHeight));
                }
                if (previewOpening != null)
                {
                    previewOpening(this, new RoutedEventArgs());
                }
                // The lightbox is hosted in the main frame's preview grid. The three handlers
                // attached next are removed again by RoutingReleaseLightBox when it closes.
                MainFrame.materialPreviewGrid.Children.Add(previewWindow);
                previewWindow.ClosePreviewMaterial += new MaterialPreview.PreviewMaterialCloseEventHandler(previewWindow_ClosePreviewMaterial);
                previewWindow.beforeCloseLightBox += new MaterialPreview.BeforeCloseLightBoxEventHandler(previewWindow_beforeCloseLightBox);
                previewWindow.SwitchPicEvent += new MaterialPreview.SwichPictureEventHandler(previewWindow_SwitchPicEvent);
            }
        }

        /// <summary>
        /// Copies the lightbox's check state onto the current item, then moves the index with
        /// wrap-around. With 5 items, Down from index 4 goes to 0, and Up from 0 goes to -1 and
        /// then to 4. It reports whether the new item is selected, or false when it has no
        /// container.
        /// </summary>
        void previewWindow_SwitchPicEvent(MaterialPreview.SwichPicDirect direct, bool isCurChecked, out bool isPreOrNextChecked)
        {
			MaterialListViewItem currentItem = this.MaterialList.UIChildren[m_CurPreviewMaterialIndex] as MaterialListViewItem;
			if (currentItem != null)
			{
				currentItem.IsSelected = isCurChecked;
			}
            switch (direct)
            {
                case MaterialPreview.SwichPicDirect.SwichPicUP:
                    m_CurPreviewMaterialIndex--;
                    if (m_CurPreviewMaterialIndex <= -1)
                    {
                        m_CurPreviewMaterialIndex = MaterialList.Items.Count - 1;
                    }
					MaterialListViewItem itemUP = this.MaterialList.UIChildren[m_CurPreviewMaterialIndex] as MaterialListViewItem;
					if (itemUP != null)
					{
						isPreOrNextChecked = itemUP.IsSelected;
					}
					else
					{
						isPreOrNextChecked = false;
					}
                    break;
                case MaterialPreview.SwichPicDirect.SwichPicDown:
                    m_CurPreviewMaterialIndex++;
                    if (m_CurPreviewMaterialIndex >= MaterialList.Items.Count)
                    {
                        m_CurPreviewMaterialIndex = 0;
                    }
					MaterialListViewItem itemDown = this.MaterialList.UIChildren[m_CurPreviewMaterialIndex] as MaterialListViewItem;
					if (itemDown != null)
					{
						isPreOrNextChecked = itemDown.IsSelected;
					}
					else
					{
						isPreOrNextChecked = false;
					}
                    break;
                // An unknown direction leaves the index where it is and reports false.
                default:
                    isPreOrNextChecked = false;
                    return;
            }
        }

        /// <summary>
        /// Computes the rectangle the lightbox shrinks back into, with the same geometry used when
        /// it opened. For animations, (130 - h - 15) / 2 equals (115 - h) / 2. It also writes the
        /// check state back to the current item and brings that item into view. When the item or
        /// material cannot be found, a fixed 100 by 100 rectangle at (100, 100) is used. The index
        /// is reset to -1 in every case.
        /// </summary>
        void previewWindow_beforeCloseLightBox(bool isChecked, out Rect closePoint)
        {
			MaterialListViewItem materialItem = this.MaterialList.UIChildren[m_CurPreviewMaterialIndex] as MaterialListViewItem;
			// if the item is selected displayed as selected ,unselected displayed as unselected
			if (materialItem != null)
			{
				materialItem.IsSelected = isChecked;
				ListViewItem listViewItem = ActiveListView.ItemContainerGenerator.ContainerFromItem(previewWindow.Material) as ListViewItem;
				if (listViewItem != null)
				{
					listViewItem.Focus();
					ActiveListView.ScrollIntoView(listViewItem);
				}
				// Layout is updated after scrolling, so the position read next reflects where the
				// item now sits on screen.
				this.UpdateLayout();	// special for work well in win7
				Window win = Window.GetWindow(this);
				Point point = materialItem.TranslatePoint(new Point(0, 0), win);

				double previewHeight = 0;
				double previewWidth = 0;
				IMaterialAdvanceBase selectMaterial = MaterialList.Items[m_CurPreviewMaterialIndex] as IMaterialAdvanceBase;
				if (selectMaterial != null)
				{
					if (selectMaterial is IAnimation)
					{
						//(3d info in title have shadow, 100) h /4* aspect
						if (selectMaterial.Aspect >= 0)
						{
							previewWidth = 70;
							previewHeight = previewWidth / selectMaterial.Aspect;
						}
						else
						{
							previewHeight = 75; //↓not to big for lightbox
							previewWidth = previewHeight * selectMaterial.Aspect;
						}
						closePoint = new Rect(point.X + (130 - previewWidth) / 2, point.Y + (130 - previewHeight - 15) / 2 + 7,
							previewWidth, previewHeight);
						m_CurPreviewMaterialIndex = -1;
						return;
					}
					else
					{
						if (selectMaterial.ImageSource == null)
						{
							previewHeight = m_ciThumbnailMaxHeight;
							previewWidth = m_ciThumbnailMaxWidth;
						}
						else if (selectMaterial.ImageSource.Width >= selectMaterial.ImageSource.Height)
						{
							previewWidth = m_ciThumbnailMaxWidth;
							previewHeight = previewWidth / (selectMaterial.ImageSource.Width / selectMaterial.ImageSource.Height);
						}
						else
						{
							previewHeight = m_ciThumbnailMaxHeight;
							previewWidth = previewHeight * (selectMaterial.ImageSource.Width / selectMaterial.ImageSource.Height);
						}
						closePoint = new Rect(point.X + (130 - previewWidth) / 2, point.Y + (130 - previewHeight) / 2,
							previewWidth, previewHeight);
						m_CurPreviewMaterialIndex = -1;
						return;
					}
				}
			}
            closePoint = new Rect(100, 100, 100, 100);
            m_CurPreviewMaterialIndex = -1;
        }

        /// <summary>
        /// extend more button click handler, extend selected items
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void MenuExtendMore_Click(object sender, RoutedEventArgs e)
        {
            // Expands a copy of the selection, so the expansion cannot change the list being
            // walked. It then sends one more message after the ExpandOne message from ExtendMore,
            // with the menu as sender.
            ExtendMore(new ArrayList(ActiveListView.SelectedItems));
            MessagerManager.MaterialExpandChanged(sender, MaterialExpandChangedType.CloseoneExpandone);
        }

        /// <summary>
        /// close more button click handler, close selected items
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void MenuCloseMore_Click(object sender, RoutedEventArgs e)
        {
            // Collapses a copy of the selection and sends the same extra message as expand-more.
            CloseMore(new ArrayList(ActiveListView.SelectedItems));
            MessagerManager.MaterialExpandChanged(sender, MaterialExpandChangedType.CloseoneExpandone);
        }

        /// <summary>
        /// One Second click event handler
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OneSec_Click(object sender, RoutedEventArgs e)
        {
            // The interval is given in milliseconds, so 1000 means one second.
            PbMaterialMgr.SetExtendInternal(ONE_THOUSAND);
        }

        /// <summary>
        /// Five second click event handler
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void FiveSec_Click(object sender, RoutedEventArgs e)
        {
            PbMaterialMgr.SetExtendInternal((FIVE * ONE_THOUSAND));
        }

        /// <summary>
        /// 10 second click event handler
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void TenSec_Click(object sender, RoutedEventArgs e)
        {
            PbMaterialMgr.SetExtendInternal((TEN * ONE_THOUSAND));
        }

        /// <summary>
        /// One minute click event handler
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OneMin_Click(object sender, RoutedEventArgs e)
        {
            PbMaterialMgr.SetExtendInternal((SIXTY * ONE_THOUSAND));
        }

        /// <summary>
        /// Five minute click event handler
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void FiveMin_Click(object sender, RoutedEventArgs e)
        {
            // 300 × 1000 = 300000 ms, which is five minutes.
            PbMaterialMgr.SetExtendInternal((THREE_HUNDRED * ONE_THOUSAND));
        }

        /// <summary>
        /// set to 3D logic according menustatus, ADD for fix the bug when set picture from 3d to 2d, the thumb not flip correct
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void MenuSetTo3DClick(object sender, RoutedEventArgs e)
        {
            // if the background is changing, not do these methods
            if (materialList.Count > 0)
            {
                // While a thumbnail rebuild is still pending, the request is ignored, so two
                // rebuild tasks never overlap.
                return;
            }
            MenuStatusArgs menuStatus = new MenuStatusArgs();
            CheckMenuStatusAccordingItem(this, menuStatus);
            // The new state is the opposite of the check mark computed for the current selection.
            bool setTo3D = !menuStatus.SetTo3DChecked;
            if (ActiveListView.SelectedItems.Count <= 0)
            {
                return;
            }
            IAnimation selectedAnimation = null;
            IStillPicture selectedPic = null;
            // actually animation will not trigger
            for (int i = 0; i < ActiveListView.SelectedItems.Count; i++)
            {
                selectedAnimation = ActiveListView.SelectedItems[i] as IAnimation;
                //animation
                if (selectedAnimation != null
                    && selectedAnimation.AnimationExtendType == AnimationExtendType.Header)
                {
                    // An expanded header is flipped together with the following entries,
                    // ExpandedCount of them counted from the header itself. This relies on an
                    // animation's frames sitting right after their header in the list.
                    if (selectedAnimation.IsExtend)
                    {
                        int index = MaterialList.Items.IndexOf(selectedAnimation);
                        // revert all the process
                        for (int j = 0; j < selectedAnimation.ExpandedCount; j++)
                        {
                            PbMaterialMgr.SetTo3DLogic(MaterialList.Items[index + j] as IMaterial, setTo3D);
                            materialList.Add(MaterialList.Items[index + j]);
                        }
                    }
                    else
                    {
                        PbMaterialMgr.SetTo3DLogic(selectedAnimation, setTo3D);
                        materialList.Add(selectedAnimation);
                    }
                }
                //pic only trigger when original3d is false
                else if (selectedAnimation == null
                    || selectedAnimation.AnimationExtendType != AnimationExtendType.Extend)
                {
                    selectedPic = ActiveListView.SelectedItems[i] as IStillPicture;
                    if (selectedPic == null || StillOrientationEnum.Landscape == selectedPic.Orientation)
                    {
                        PbMaterialMgr.SetTo3DLogic(ActiveListView.SelectedItems[i] as IMaterial, setTo3D);
                        materialList.Add(ActiveListView.SelectedItems[i]);
                    }
                }
      
            }

            // move changing thumb process here
            CreateChangeThumbnailTask();
        }

        // change the thumbnails of all collected materials in one task
        private void CreateChangeThumbnailTask()
        {
            // Creates one higher-priority task for all collected materials. The list is copied
            // into the task with AddRange, so clearing materialList afterwards does not affect it.
            if (materialList.Count > 0)
            {
                changeThumbnailTask = new AttachImageTaskCommand();
                changeThumbnailTask.Priority = TaskPriority.Higher;
                changeThumbnailTask.TaskWorking += changeThumbnailTask_TaskWorking;
                changeThumbnailTask.TaskWorkEnded += changeThumbnailTask_TaskWorkEnded;
                changeThumbnailTask.AttachImageMaterialList.AddRange(materialList);
                ThreadTaskManager.Instance.AddCommand(changeThumbnailTask);
            }
        }

        /// <summary>
        /// Emptying the pending list here is what allows rotate and 3D requests again.
        /// </summary>
        void changeThumbnailTask_TaskWorkEnded(object sender, TaskWorkEndedEventArgs e)
        {
            materialList.Clear();
            changeThumbnailTask = null;
        }

        /// <summary>
        /// Marshals to the UI thread when a material is present. The thumbnail is updated only if
        /// the material is still in the collection, so a material deleted while the task ran is
        /// left alone.
        /// </summary>
        void changeThumbnailTask_TaskWorking(object sender, TaskWorkingEventArgs e)
        {
            AttachImageTaskWorkingEventArgs attachImageTaskWorkingEventArgs = (AttachImageTaskWorkingEventArgs)e;

            if (attachImageTaskWorkingEventArgs.Material!=null)
            {
                if (!this.Dispatcher.CheckAccess())
                {
                    this.Dispatcher.Invoke(DispatcherPriority.Send, new TaskWorkingEventHandler(changeThumbnailTask_TaskWorking), sender, e);
                    return;
                }
            }
            if (PbMaterialMgr.GetMaterialCollection().IndexOf((IMaterialAdvanceBase)attachImageTaskWorkingEventArgs.Material) >= 0)
            {
                attachImageTaskWorkingEventArgs.Material.ThumbnailImage = attachImageTaskWorkingEventArgs.ImageSource;
            }
        }

        /// <summary>
        /// 90 degree clockwise click handler
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void MenuRotate90_Click(object sender, RoutedEventArgs e)
        {
            // if the background is changing, not do these methods
            if (materialList.Count > 0)
            {
                return;
            }

            // Only 2D still pictures with a Normal 3D structure are rotated. Each one is also
            // queued for a thumbnail rebuild.
            for (int i = 0; i < this.MaterialList.SelectedItems.Count; i++)
            {
                IStillPicture pic = this.MaterialList.SelectedItems[i] as IStillPicture;
                if (pic != null && !pic.IsOriginal3D && pic.TreeDFrameStructure == TreeDStructureInfoEnum.Normal)
                {
                    PbMaterialMgr.TurnLeft(pic);       
                    materialList.Add(pic);
                }
            }
            // moved it here to create task once
            CreateChangeThumbnailTask();

			// The project is marked as changed whenever anything was selected, even if no selected
			// item could be rotated.
			if (this.MaterialList.SelectedItems.Count > 0)
			{
				PbProjectMgr.SetProjectChanged(WindowHandleGetter.GetWindowHandle(Application.Current.MainWindow));
			}
        }

        /// <summary>
        /// 90 degree counter-clockwise click handler
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void MenuRotateMinus90_Click(object sender, RoutedEventArgs e)
        {
            // if the background is changing, not do these methods
            if (materialList.Count > 0)
            {
                return;
            }

            for (int i = 0; i < this.MaterialList.SelectedItems.Count; i++)
            {
                IStillPicture pic = this.MaterialList.SelectedItems[i] as IStillPicture;
                if (pic != null && !pic.IsOriginal3D && pic.TreeDFrameStructure == TreeDStructureInfoEnum.Normal)
                {
                        PbMaterialMgr.TrunRight(pic);
                    materialList.Add(pic);
                }
            }
            // moved it here to create task once
            CreateChangeThumbnailTask();

			if (this.MaterialList.SelectedItems.Count > 0)
			{
				PbProjectMgr.SetProjectChanged(WindowHandleGetter.GetWindowHandle(Application.Current.MainWindow));
			}
        }

        /// <summary>
        /// delete material click hander
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void MenuDelete_Click(object sender, RoutedEventArgs e)
        {
            // Collects the deletable items first, because removing materials changes SelectedItems
            // while it is being walked. Expanded frames are left out and are never deleted
            // directly. The delete message and the project-changed flag are sent only when
            // something was removed.
            if (0 < MaterialList.SelectedItems.Count)
            {
                Collection<object> deleteList = new Collection<object>();
                for (int i = 0; i < MaterialList.SelectedItems.Count; i++)
                {
                    IAnimation animation = MaterialList.SelectedItems[i] as IAnimation;
                    // extended animation items can not be deleted
                    if ((animation == null || animation.AnimationExtendType != AnimationExtendType.Extend) )
                    {
                        deleteList.Add(MaterialList.SelectedItems[i]);
                    }
                }
                foreach (object material in deleteList)
                {
                    MaterialAdvanceBase ma = material as MaterialAdvanceBase;
                    PbMaterialMgr.RemoveMaterial(ma);
                }
                if (deleteList != null && deleteList.Count > 0)
                {
                    MessagerManager.MaterialExpandChanged(this, MaterialExpandChangedType.Delete);
					PbProjectMgr.SetProjectChanged(WindowHandleGetter.GetWindowHandle(Application.Current.MainWindow));
                }
            }

			// record the delete event
			PbFacadeManager.CreateHelperFacde().SubmitEventEntry(28);
        }

        /// <summary>
        /// judge which menu item can show, irrelevant with trigger menu items or not
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void CheckMenuStatusAccordingItem(object sender, RoutedEventArgs e)
        {
            // Fills the MenuStatusArgs passed in by the menu or a shortcut; other argument types
            // are ignored. Most flags are only ever set to true here, while the rotate and 3D
            // helpers set their flags in both directions.
            MenuStatusArgs menuStatus = e as MenuStatusArgs;
            if (menuStatus != null)
            {
                // if only one item under selected, the preview is enable
                if (MaterialList.SelectedItems.Count == 1)
                {
                    menuStatus.PreviewEnable = true;
                }
                // set the bool
                if (HasImageItemSelected())
                {
                    IsRotateMenuEnable(ref menuStatus);
                }
                // if has unexpanded animation
                if (HasUnExpandedVideo())
                {
                    menuStatus.ExtendMoreMenuEnable = true;
                }
                // if has expanded animation
                if (HasExpandedVideo())
                {
                    menuStatus.CloseMoreMenuEnable = true;
                }

				// if not any expanded video, exset this item
				if (HasUnExpandedVideo())
				{
					menuStatus.MenuExtendShowEnable = true;
				}

				// forbid delete extended animation
				if (DeleteMenuEnable())
				{
					menuStatus.DeleteMaterialEnable = true;
				}

                // set the menu check status according to the selecte items or the target item
                IsSetTo3DMenuEnable(ref menuStatus);
            }
        }

        /// <summary>
        /// if has unexpanded animation
        /// </summary>
        /// <returns></returns>
        private bool HasUnExpandedVideo()
        {
            // Returns true at the first selected animation header that is not expanded.
            bool flag = false;
            for (int i = 0; i < MaterialList.SelectedItems.Count; i++)
            {
                IAnimation animation = MaterialList.SelectedItems[i] as IAnimation;
                if (animation != null && !animation.IsExtend && animation.AnimationExtendType == AnimationExtendType.Header)
                {
                    flag = true;
                    break;
                }
            }
            return flag;
        }

        /// <summary>
        /// if has expanded video
        /// </summary>
        /// <returns></returns>
        private bool HasExpandedVideo()
        {
            // Walks the selection in order. Frames and expanded headers set the result to true,
            // non-animations are skipped, and the first collapsed header ends the scan. So
            // [expanded header, collapsed header] gives true, while [collapsed header, expanded
            // header] gives false.
            bool flag = false;
            for (int i = 0; i < MaterialList.SelectedItems.Count; i++)
            {
                IAnimation animation = MaterialList.SelectedItems[i] as IAnimation;
                if (animation != null)
                {
                    if (animation.AnimationExtendType == AnimationExtendType.Extend || (animation.AnimationExtendType == AnimationExtendType.Header &&
                        animation.IsExtend))
                    {
                        flag = true;
                    }

                    else
                    {
                        break;
                    }
                }
            }
            return flag;
        }

        /// <summary>
        /// list to see if image are selected or not
        /// </summary>
        /// <returns></returns>
        private bool HasImageItemSelected()
        {
            // True as soon as any selected item is a still picture.
            bool flag = false;
            for (int i = 0; i < MaterialList.SelectedItems.Count; i++)
            {
                IStillPicture stillPicture = MaterialList.SelectedItems[i] as IStillPicture;
                if (stillPicture != null)
                {
                    flag = true;
                    break;
                }
            }
            return flag;
        }

		// forbid delete extended animation
        private bool DeleteMenuEnable()
        {
            // True when the selection holds a still picture or an animation header. A selection
            // made only of expanded frames gives false.
            bool flag = false;
            for (int i = 0; i < MaterialList.SelectedItems.Count; i++)
            {
                IMaterialAdvanceBase material = MaterialList.SelectedItems[i] as IMaterialAdvanceBase;
                if (material is IStillPicture)
                {
                    flag = true;
                    break;
                }
                IAnimation animation = material as IAnimation;
                if (animation != null && animation.AnimationExtendType == AnimationExtendType.Header)
                {
                    flag = true;
                    break;
                }
            }
            return flag;
        }

		/// <summary>
		/// set to 3D index
		/// </summary>
		/// <param name="menuStatus"></param>
		private void IsSetTo3DMenuEnable(ref MenuStatusArgs menuStatus)
		{
			// An empty selection leaves both 3D flags untouched. Items that were 3D from the start
			// add nothing to the result, and a selected item that is not a material ends the scan.
			if (ActiveListView.SelectedItems.Count <= 0)
			{
				return;
			}
			bool needFlipBack2D = true;
			// initial can flip back true
			bool needFlipTo3D = true;
			// initial can flip to 3d true
			for (int i = 0; i < ActiveListView.SelectedItems.Count; i++)
			{
				IMaterialAdvanceBase materialAdvanceBase = ActiveListView.SelectedItems[i] as IMaterialAdvanceBase;
				if (materialAdvanceBase == null)
				{
					break;
				}

                if (!materialAdvanceBase.IsOriginal3D)
                {
                    //decide background is flipped back to 2D
                    if (materialAdvanceBase is IAnimation && (materialAdvanceBase as IAnimation).AnimationExtendType == AnimationExtendType.Header
                        || materialAdvanceBase is IStillPicture && StillOrientationEnum.Landscape == materialAdvanceBase.Orientation)
                    {
                        // A 2D animation header or landscape still means the selection can be
                        // switched, which enables the menu item.
                        needFlipBack2D = false;
                    }
                    if (materialAdvanceBase.TreeDFrameStructure == TreeDStructureInfoEnum.Normal)
                    {
                        if (MaterialType.Still == materialAdvanceBase.Type && StillOrientationEnum.Landscape == materialAdvanceBase.Orientation)
                        {
                            needFlipTo3D = false;
                        }
                        else if (MaterialType.Animation == materialAdvanceBase.Type)
                        {
                            needFlipTo3D = false;
                        }
                    }
                }
			}
			// For example, one 2D landscape still with a Normal structure gives enabled and
			// unchecked, so a click flips it to 3D. The same still with another structure stays
			// checked, so a click flips it back. A selection of only original-3D items disables
			// the item.
			if (needFlipBack2D)
			{
				menuStatus.SetTo3DEnable = false;
			}
			else
			{
				menuStatus.SetTo3DEnable = true;
			}
			if (!needFlipBack2D
				&& needFlipTo3D)
			{
				menuStatus.SetTo3DChecked = true;
			}
			else
			{
				menuStatus.SetTo3DChecked = false;
				// let user know he can flip it back to 2d with clicking
			}
		}

		// remove repeat filename in materiallist
		private MaterialArrayList SiftFilePath(MaterialArrayList files)
		{
			// Keeps only the paths that are not in the tray yet. For [a, b, c] with b already
			// present, it returns [a, c] and shows one message. Two equal paths in the same list
			// both pass, because only the tray is checked. Each entry must be a string.
			bool warningFlag = false;
			MaterialArrayList newFilesList = new MaterialArrayList();
			foreach (string fileName in files)
			{
				if (!MaterialCollection.CheckMaterialExist(fileName))
				{
					newFilesList.Add(fileName);
				}
				else
				{
					warningFlag = true;
				}
			}
			// Dropping is turned off while the message box is up and turned on again after, but
			// only if it was on to begin with.
			if (warningFlag && CanDragDrop)
			{
				CanDragDrop = false;
				PbMessageBox.ShowAllMaterialInTrayInfo(Application.Current.MainWindow as IMessageBoxParent);
				CanDragDrop = true;
			}
			return newFilesList;
		}

        /// <summary>
        /// judge menu can checked or not
        /// </summary>
        private void CheckMenu()
        {
            // Expand-all needs at least one animation that is not expanded. With 3 animations and
            // 1 expanded it is enabled. Close-all needs any expanded animation.
            if (MaterialCollection.AnimationCount > 0 && MaterialCollection.AnimationCount > MaterialCollection.ExpandAnimationCount)
            {
                menuExtendAll.IsEnabled = true;
            }
            else
            {
                menuExtendAll.IsEnabled = false;
            }
            if (MaterialCollection.ExpandAnimationCount > 0)
            {
                menuCloseAll.IsEnabled = true;
            }
            else
            {
                menuCloseAll.IsEnabled = false;
            }
        }

        /// <summary>
        /// add file into materialtray
        /// </summary>
        /// <param name="fileNames"></param>
        /// <param name="isExchange"></param>
        private void ExcuteAddMaterial(MaterialArrayList fileNames, bool isExchange)
        {
            // Adds only new paths and returns when there are none. If the progress window is
            // already open, the files are appended to it; otherwise a modal window is opened,
            // owned by the main window.
            MaterialArrayList newFileLst= SiftFilePath(fileNames);
            if (newFileLst.Count <= 0)
            {
                return;
            }
			if (m_ProgressWin != null)
			{
				m_ProgressWin.AddMaterial(newFileLst);
            }
			else
			{
				WindowInteropHelper winHelper = new WindowInteropHelper(Application.Current.MainWindow);
                m_ProgressWin = new AddMaterialProgress(newFileLst, winHelper.Handle, this);
				m_ProgressWin.ErrorExisted += Progress_ErrorExisted;
				m_ProgressWin.Owner = Application.Current.MainWindow;
				m_ProgressWin.WindowStartupLocation = WindowStartupLocation.CenterOwner;
				this.CanDragDrop = false;
				// ShowDialog blocks here but still dispatches events. The append branch above is
				// therefore reached only by adds that arrive while this dialog is open.
				m_ProgressWin.ShowDialog();
				this.CanDragDrop = true;
				m_ProgressWin.ErrorExisted -= Progress_ErrorExisted;
				m_ProgressWin.Dispose();
				m_ProgressWin.Owner = null;
				m_ProgressWin = null;
				// Cleanup runs in reverse order, and listeners are told materials were added once
				// the dialog has closed.
				MessagerManager.MaterialExpandChanged(this, MaterialExpandChangedType.AddMaterial);
			}
        }

		public void ShowAddMaterialProgress(MaterialArrayList fileNames)
		{
			ExcuteAddMaterial(fileNames, false);
		}

		#region methods for select default material in tray
		/// <summary>
		/// Selects and focuses the last item, then asks the engine for images for every still
		/// picture that has no image yet.
		/// </summary>
		private void SetFirstItemSelected(object sender, EventArgs args)
		{
			if (MaterialList.Items != null && MaterialList.Items.Count > 0)
			{
				MaterialList.SelectedIndex = MaterialList.Items.Count - 1;
				ListViewItem item = ActiveListView.ItemContainerGenerator.ContainerFromItem(MaterialList.Items[(MaterialList.Items.Count - 1)]) as ListViewItem;
				item.IsSelected = true;
				item.Focus();
			}

			EngineFacade facade = PbFacadeManager.CreateFacade();
			foreach (IMaterialAdvanceBase advance in MaterialCollection)
			{
				if (advance.ImageSource == null)
				{
					IStillPicture pic = advance as IStillPicture;
					if (pic != null)
					{
						facade.ObtainImage(pic.Material, 0);
					}
				}
			}
		}

		/// <summary>
		/// Select the first item in MaterialList
		/// </summary>
		public void SetDefaultItem()
		{
			// Selects the first item, but only when the tray has items and nothing is selected
			// yet.
			if (MaterialList.Items != null && MaterialList.Items.Count > 0 && MaterialList.SelectedItems.Count == 0)
			{
				MaterialList.SelectedIndex = 0;
				ListViewItem listViewItem = ActiveListView.ItemContainerGenerator.ContainerFromItem(MaterialList.Items[0]) as ListViewItem;
				if (listViewItem != null)
				{
					listViewItem.IsSelected = true;
				}
			}
		}
		#endregion

        /// <summary>
        /// MaterialTray PreviewMouseLeftbuttondown handler according to the interface
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnPreviewMouseDown(object sender, MouseEventArgs e)
        {
            // Only presses on the items panel start a rubber-band selection. The start point is
            // taken relative to that panel, and focus moves to it.
            Panel panel = null;
            if (sender is Panel)
            {
                panel = sender as Panel;
                adorner.SetStartPoint(e.GetPosition(panel));
                adorner.SetScrollBar(this.MaterialList.InnerScroll);
                panel.Focus();
            }
        }

        /// <summary>
        /// wrapPanel loading end handler
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnItemContainerLoaded(object sender, EventArgs e)
        {
            // Creates the selection adorner over the items panel and adds it to the adorner layer
            // when one is found. Its rectangle stays hidden until a selection starts.
            Panel panel = sender as Panel;
            AdornerLayer adornerLayer = AdornerLayer.GetAdornerLayer(panel);
            adorner = new ListViewAdorner(panel);
            adorner.IsHitTestVisible = true;
            if (adornerLayer != null)
            {
                adornerLayer.Add(adorner);
            }
            adorner.Rectangle.Visibility = Visibility.Hidden;

        }

        /// <summary>
        /// mousedown handler, depict the rectangle begin point
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // The adorner captures the mouse, so the rubber band keeps tracking when the pointer
            // leaves the panel.
            adorner.CaptureMouse();
            adorner.StartSelection();
        }

        /// <summary>
        /// release the drag item when the drag leaves the tray
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnDragLeaveTray(object sender, DragEventArgs e)
        {
            // Clears the drag preview set up during DragOver once the drag leaves the tray.
            MaterialList.ReleaseDragItem();
        }

        /// <summary>
        /// release the drag item when dropped on the tray
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnDropTray(object sender, DragEventArgs e)
        {
            // Clears the drag preview set up during DragOver once the item is dropped on the tray.
            MaterialList.ReleaseDragItem();
        }

		/// <summary>
		/// clear register events input by company
		/// </summary>
		public void UnIntialize()
		{
            // Reverses the constructor's registrations, calls Dispose and clears the published
            // reference. It must be called before the control is discarded, or the manager and
            // messaging services keep pointing at it.
            PbMaterialMgr.UnRegisteExtendIntervalChanged(OnExtendIntervalChanged);

            MessagerManager.UnRegisteMessager(this);
            UnregisterItemMenuEventHandler();

            MaterialList.ContainerItemMouseDoubleClicked -= MaterialList_ContainerItemMouseDoubleClicked;
            // A new delegate for the same method and target compares equal, so it removes the
            // handler added in the constructor.
            MaterialList.ContainerItemLoaded -= new RoutedEventHandler(MaterialList_ContainerItemLoaded);

			this.Dispose();
			PbSourceMgr.MeterialArea = null;
		}

        #endregion

		#region	IMultiSelectorAreaUI Methods

		/// <summary>
		/// Find Material Item With Material List
		/// </summary>
		/// <param name="materialList"></param>
		/// <returns></returns>
		public IMaterialAdvanceBase FindMaterialItem(MaterialArrayList materialList)
		{
			// Only the first path in the list is looked up.
			return MaterialCollection.FindMaterial((materialList[0] as string));
		}


		#endregion

		#region	IMultiSelectorAreaUI Events

		/// <summary>
		/// material container selected item changed handler
		/// </summary>
		public void OnMaterialSelectedChanged()
		{
		}

		#endregion

		#region	INotifyPropertyChanged Members
		public event PropertyChangedEventHandler PropertyChanged;

		private void OnPropertyChanged(string propertyName)
		{
			if (PropertyChanged != null)
			{
				PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
			}
		}

		#endregion

		#region	IMaterialSelectChangeMessager Members

		public void OnMaterialExpandChanged(object sender, MessageEventArgs e)
		{
			// Any expand or material change refreshes the expand-all and close-all items.
			this.CheckMenu();
		}

		public void OnMaterialChanged(object sender, MessageEventArgs e)
		{
			this.CheckMenu();
		}

		#endregion

		#region IDisposable Members

		/// <summary>
		/// Resource Clear Method ,Including static resource
		/// </summary>
		public void Dispose()
		{
			// Unbinds the list and clears the static templates and styles. Because these are
			// shared, other instances' static getters return null afterwards too.
			PbMaterialMgr.BindingItemsControl(null);
			this.MaterialList.ItemsSource = null;
			stillPictureTemplate = null;
			animationTemplate = null;
			animationExtendTemplate = null;
			stillPictureStyle = null;
			stillPictureStyleEdit = null;
			animationHeaderStyle = null;
			animationHeaderStyleEdit = null;
			animationExpandedStyle = null;
			animationExpandedStyleEdit = null;
			pictureTemplate = null;
			pictureTurnedTemplate = null;
		}
		#endregion

		#region	Contextmenu Methods

		private void OnDeleteClick(object sender, RoutedEventArgs e)
		{
			// Goes through the same path as the context-menu delete.
			MenuDelete_Click(sender, e);
		}

		// delete all material trun materialarea mouseleave in new ui
		private void OnDeleteAllClick(object sender, RoutedEventArgs e)
		{
			// Removes every material through the manager, with no confirmation in this control.
			PbMaterialMgr.RemoveClearMaterial();
		}

		#endregion

		#region	MaterialList Methods

		/// <summary>
		/// materiallist moved to last once updatetarget triggered, for some reason the wrappanel vertical scroll didn't stay at the bottom
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void OnMaterialListSourceUpdate(object sender, DataTransferEventArgs e)
		{
			// Runs on each binding target update and scrolls to the last item, just like the
			// collection change handler.
			MaterialList.Items.MoveCurrentToLast();
			MaterialList.ScrollIntoView(MaterialList.Items.CurrentItem);
		}

        #endregion
        #region show commonkey menu command

        /// <summary>
        /// Clears every command and input binding on the root element, not only those this tray
        /// added.
        /// </summary>
        public void Unregistshortkey(object sender, RoutedEventArgs e)
        {
            if (m_rootElement != null)
            {
                m_rootElement.CommandBindings.Clear();
                m_rootElement.InputBindings.Clear();
            }
        }
        #endregion

        private void OnSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Stops selection changes of the material list from bubbling further. Selection
            // changes from other sources continue.
            if (e.OriginalSource is MaterialListView)
            {
                e.Handled = true;
            }
        }


        private void OnAddMaterialBtnClick(object sender, RoutedEventArgs e)
        {
            // Shortcuts are removed while the add dialog is open, so keys like Delete do not act
            // on the tray behind it.
            this.Unregistshortkey(null, null);

            clickEvent();
            Window win = Window.GetWindow(this);
            win.PointToScreen(new Point(0, 0));

            // The dialog's AddMaterial adds the chosen files and forgets the dialog. The folder
            // view's AddMaterial adds files and leaves the dialog open.
            this.m_AddMaterialDlg = new AddMaterialDlg();
            this.m_AddMaterialDlg.AddMaterial += OnAddMaterial;
            this.m_AddMaterialDlg.FolderArea.FolderView.AddMaterial += OnAddOneMaterial;
            MainFrame.materialPreviewGrid.Children.Add(m_AddMaterialDlg);
            this.DoFadeINGrid();

            this.m_AddMaterialDlg.CloseAddDlgEvent += OnCloseAddDlgEvent;
        }

        void DoFadeINGrid()
        {
            // Fades the dialog grid from transparent to opaque over 500 ms.
            DoubleAnimation da = new DoubleAnimation();
            da.Duration = new Duration(TimeSpan.FromMilliseconds(500));
            da.From = 0;
            da.To = 1;
            this.m_AddMaterialDlg.MaterialDlgGrid.BeginAnimation(UIElement.OpacityProperty, da);
        }

        /// <summary>
        /// Raises closeEvent and clears the bindings before registering them again, so the
        /// shortcuts are not bound twice.
        /// </summary>
        void OnCloseAddDlgEvent()
        {
            closeEvent();
            // The tray's shortcuts, removed while the dialog was open, come back.
            this.Unregistshortkey(null, null);
            this.OnIsShortKeyabledChanged();
            // The field may already be null if OnAddMaterial has run.
            if (m_AddMaterialDlg != null)
            {
                this.m_AddMaterialDlg.CloseAddDlgEvent -= OnCloseAddDlgEvent;
                m_AddMaterialDlg = null;
            }
        }

        /// <summary>
        /// The parameter hides the MaterialList element, so inside this method the name means the
        /// file list. An empty or null list adds nothing, but the dialog is still detached.
        /// </summary>
        private void OnAddMaterial(MaterialArrayList MaterialList)
        {
            if (MaterialList != null && MaterialList.Count > 0)
            {
                ShowAddMaterialProgress(MaterialList);
            }

            if (this.m_AddMaterialDlg != null)
            {
                this.m_AddMaterialDlg.AddMaterial -= OnAddMaterial;
                m_AddMaterialDlg = null;
            }
        }

        /// <summary>
        /// Adds the files without detaching the dialog, so further picks can follow.
        /// </summary>
        private void OnAddOneMaterial(MaterialArrayList MaterialList)
        {
            if (MaterialList != null && MaterialList.Count > 0)
            {
                ShowAddMaterialProgress(MaterialList);
            }
        }

		// if it is in edit dialog, turn on touch event
		private void OnTouchDown(object sender, TouchEventArgs e)
		{
			// In timeline mode, records when and where the touch started and clears the move flag.
			// It then selects the item under the finger, without marking the event handled, so
			// other elements still receive it.
			if (isInTimeLineDialog)
			{
				m_touchStartTime = DateTime.Now;
				m_touchStartPoint = e.GetTouchPoint(MaterialList);
				m_touchMoveStarted = false;
				/* Don't handle the event to allow other element to get this event */
				// If Selected Item Changed Event triggered,RoutedEvent TouchDown maybe lost.
				// so every touch down ,even lists selectiem not changed, force to change the select item
				// make sure when selecteditem not changed ,TOUCHDOWN will always triggered
				HitTestResult hitResult = VisualTreeHelper.HitTest(MaterialList, e.GetTouchPoint(MaterialList).Position);
				if (null != hitResult)
				{
					ListViewItem item = PbCore.PbVisualTreeHelp.FinVisualParent<ListViewItem>(hitResult.VisualHit);
					if (null != item)
					{
						MaterialList.SelectedItem = item.DataContext;
					}
				}
			}
		}

		private void OnTouchMove(object sender, TouchEventArgs e)
		{
			// Further moves are swallowed once a move has already been decided, outside timeline
			// mode, or when there is no start point.
			if (this.m_touchMoveStarted ||
				   !isInTimeLineDialog ||
				   m_touchStartPoint == null)
			{
				e.Handled = true;
				return;
			}

			TouchPoint touchPoint = e.GetTouchPoint(MaterialList);

			// A move counts once either axis passes 8 pixels. Moving from (10, 10) to (15, 19),
			// for example, triggers on Y. From then on, the rest of that touch is swallowed.
			if (Math.Abs(touchPoint.Position.X - m_touchStartPoint.Position.X) > 8 ||
			   Math.Abs(touchPoint.Position.Y - m_touchStartPoint.Position.Y) > 8)
			{
				m_touchMoveStarted = true;
				
				// A drag starts only if the finger rested more than 100 ms and did not start on a
				// thumb. There must also be exactly one selected item, and it must have been
				// clicked, so a quick swipe does not drag.
				if (DateTime.Now - m_touchStartTime > TimeSpan.FromMilliseconds(100) && 
							!(e.OriginalSource is Thumb) &&
							0 <= MaterialList.SelectedIndex &&
							1 == MaterialList.SelectedItems.Count &&
							MaterialList.IsItemClicked)
				{
					ActiveListView.PrepareDragItem = true;
					IMaterialAdvanceBase material = (IMaterialAdvanceBase)MaterialList.SelectedItem;
					MaterialList.IsItemClicked = false;
					try
					{
						e.TouchDevice.Capture(MaterialList);
						MaterialList.ReleaseTouchCapture(e.TouchDevice);

						DragDrop.DoDragDrop(MaterialList, material, DragDropEffects.All);
					}
					catch (Exception)
					{
					}
				}
			}
		}
    }
}
