/*
 * Lists a folder's pictures and animations in a thumbnail list view and handles everything the
 * user can do with them. That covers preview, drag out, extending an animation into frame items,
 * rotation, the 2D/3D switch, deletion and loading a folder's files through a progress window. The
 * constructor registers the control with PbMaterialMgr and MessagerManager and binds the list.
 * UnIntialize undoes those registrations and then calls Dispose. Menu events go to the Menu*_Click
 * handlers; keyboard paths first ask CheckMenuStatusAccordingItem whether an action is enabled.
 * Background thumbnail work goes through ThreadTaskManager and is marshalled back to the
 * dispatcher. The shared materialList refuses a new rotation or 3D change until the previous
 * thumbnail task ends.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;
using System.Collections;
using System.Windows.Data;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Shapes;
using System.Threading;
using Sony.PELVOVAN.VMC.FrameUI;
using PbAreas;
using PbControls;
using PbCore;
using Poolbar.EngineFacade;
using PreviewControls;
using System.Windows.Markup;
using Poolbar.DataSource.ProjectData;
using System.Windows.Interop;
namespace Briradex.PoolBar.Area.Material
{
    public partial class FolderView : UserControl, IMaterialTrayUI, INotifyPropertyChanged, IMaterialExpandChangedMessager, IMaterialSelectChangeMessager, IMessager
    {
        /// <summary>
        /// Shared by every item container: MaterialList_ContainerItemLoaded assigns it as each
        /// container's ContextMenu, and RegisterItemMenuEventHandler wires its ForContent and
        /// ForPreview events.
        /// </summary>
        private  FolderMaterialContextMenu folderMaterialContextMenu;//view  
        /// <summary>
        /// Set by DecideMenu to the container whose context menu is opening. MenuPreview_Click
        /// reads it to pick the material to preview. Addition_Click resets it to null when it
        /// finishes.
        /// </summary>
        private MaterialListViewItem RightBtnSelectedItem;
        /// <summary>
        /// Filled lazily by the MaterialCollection getter and reused afterwards.
        /// </summary>
        private MaterialAdvanceCollection materialAdvanceCollection;

        #region variable of material interact
        /// <summary>
        /// Both are rebuilt from the drag data on every DragOver event, so they only describe the
        /// drag currently over the list.
        /// </summary>
        private IDragDropFileCollector fileCollector;
        private DragDropFileCollectorBuilder collectorBuilder;
        /// <summary>
        /// True while a preview is open or SiftFilePath's message box is up. OnMaterialListDragOver
        /// ignores drags while it is set.
        /// </summary>
        private bool hasModelDlgShow = false;
        /// <summary>
        /// Materials whose thumbnails must be rebuilt after a rotation or 3D change. While it is
        /// non-empty, MenuSetTo3DClick and both rotate handlers return at once.
        /// changeThumbnailTask_TaskWorkEnded empties it, which allows the next such action.
        /// </summary>
        private System.Collections.ArrayList materialList = new ArrayList();

        /// <summary>
        /// is right now in TImeLineDialog
        /// </summary>
        private bool isInTimeLineDialog;
        /// <summary>
        /// Backing field for IsSelectionEmpty. It is set from AnyitemSelectedChange and from
        /// AddMaterialInCurrentDir when a folder yields no files.
        /// </summary>
        private bool isSelectionEmpty;

        /// <summary>
        /// Its events are wired in RegisterItemMenuEventHandler. Its MenuShown flag is checked
        /// before any mouse or touch drag starts, so no drag begins while the menu is up.
        /// </summary>
        private MaterialSingleContextMenu materialItemMenu;//view

        /// <summary>
        /// Non-null while a preview is open. PreviewMaterial refuses to open a second one, and
        /// ItemAllSelected_shortkey skips select-all while it is set.
        /// </summary>
        private MaterialPreview previewWindow;

        /// <summary>
        /// Callback slots exposed through PreviewOpening and PreviewClosed. previewClosed is raised
        /// at the end of previewWindow_ClosePreviewMaterial.
        /// </summary>
        private RoutedEventHandler previewOpening;
        private RoutedEventHandler previewClosed;
        /// <summary>
        /// Index into MaterialCollection of the material being previewed, or -1 when no preview is
        /// open. previewWindow_SwitchPicEvent moves it with wraparound.
        /// </summary>
        private int m_CurPreviewMaterialIndex = -1;
        #endregion

        /// <summary>
        /// Created anew in OnItemContainerLoaded on the items panel. The drag code reads its
        /// IsDragSelecting flag so that a rubber-band selection is not treated as an item drag.
        /// </summary>
        private ListViewAdorner adorner;
        /// <summary>
        /// The thumbnail-rebuild task queued by CreateChangeThumbnailTask. It is reset to null when
        /// the task reports its end.
        /// </summary>
        private AttachImageTaskCommand changeThumbnailTask;

        /// <summary>
        /// These multiply ONE_THOUSAND to give extend intervals in milliseconds. For example, FIVE
        /// * ONE_THOUSAND = 5000 and THREE_HUNDRED * ONE_THOUSAND = 300000.
        /// </summary>
        private const int ONE = 1;
        private const int FIVE = 5;
        private const int TEN = 10;
        private const int SIXTY = 60;
        private const int THREE_HUNDRED = 300;
        private const int ONE_THOUSAND = 1000;

        /// <summary>
        /// Static, so one set is shared by every instance. InitializeResources fills them from this
        /// control's Resources, and Dispose sets them all to null, so they stay null until another
        /// instance is constructed.
        /// </summary>
        private static DataTemplate stillPictureTemplate;
        private static DataTemplate animationTemplate;
        private static DataTemplate animationExtendTemplate;
        private static Style stillPictureStyle;
        private static Style animationHeaderStyle;
        private static Style animationExpandedStyle;
        private static ControlTemplate pictureTemplate;
        private static ControlTemplate pictureTurnedTemplate;
        /// <summary>
        /// Where the left button last went down on an item, in MaterialList coordinates.
        /// OnDrag_MouseMove uses it both as the origin of the drag threshold and as the point to
        /// hit-test when forcing a selection.
        /// </summary>
        private Point ptMaterialListLBtnDown = new Point(0, 0);
        /// <summary>
        /// Root visual of the hosting HwndSource, taken in MaterialArea_Loaded. Shortcut command
        /// and input bindings are added to it and cleared from it.
        /// </summary>
        private UIElement m_rootElement;
        /// <summary>
        /// Integer dependency property with a default of 0, so it can be bound.
        /// </summary>
        public static readonly DependencyProperty ItemsCountProperty =
            DependencyProperty.Register("ItemsCount", typeof(int), typeof(FolderView),
            new UIPropertyMetadata(0));


        /// <summary>
        /// Static routed commands shared by all instances. m_selectRouedCommand is bound to Ctrl+A
        /// in OnIsShortKeyabledChanged.
        /// </summary>
        private static RoutedCommand m_previewRoutedCommand = new RoutedCommand();
        private static RoutedCommand m_lRotateRoutedCommand = new RoutedCommand();
        private static RoutedCommand m_rRotateRoutedCommand = new RoutedCommand();
        private static RoutedCommand m_deleteRoutedCommand = new RoutedCommand();
        private static RoutedCommand m_selectRouedCommand = new RoutedCommand();
        private static RoutedCommand m_setTo3DRoutedCommand = new RoutedCommand();



        /// <summary>
        /// Non-null while an add-material run is in progress. ExcuteAddMaterial and OnLeaving
        /// cancel the running window instead of starting work directly, and OnMaterialAddEnd
        /// disposes it and sets it back to null.
        /// </summary>
        private AddMaterialProgressEx m_ProgressWin = null;

        #region IMessager
        /// <summary>
        /// Built on first read of Messagers.
        /// </summary>
        private Collection<MessagerType> messagers;
        #endregion IMessager

        /// <summary>
        /// The order matters. XAML is loaded first, so the named list and the resources exist.
        /// Registrations and menus follow, and the menus must exist before
        /// RegisterItemMenuEventHandler subscribes to their events.
        /// </summary>
        public FolderView()
        {
            InitializeComponent();

            PbMaterialMgr.RegisteExtendIntervalChanged(new ExtendIntervalChangedEventHandler(OnExtendIntervalChanged));

            MessagerManager.RegisteMessager(this);

            // Reads templates and styles out of this.Resources, which InitializeComponent has just
            // populated from XAML.
            InitializeResources();

            materialItemMenu = new MaterialSingleContextMenu();
            folderMaterialContextMenu = new FolderMaterialContextMenu();

            RegisterItemMenuEventHandler();
            // These two subscriptions are undone in UnIntialize.
            MaterialList.ContainerItemMouseDoubleClicked += MaterialList_ContainerItemMouseDoubleClicked;
            MaterialList.ContainerItemLoaded += MaterialList_ContainerItemLoaded;

            //底下綁定 Item Sourse 是為了解決最後一次開檔案時無法綁定 Item Sourse 的問題
            PbMaterialMgr.BindingItemsControl(ActiveListView);

            // Shortcut registration is deferred to Loaded, because PresentationSource.FromVisual
            // needs the control to be connected to a window.
            Loaded += new RoutedEventHandler(MaterialArea_Loaded);

        }

        /// <summary>
        /// Runs when the preview reports it has closed. In order, it detaches the preview handlers,
        /// removes the preview from the grid and forces a collection. It then refocuses and scrolls
        /// to the item, releases facade materials around the previewed index and resets that index.
        /// Finally it raises previewClosed and clears HasModelDlgShow.
        /// </summary>
        private void previewWindow_ClosePreviewMaterial()
        {

            // Detaches the three preview handlers attached in PreviewMaterial, so the closing
            // preview no longer calls back into this control.
            RoutingReleaseLightBox();

            MainFrame.materialPreviewGrid.Children.Remove(previewWindow);

            // Blocks the UI thread for a full collection, with a finalizer wait in between, right
            // after the preview leaves the visual tree.
            ForceGC();

            //Close preview , the light Box item will  be clearing more quickly if press "Close btn" or "Play over" on light box

            if (previewWindow != null)
            {
                // ContainerFromItem returns null when the item has no generated container, for
                // example when it is virtualized off screen; focus and scrolling are then skipped.
                ListViewItem item = ActiveListView.ItemContainerGenerator.ContainerFromItem(previewWindow.Material) as ListViewItem;
                if (item != null)
                {
                    item.Focus();
                    ActiveListView.ScrollIntoView(item);
                }

                // Clearing the field lets PreviewMaterial open a new preview afterwards.
                previewWindow = null;
            }




            // Releases the facade material of the current item and of its neighbour on each side,
            // wrapping at both ends; with three or fewer materials it simply releases all of them.
            // For example, with Count 10 and index 0 it releases items 0, 9 and 1; with index 9 it
            // releases 9, 8 and 0.
            if (MaterialCollection.Count <= 3)
            {
                foreach (IMaterialAdvanceBase material in MaterialCollection)
                {
                    material.ReleaseFacadeMaterial();
                }
            }
            else
            {
                MaterialCollection[m_CurPreviewMaterialIndex].ReleaseFacadeMaterial();

                if (m_CurPreviewMaterialIndex - 1 < 0)
                {
                    MaterialCollection[MaterialCollection.Count - 1].ReleaseFacadeMaterial();
                }
                else
                {
                    MaterialCollection[m_CurPreviewMaterialIndex - 1].ReleaseFacadeMaterial();
                }

                if (m_CurPreviewMaterialIndex + 1 >= MaterialCollection.Count)
                {
                    MaterialCollection[0].ReleaseFacadeMaterial();
                }
                else
                {
                    MaterialCollection[m_CurPreviewMaterialIndex + 1].ReleaseFacadeMaterial();
                }
            }
            // Marks that no material is being previewed.
            m_CurPreviewMaterialIndex = -1;

            if (previewClosed != null)
            {
                previewClosed(this, new RoutedEventArgs());
            }

            // Re-enables drag-over handling, which OnMaterialListDragOver skips while this flag is
            // true.
            HasModelDlgShow = false;
        }



        public AddMaterialProgressEx ProgressWin
        {
            get
            {
                return m_ProgressWin;
            }
        }


        /// <summary>
        /// 取得所有素材
        /// </summary>
        public MaterialAdvanceCollection MaterialCollection
        {
            // Fetched once from PbMaterialMgr.GetIexploreMaterialCollection on first read and
            // cached in materialAdvanceCollection for the life of the control.
            get
            {
                if (materialAdvanceCollection == null)
                {
                    materialAdvanceCollection = PbMaterialMgr.GetIexploreMaterialCollection();
                }
                return materialAdvanceCollection;
            }
        }



        /// <summary>
        /// These static accessors return what InitializeResources stored, or null after any
        /// instance's Dispose.
        /// </summary>
        public static DataTemplate StillPictureTemplate
        {
            get
            {
                return stillPictureTemplate;
            }
        }
        public static DataTemplate AnimationTemplate
        {
            get
            {
                return animationTemplate;
            }

        }
        public static DataTemplate AnimationExtendTemplate
        {
            get
            {
                return animationExtendTemplate;
            }

        }
        public static Style StillPictureStyle
        {
            get
            {
                return stillPictureStyle;
            }
        }

        public static Style AnimationHeaderStyle
        {
            get
            {
                return animationHeaderStyle;
            }
        }

        public static Style AnimationExpandedStyle
        {
            get
            {
                return animationExpandedStyle;
            }
        }

        /// <summary>
        /// Another name for the XAML-named MaterialList.
        /// </summary>
        public MaterialListView ActiveListView
        {
            get
            {
                return MaterialList;
            }
        }



        /// <summary>
        /// A plain flag with no change notification; bindings do not see updates to it.
        /// </summary>
        public bool HasModelDlgShow
        {
            get
            {
                return hasModelDlgShow;
            }
            set
            {
                hasModelDlgShow = value;
            }
        }
        /// <summary>
        /// Stored in ItemsCountProperty, so bindings and styles can read it or set it.
        /// </summary>
        public int ItemsCount
        {
            get
            {
                return (int)GetValue(ItemsCountProperty);
            }
            set
            {
                SetValue(ItemsCountProperty, value);
            }
        }


        /// <summary>
        /// The setter raises PropertyChanged on every assignment, even when the value does not
        /// change.
        /// </summary>
        public bool IsSelectionEmpty
        {
            get
            {
                return isSelectionEmpty;
            }
            set
            {
                isSelectionEmpty = value;
                this.OnPropertyChanged("IsSelectionEmpty");
            }
        }


        /// <summary>
        /// m_CtrlDown track the ctrl key is down(True) or not down(False)
        /// </summary>
        private bool CtrlDown = false;





        /// <summary>
        /// is right now in TImeLineDialog.
        /// Yes : PContent Restrict : "Material|Still"
        /// NO  : PContent Restrict : ""
        /// </summary>
        public bool IsInTimeLineDialog
        {
            get
            {
                return isInTimeLineDialog;
            }
            set
            {
                isInTimeLineDialog = value;
                this.OnPropertyChanged("IsInTimeLineDialog");
                // Both branches keep drag-out enabled; only the tab order differs, 21 inside the
                // timeline dialog and 1 outside it.
                if (isInTimeLineDialog)
                {
                    MaterialList.AllowDragOut = true;
                    MaterialList.TabIndex = 21;
                }
                else
                {
                    MaterialList.AllowDragOut = true;
                    MaterialList.TabIndex = 1;
                }
                // materialItemMenu.IsInTimeLineDialog use for:
                // 1. setTo3D         : yes --> Disable   ; 
                // 2. Rotate          : yes --> Disable   ;
                // 3. extend          : yes --> Disable   ;
                // 4. Select Material : yes --> Disable  ;
                materialItemMenu.IsInTimeLineDialog = value;
            }

        }
        public RoutedEventHandler PreviewOpening
        {
            get
            {
                return previewOpening;
            }
            set
            {
                previewOpening = value;
            }
        }

        public RoutedEventHandler PreviewClosed
        {
            get
            {
                return previewClosed;
            }
            set
            {
                previewClosed = value;
            }
        }

        /// <summary>
        /// Write-only; the value goes straight to MaterialList.Background.
        /// </summary>
        public Brush MaterialBackground
        {
            set
            {
                MaterialList.Background = value;
            }
        }



        #region IMessager implement
        /// <summary>
        /// Declares the two message types this control receives from MessagerManager. The
        /// collection is built once and then reused.
        /// </summary>
        public Collection<MessagerType> Messagers
        {
            get
            {
                if (messagers == null)
                {
                    messagers = new Collection<MessagerType>();
                    messagers.Add(MessagerType.MaterialSelectedChange);
                    messagers.Add(MessagerType.MaterialExpandChange);
                }

                return messagers;
            }
        }
        #endregion IMessager

        /// <summary>
        /// Runs CheckMenu and marks the list as a folder-view tray.
        /// </summary>
        void OnLoaded(object sender, RoutedEventArgs e)
        {
            CheckMenu();

            MaterialList.IsFolderViewTray = true;
        }

        /// <summary>
        /// Finds the root visual of the hosting window and binds the Ctrl+A shortcut to it. If the
        /// control has no HwndSource or its root is not a UIElement, no shortcut is registered.
        /// </summary>
        private void MaterialArea_Loaded(object sender, RoutedEventArgs e)
        {
            HwndSource ParentHwnd = (HwndSource)PresentationSource.FromVisual(this);
            if (ParentHwnd != null && (ParentHwnd.RootVisual is UIElement))
            {
                m_rootElement = ParentHwnd.RootVisual as UIElement;
                // fire once
                this.OnIsShortKeyabledChanged();
            }
        }

        #region Shortkey
        /// <summary>
        /// Enter with exactly one selected item opens its preview. Passing a null sender makes
        /// OnPreview skip its enable check, and marking the event handled stops further processing
        /// of the key.
        /// </summary>
        protected override void OnKeyDown(KeyEventArgs e)
        {
            base.OnKeyDown(e);

            if (e.Key == Key.Return && 1 == MaterialList.SelectedItems.Count)
            {
                e.Handled = true;

                this.OnPreview(null, e);
            }
        }
        /// <summary>
        /// key1 is bound with no modifier and key2 with modifierkey; Key.None skips that gesture.
        /// The command binding is always added, and m_rootElement must already be set by
        /// MaterialArea_Loaded.
        /// </summary>
        private void registshortkey(RoutedCommand routedcommand, ExecutedRoutedEventHandler handler,
                                    Key key1 = Key.None, Key key2 = Key.None, ModifierKeys modifierkey = ModifierKeys.None)
        {
            m_rootElement.CommandBindings.Add(new CommandBinding(routedcommand, handler));
            if (Key.None != key1)
            {
                m_rootElement.InputBindings.Add(new InputBinding(routedcommand, new KeyGesture(key1)));
            }
            if (Key.None != key2)
            {
                m_rootElement.InputBindings.Add(new InputBinding(routedcommand, new KeyGesture(key2, modifierkey)));
            }
        }

        /// <summary>
        /// Only key2 is given, so the select-all command fires on Ctrl+A and not on a bare key.
        /// </summary>
        public void OnIsShortKeyabledChanged()
        {
            registshortkey(m_selectRouedCommand, new ExecutedRoutedEventHandler(ItemAllSelected_shortkey), Key.None, Key.A, ModifierKeys.Control);
        }

        /// <summary>
        /// Fills a fresh MenuStatusArgs through CheckMenuStatusAccordingItem, where PreviewEnable
        /// becomes true only with exactly one selected item. A null sender, as sent from OnKeyDown,
        /// opens the preview regardless.
        /// </summary>
        private void OnPreview(object sender, RoutedEventArgs e)
        {
            MenuStatusArgs arg = new MenuStatusArgs();
            this.CheckMenuStatusAccordingItem(this, arg);

            if (arg.PreviewEnable || sender == null)
            {
                this.OnEnterPrieviewMaterial(sender, e);
            }
        }
        /// <summary>
        /// Rotates left only when the current selection allows rotation, the same check that drives
        /// the menu.
        /// </summary>
        private void OnLRotate(object sender, RoutedEventArgs e)
        {
            MenuStatusArgs arg = new MenuStatusArgs();
            this.CheckMenuStatusAccordingItem(this, arg);

            if (arg.RotateEnable)
                this.MenuRotate90_Click(sender, e);
        }
        /// <summary>
        /// Checks RotateEnable rather than RotateMinusEnable; IsRotateMenuEnable always sets the
        /// two together, so both give the same answer.
        /// </summary>
        private void OnRRotate(object sender, RoutedEventArgs e)
        {
            MenuStatusArgs arg = new MenuStatusArgs();
            this.CheckMenuStatusAccordingItem(this, arg);

            if (arg.RotateEnable == true)
                this.MenuRotateMinus90_Click(sender, e);
        }
        /// <summary>
        /// Deletes only when DeleteMenuEnable finds a selected still picture or animation header.
        /// </summary>
        private void OnDelete(object sender, RoutedEventArgs e)
        {
            MenuStatusArgs arg = new MenuStatusArgs();
            this.CheckMenuStatusAccordingItem(this, arg);

            if (arg.DeleteMaterialEnable)
                this.MenuDelete_Click(sender, e);
        }
        #endregion


        #region Initialize
        /// <summary>
        /// Each lookup uses as, so a missing key or a resource of another type leaves the static
        /// field null without an error.
        /// </summary>
        private void InitializeResources()
        {
            //get datatemplate from resource
            stillPictureTemplate = this.Resources["StillPictureTemplate"] as DataTemplate;
            animationTemplate = this.Resources["AnimationTemplate"] as DataTemplate;
            animationExtendTemplate = this.Resources["AnimationExtendTemplate"] as DataTemplate;

            //get style from resource
            stillPictureStyle = this.Resources["StillPictureStyle"] as Style;
            animationHeaderStyle = this.Resources["AnimationHeaderStyle"] as Style;
            animationExpandedStyle = this.Resources["AnimationExpandedStyle"] as Style;


            pictureTemplate = this.Resources["PictureBackground"] as ControlTemplate;
            pictureTurnedTemplate = this.Resources["PictureTurnedBackground"] as ControlTemplate;
        }

        #endregion


        /// <summary>
        ///  sender在Touch Mode的情況下會是"folder list" 在MouseMode下會是Item
        ///  
        ///  1. Touch Mode : 無法指定拖放的Item。這類操作會理所當然的都對已選取的Item作用。
        ///  2. MouseMode  : 可以指定拖放的Item。這類操作可以是拖放未選取的Item。
        /// 
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnDrag_MouseMove(object sender, MouseEventArgs e)
        {
            // Ignores movement within 8 units of the press point on both axes. For example, a
            // press at (100,100) followed by a move to (105,107) does nothing, while a move to
            // (109,100) goes on to the checks below.
            System.Windows.Point pt = e.GetPosition(MaterialList);
            if (Math.Abs(pt.X - ptMaterialListLBtnDown.X) <= 8 && Math.Abs(pt.Y - ptMaterialListLBtnDown.Y) <= 8)
                return;

            // A drag starts only with the left button held, no item menu shown, the source not a
            // scrollbar part, an item actually clicked and no rubber-band selection in progress.
            if (materialItemMenu.MenuShown == false &&
                    e.LeftButton == MouseButtonState.Pressed &&
                //Subchrome : scroll bar
                    !(e.OriginalSource is Microsoft.Windows.Themes.ScrollChrome) &&
                //if OriginalSource  is Thumb : then the item below : Thumb
                    !(e.OriginalSource is System.Windows.Controls.Primitives.Thumb) &&
                    MaterialList.SelectedItems != null &&
                // BlueInk Drag prevent item select twice.
                    MaterialList.IsItemClicked == true && adorner.IsDragSelecting == false)
            {
                // Selects the item under the original press point, so the dragged data includes it
                // even if the click had not yet selected it.
                ForceSelectItemBeforeDrag(ptMaterialListLBtnDown);
                ActiveListView.PrepareDragItem = true;
                // The payload is MaterialList's live SelectedItems collection under this format
                // name; a drop target must read it with the same format string.
                string Format = "PbCore.StillPicture";
                DataObject objItems = new DataObject();
                // Reset before the drag, so further mouse moves during the same press do not start
                // a second drag.
                MaterialList.IsItemClicked = false;
                objItems.SetData(Format, MaterialList.SelectedItems);
                //    %UNHANDLED_EXCEPTION% : if use drag from insert tray , it don't have Mouse Message. it will cause UNHANDLED_EXCEPTION.
                try
                {
                    // DoDragDrop does not return until the drop completes or is cancelled. Any
                    // exception it throws is swallowed, and the method goes on to clear the
                    // selection.
                    DragDrop.DoDragDrop(MaterialList, objItems, DragDropEffects.All);

                }
                catch
                {
                }
                // Clears the selection after every drag, whatever its outcome.
                ClearItemsSelectedState();
            }
        }

        /// <summary>
        /// Accepts only file drops that the collector recognises as material, showing a move cursor
        /// and a drag preview. Everything else is refused with DragDropEffects.None. Marking the
        /// event handled keeps WPF's default drag-over handling from overriding the effect.
        /// </summary>
        private void OnMaterialListDragOver(object sender, DragEventArgs e)
        {
            // it will conflict if you drag something over
            // material tray while it had entered insert mode
            if (HasModelDlgShow)
                return;

            collectorBuilder = new DragDropFileCollectorBuilder(e.Data);
            fileCollector = collectorBuilder.Build();

            if (fileCollector.IsFileDrop && fileCollector.CheckDragDataIsMaterial())
            {
                ActiveListView.PrepareDragItem = true;
                e.Effects = DragDropEffects.Move;
                ActiveListView.PrepareDragItemBrushForItem();
                ActiveListView.UpdateDragItemLocation(null);                
            }
            else
            {
                ActiveListView.PrepareDragItem = false;
                // On the refusal path the collector also checks the dropped file types.
                fileCollector.CheckDropFileType();
                e.Effects = DragDropEffects.None;
            }
            e.Handled = true;
        }

        private void OnMaterialListDrop(object sender, DragEventArgs e)
        {

        }

        /// <summary>
        /// Brings the main window back to the foreground and clears HasModelDlgShow.
        /// </summary>
        void Progress_ErrorExisted(object sender, EventArgs e)
        {
            ForegroundSetter.ActiveForeWindow(Application.Current.MainWindow);
            this.HasModelDlgShow = false;
        }

        /// <summary>
        /// Runs when the global extend interval changes. Each extended header is closed with the
        /// old interval, so the frames being removed match the ones that were created. All of them
        /// are then re-extended through ExtendMore, which uses the current
        /// PBEnvironment.AnimationExtendInterval.
        /// </summary>
        void OnExtendIntervalChanged(ExtendIntervalChangedEventArgs e)
        {
            ArrayList NeedAddList = new ArrayList();
            for (int i = 0; i < MaterialList.Items.Count; i++)
            {
                IAnimation anim = MaterialList.Items[i] as IAnimation;
                if (anim != null && anim.AnimationExtendType == AnimationExtendType.Header && anim.IsExtend)
                {
                    PbMaterialMgr.CloseOneAnimation(anim, e.OldExtendMsec);
                    // Headers are collected first and re-extended after the loop over Items has
                    // finished.
                    NeedAddList.Add(anim);
                }
            }
            if (NeedAddList.Count > 0)
            {
                this.ExtendMore(NeedAddList);
            }
        }

        #region Folder View
        /// <summary>
        /// The button's Tag carries the animation. ChangeStatus.Close means the animation is
        /// currently closed, so a click extends it; any other status closes it.
        /// </summary>
        public void OnExtendOne(object sender, RoutedEventArgs e)
        {
            var changeButtonBase = sender as ChangeButtonBase;
            if (changeButtonBase != null)
            {
                System.Collections.ArrayList Items = new ArrayList();
                Items.Add(changeButtonBase.Tag);
                if (changeButtonBase.ChangeStatus == ChangeStatus.Close)//Extend
                {
                    ExtendMore(Items);
                }
                else
                {
                    CloseMore(Items);
                }
            }
        }
        /// <summary>
        /// Extends only animation headers that are not already extended; followers and closed items
        /// are skipped. A header whose file is missing is removed from the tray, and the not-found
        /// error appears at most once per call. Reaching the thumbnail limit shows a message and
        /// stops the loop, so later headers stay closed. An Extend message is broadcast even if
        /// nothing changed.
        /// </summary>
        public void ExtendMore(System.Collections.IList Items)
        {
            bool IsShowed = false;
            for (int i = 0; i < Items.Count; i++)
            {
                IAnimation anim = Items[i] as IAnimation;
                if (anim != null && anim.AnimationExtendType == AnimationExtendType.Header && anim.IsExtend == false)
                {
                    // Checks the header's own file on disk before asking the engine to split it
                    // into frames.
                    if (!System.IO.File.Exists(anim.Header.Filename))
                    {
                        if (!IsShowed)
                        {
                            ErrorCase.ShowErrorMessage(Poolbar.EngineFacade.ErrorId.File_NotFound);
                            IsShowed = true;
                        }
                        PbMaterialMgr.RemoveMaterial(anim.Header);
                        continue;
                    }
                    if (PbMaterialMgr.IsBeyondThumbnailMax(anim))
                    {
                        PbMessageBox.ShowThumbnailMaxInfo(Application.Current.MainWindow as IMessageBoxParent);
                        break;
                    }
                    PbMaterialMgr.ExtendOneAnimation(anim, PBEnvironment.AnimationExtendInterval);
                }
            }
            MessagerManager.MaterialExpandChanged(this, MaterialExpandChangedType.Extend);
        }

        /// <summary>
        /// An extended header closes itself, and a follower closes its header. For example, if two
        /// followers of the same header are both selected, the first one closes the header; the
        /// second then finds the header no longer extended and is skipped.
        /// </summary>
        public void CloseMore(System.Collections.IList Items)
        {
            for (int i = 0; i < Items.Count; i++)
            {
                IAnimation anim = Items[i] as IAnimation;
                if (anim != null)
                {
                    if (anim.AnimationExtendType == AnimationExtendType.Header && anim.IsExtend)
                    {
                        PbMaterialMgr.CloseOneAnimation(anim, PBEnvironment.AnimationExtendInterval);
                    }
                    else if (AnimationExtendType.Follower == anim.AnimationExtendType && anim.Header.IsExtend)
                    {
                        PbMaterialMgr.CloseOneAnimation(anim.Header, PBEnvironment.AnimationExtendInterval);
                    }
                }
            }
            MessagerManager.MaterialExpandChanged(this, MaterialExpandChangedType.Close);
        }

        /// <summary>
        /// Copies every list item into a separate list, and ExtendMore then picks out the closed
        /// headers.
        /// </summary>
        void OnExtendAll(object sender, RoutedEventArgs e)
        {
            ArrayList NeedAddList = new ArrayList();
            for (int i = 0; i < MaterialList.Items.Count; i++)
            {
                NeedAddList.Add(MaterialList.Items[i]);
            }
            this.ExtendMore(NeedAddList);
        }

        public void OnCloseAll(object sender, RoutedEventArgs e)
        {
            ArrayList NeedAddList = new ArrayList();
            for (int i = 0; i < MaterialList.Items.Count; i++)
            {
                NeedAddList.Add(MaterialList.Items[i]);
            }
            this.CloseMore(NeedAddList);
        }
        #endregion

        /// <summary>
        /// Works out where the double-click landed, using the touch point for touch input and the
        /// mouse position otherwise. A hit on the element named Selected_Icon is ignored, so
        /// double-tapping the selection mark does not open a preview. The false argument makes
        /// PreviewMaterial invert the item's IsSelected state for the preview's checkbox.
        /// </summary>
        private void MaterialList_ContainerItemMouseDoubleClicked(object sender, ContainerItemMouseDoubleClickEventArgs e)
        {
            MaterialListViewItem item = (MaterialListViewItem)e.SourceItem;

            IMaterialAdvanceBase material = ((ActiveListItem)e.SourceItem).DataItem as IMaterialAdvanceBase;

            Point mousePos;

            TouchEventArgs touchArg = e.OriginalRoutedevent as TouchEventArgs;
            MouseButtonEventArgs mouseArg = e.OriginalRoutedevent as MouseButtonEventArgs;
            if (touchArg != null)
            {
                mousePos = touchArg.GetTouchPoint(item).Position;
            }
            else
            {
                mousePos = mouseArg.GetPosition(item);
            }
            HitTestResult hitTestResult = VisualTreeHelper.HitTest(item, mousePos);
            if (hitTestResult != null)
            {
                FrameworkElement clickedElement = hitTestResult.VisualHit as FrameworkElement;
                if (clickedElement != null && clickedElement.Name == "Selected_Icon")
                {
                    return;
                }
            }            

            PbMaterialMgr.BindingItemsControl(ActiveListView);//show current listview item inforamtion
            PreviewMaterial(material, item, false);
        }

        /// <summary>
        /// Runs for each item container as it loads. It gives the container the shared folder
        /// context menu, DecideMenu as the opening check and the press-point recorder.
        /// </summary>
        void MaterialList_ContainerItemLoaded(object sender, RoutedEventArgs e)
        {
            MaterialListViewItem item = sender as MaterialListViewItem;
            if (item != null)
            {
                item.ContextMenu = folderMaterialContextMenu;
                item.ContextMenuOpening += new ContextMenuEventHandler(DecideMenu);
                item.PreviewMouseLeftButtonDown += item_PreviewMouseLeftButtonDown;
            }
        }

        /// <summary>
        /// Records the press point that OnDrag_MouseMove measures its threshold from.
        /// </summary>
        void item_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            ptMaterialListLBtnDown = e.GetPosition(MaterialList);
        }

        /// <summary>
        /// Remembers which container was right-clicked. Handling the event when nothing is selected
        /// stops the context menu from opening.
        /// </summary>
        private void DecideMenu(object sender, ContextMenuEventArgs e)
        {
            RightBtnSelectedItem = sender as MaterialListViewItem;
            if (MaterialList.SelectedItems.Count <= 0)
            {
                e.Handled = true;
            }
        }

        /// <summary>
        /// Routes every menu event to its handler in this control. UnregisterItemMenuEventHandler
        /// must mirror this list exactly.
        /// </summary>
        private void RegisterItemMenuEventHandler()
        {
            folderMaterialContextMenu.ForContent += new RoutedEventHandler(this.Addition_Click);
            folderMaterialContextMenu.ForPreview += new RoutedEventHandler(this.MenuPreview_Click);

            materialItemMenu.Preview += new RoutedEventHandler(this.MenuPreview_Click);
            materialItemMenu.ExtendMore += new RoutedEventHandler(this.MenuExtendMore_Click);
            materialItemMenu.CloseMore += new RoutedEventHandler(this.MenuCloseMore_Click);
            materialItemMenu.OneSecond += new RoutedEventHandler(this.OneSec_Click);
            materialItemMenu.FiveSecond += new RoutedEventHandler(this.FiveSec_Click);
            materialItemMenu.TenSecond += new RoutedEventHandler(this.TenSec_Click);
            materialItemMenu.OneMinute += new RoutedEventHandler(this.OneMin_Click);
            materialItemMenu.FiveMinute += new RoutedEventHandler(this.FiveMin_Click);
            materialItemMenu.SetTo3D += new RoutedEventHandler(this.MenuSetTo3DClick);
            materialItemMenu.Rotate90 += new RoutedEventHandler(this.MenuRotate90_Click);
            materialItemMenu.RotateMinus90 += new RoutedEventHandler(this.MenuRotateMinus90_Click);
            materialItemMenu.DeleteMaterial += new RoutedEventHandler(this.MenuDelete_Click);
            materialItemMenu.CheckMenuStatus += new RoutedEventHandler(this.CheckMenuStatusAccordingItem);
        }

        /// <summary>
        /// The new delegate instances still remove the earlier ones, because delegate equality
        /// compares target and method.
        /// </summary>
        private void UnregisterItemMenuEventHandler()
        {
            folderMaterialContextMenu.ForContent -= new RoutedEventHandler(this.Addition_Click);
            folderMaterialContextMenu.ForPreview -= new RoutedEventHandler(this.MenuPreview_Click);

            materialItemMenu.Preview -= new RoutedEventHandler(this.MenuPreview_Click);
            materialItemMenu.ExtendMore -= new RoutedEventHandler(this.MenuExtendMore_Click);
            materialItemMenu.CloseMore -= new RoutedEventHandler(this.MenuCloseMore_Click);
            materialItemMenu.OneSecond -= new RoutedEventHandler(this.OneSec_Click);
            materialItemMenu.FiveSecond -= new RoutedEventHandler(this.FiveSec_Click);
            materialItemMenu.TenSecond -= new RoutedEventHandler(this.TenSec_Click);
            materialItemMenu.OneMinute -= new RoutedEventHandler(this.OneMin_Click);
            materialItemMenu.FiveMinute -= new RoutedEventHandler(this.FiveMin_Click);
            materialItemMenu.SetTo3D -= new RoutedEventHandler(this.MenuSetTo3DClick);
            materialItemMenu.Rotate90 -= new RoutedEventHandler(this.MenuRotate90_Click);
            materialItemMenu.RotateMinus90 -= new RoutedEventHandler(this.MenuRotateMinus90_Click);
            materialItemMenu.DeleteMaterial -= new RoutedEventHandler(this.MenuDelete_Click);
            materialItemMenu.CheckMenuStatus -= new RoutedEventHandler(this.CheckMenuStatusAccordingItem);
        }
        /// <summary>
        /// Called when user double-click one picture,enter preview state
        /// </summary>
        /// <param name="sender">pic thumbail's parent canvas</param>
        ///<param name="e">arguments</param>
        private void OnEnterPrieviewMaterial(object sender, RoutedEventArgs e)
        {
            // PreviewMaterial finds the container itself by matching filenames among the realized
            // children, so a null listItem here is replaced when a match exists.
            MaterialListViewItem listItem = null;
            IMaterialAdvanceBase Material = null;
            listItem = MaterialList.SelectedItem as MaterialListViewItem;
            Material = MaterialList.SelectedItem as IMaterialAdvanceBase;

            PbMaterialMgr.BindingItemsControl(ActiveListView);//show current listview item inforamtion
            PreviewMaterial(Material, listItem, true);
        }

        #region Material interact behavior
        /// <summary>
        /// Picks the material to preview from one of three sources, tried in order. With no
        /// right-clicked item and a null sender it uses the focused container. Otherwise, with no
        /// touch selection, it uses the right-clicked item; failing that, it uses the
        /// touch-selected item. Any exception is swallowed, and the touch selection is cleared
        /// after a successful preview.
        /// </summary>
        private void MenuPreview_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                MaterialListViewItem listItem = null;
                IMaterialAdvanceBase Material = null;
                // single item
                if (this.RightBtnSelectedItem == null && sender == null)
                {
                    listItem = Keyboard.FocusedElement as MaterialListViewItem;
                    Material = listItem.DataItem as IMaterialAdvanceBase;
                }
                else if (this.RightBtnSelectedItem != null && MaterialList.TouchSelectedItem == null)
                {
                    listItem = this.RightBtnSelectedItem;
                    Material = RightBtnSelectedItem.DataItem as IMaterialAdvanceBase;
                }
                else if (MaterialList.TouchSelectedItem != null)
                {
                    RightBtnSelectedItem = MaterialList.TouchSelectedItem;
                    listItem = MaterialList.TouchSelectedItem;
                    Material = MaterialList.TouchSelectedItem.DataItem as IMaterialAdvanceBase;
                }
                PbMaterialMgr.BindingItemsControl(ActiveListView);//show current listview item inforamtion
                PreviewMaterial(Material, listItem, true);

                if (MaterialList.TouchSelectedItem != null)
                    MaterialList.TouchSelectedItem = null;
            }
            catch
            {

            }
        }
        /// <summary>
        /// Opens a preview for one material on top of its thumbnail. The preview's rectangle is
        /// worked out from the size slider and the material's aspect ratio so that it overlays the
        /// thumbnail. HasModelDlgShow stays true until previewWindow_ClosePreviewMaterial clears
        /// it, unless no container is found.
        /// </summary>
        private void PreviewMaterial(IMaterialAdvanceBase material, MaterialListViewItem MaterialItem, bool IsMenuItemPreview)
        {
            bool IsCheck = false;
            //按下 方框預覽 時將 previewWindow 片段起來。避免選中前後張click 的情形。
            if (previewWindow != null)
                return;

            HasModelDlgShow = true;
            //set current checked status for material
            int childCount = MaterialList.UIChildren.Count;
            // Searches only the realized children, matched by Filename. A material whose container
            // is virtualized out is not found, and the method then backs out.
            for (int i = 0; i < childCount; i++)
            {
                IMaterialAdvanceBase item = null;
                item = MaterialList.UIChildren[i].DataItem as IMaterialAdvanceBase;

                if (material.Filename.Equals(item.Filename))
                {
                    MaterialItem = MaterialList.UIChildren[i] as MaterialListViewItem;
                    break;
                }
            }

            if (MaterialItem == null)
            {
                HasModelDlgShow = false;
                return;
            }
            else
            {
                // From a menu the preview's check state copies the item's IsSelected value; from a
                // double-click it is the opposite value.
                IsCheck = MaterialItem.IsSelected;
                if (!IsMenuItemPreview)
                {
                    IsCheck = !IsCheck;
                }
            }
            // IndexOf returns -1 when the material is not in MaterialCollection.
            m_CurPreviewMaterialIndex = MaterialCollection.IndexOf(material);
            if (material != null && MaterialItem != null)
            {
                Window win = Window.GetWindow(this);
                System.Windows.Point itemOrigin = MaterialItem.TranslatePoint(new Point(0, 0), win);

                double width = 0;
                double height = 0;

                if (material is IAnimation)
                {
                    // Compares the aspect ratio with the ratio of the available width (slider -
                    // 20) to the available height (slider - 15). For example, with the slider at
                    // 135 the threshold is 115/120, about 0.96. An aspect of 1.5 gives width 115
                    // and height about 76.7, while an aspect of 0.75 gives height 120 and width
                    // 90.
                    if (material.Aspect >= (MaterialSizeSlider.Value - 20) / (MaterialSizeSlider.Value - 15))
                    {
                        width = MaterialSizeSlider.Value - 20;
                        height = width / material.Aspect;
                    }
                    else
                    {
                        height = MaterialSizeSlider.Value - 15;// 15是label的高度
                        width = height * material.Aspect;
                    }
                    //show material filmstrip
                    PbMaterialMgr.SetCurrentPlayMaterial(material);
                    // The rectangle is centred horizontally in the container. Vertically it is
                    // centred in the height left after the 15-unit label and then moved down 7
                    // units; the preview starts from the animation's StartPoint.
                    previewWindow = PreviewControlManager.CreateMaterialPreview(((IAnimation)(material)).StartPoint, true, IsCheck, new Rect(itemOrigin.X + (MaterialItem.ActualWidth - width) / 2, itemOrigin.Y + (MaterialItem.ActualHeight - 15 - height) / 2 + 7, width, height));
                }
                else
                {
                    // A still picture with no image becomes a square of the slider size. Otherwise
                    // the longer side is set to the slider value. For example, with a slider of
                    // 120, a 400x300 image gives 120x90 and a 300x400 image gives 90x120.
                    if (material.ImageSource == null)
                    {
                        height = MaterialSizeSlider.Value;
                        width = MaterialSizeSlider.Value;
                    }
                    else if (material.ImageSource.Width >= material.ImageSource.Height)
                    {
                        width = MaterialSizeSlider.Value;
                        height = width / (material.ImageSource.Width / material.ImageSource.Height);
                    }
                    else
                    {
                        height = MaterialSizeSlider.Value;
                        width = height * (material.ImageSource.Width / material.ImageSource.Height);
                    }
                    //show still picture in filmstrip
                    PbMaterialMgr.SetCurrentPlayMaterial(material);
                    // A still picture is centred in the whole container with no label offset, and
                    // starts at position 0.
                    previewWindow = PreviewControlManager.CreateMaterialPreview((ulong)0, true, IsCheck, new Rect(itemOrigin.X + (MaterialItem.ActualWidth - width) / 2, itemOrigin.Y + (MaterialItem.ActualHeight - height) / 2, width, height));
                    
                }
                // The preview lives in the main frame's grid; previewWindow_ClosePreviewMaterial
                // removes it again.
                MainFrame.materialPreviewGrid.Children.Add(previewWindow);
                // All three handlers are detached in RoutingReleaseLightBox when the preview
                // closes.
                previewWindow.ClosePreviewMaterial += new MaterialPreview.PreviewMaterialCloseEventHandler(previewWindow_ClosePreviewMaterial);
                previewWindow.beforeCloseLightBox += new MaterialPreview.BeforeCloseLightBoxEventHandler(previewWindow_beforeCloseLightBox);
                previewWindow.SwitchPicEvent += new MaterialPreview.SwichPictureEventHandler(previewWindow_SwitchPicEvent);
            }
        }
        #endregion


        #region IMaterialInterface Members

        public event d_AddMaterial AddMaterial;

        /// <summary>
        /// Sends the FilePath of each selected material to AddMaterial subscribers, and then clears
        /// the selection. The event is not raised when nothing was collected or nobody is
        /// subscribed. The right-click and touch markers are reset at the end, and any exception is
        /// swallowed.
        /// </summary>
        private void Addition_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                MaterialArrayList addList = new MaterialArrayList();

                IMaterialAdvanceBase material;
                if (this.RightBtnSelectedItem == null)
                {
                    this.RightBtnSelectedItem = MaterialList.TouchSelectedItem;
                }
                for (int i = 0; i < MaterialList.SelectedItems.Count; i++)
                {
                    material = MaterialList.SelectedItems[i] as IMaterialAdvanceBase;
                    if (material != null)
                    {
                        addList.Add(material.FilePath);
                    }
                }
                if (addList.Count > 0 && this.AddMaterial != null)
                {
                    this.AddMaterial(addList);
                    ClearItemsSelectedState();

                }
                if (MaterialList.TouchSelectedItem != null)
                    MaterialList.TouchSelectedItem = null;
                if (this.RightBtnSelectedItem != null)
                    this.RightBtnSelectedItem = null;
            }
            catch
            {

            }
        }
        #endregion

        #region  preview event handler
        /// <summary>
        /// Called by the preview when the user moves to the previous or next picture. It scrolls to
        /// the current item and writes the preview's check state back to its container. It then
        /// moves m_CurPreviewMaterialIndex with wraparound, releases the material two places
        /// behind, and focuses the new item's container. The new item's IsSelected value is
        /// reported back through isPreOrNextChecked.
        /// </summary>
        private void previewWindow_SwitchPicEvent(MaterialPreview.SwichPicDirect direct, bool isCurChecked, out bool isPreOrNextChecked)
        {
            //preview window position
            ListViewItem lvItem = ActiveListView.ItemContainerGenerator.ContainerFromItem(previewWindow.Material) as ListViewItem;
            if (lvItem != null)
            {
                ActiveListView.ScrollIntoView(lvItem);
            }
            // The layout pass realizes the containers near the scrolled-to item before UIChildren
            // is searched for them.
            this.UpdateLayout();

            MaterialListViewItem preItem = null;
            IMaterialAdvanceBase curMaterial = MaterialCollection[m_CurPreviewMaterialIndex];
            int childCount = MaterialList.UIChildren.Count;
            for (int i = 0; i < childCount; i++)
            {
                IMaterialAdvanceBase item = null;
                item = MaterialList.UIChildren[i].DataItem as IMaterialAdvanceBase;
                if (curMaterial.Filename.Equals(item.Filename))
                {
                    preItem = MaterialList.UIChildren[i] as MaterialListViewItem;
                    break;
                }
            }
            if (preItem != null)
            {
                preItem.IsSelected = isCurChecked;
            }

            switch (direct)
            {
                case MaterialPreview.SwichPicDirect.Front:
                    m_CurPreviewMaterialIndex--;
                    // Wraps from the first item to the last. For example, with 10 items, index 0
                    // becomes -1 and then 9.
                    if (m_CurPreviewMaterialIndex <= -1)
                    {
                        m_CurPreviewMaterialIndex = MaterialList.Items.Count - 1;
                    }

                    // With more than three items, releases the facade material two places ahead of
                    // the new index, the one that has left the current item's neighbourhood. For
                    // example, with 10 items and a new index of 9, it releases (9+2)-10 = item 1.
                    if (MaterialList.Items.Count > 3)
                    {
                        IMaterialAdvanceBase advanceMaterial = null;
                        if (m_CurPreviewMaterialIndex + 2 >= MaterialList.Items.Count)
                        {
                            advanceMaterial = MaterialList.Items[m_CurPreviewMaterialIndex + 2 - MaterialList.Items.Count] as IMaterialAdvanceBase;
                        }
                        else
                        {
                            advanceMaterial = MaterialList.Items[m_CurPreviewMaterialIndex + 2] as IMaterialAdvanceBase;
                        }
                        if (advanceMaterial != null)
                            advanceMaterial.ReleaseFacadeMaterial();
                    }

                    preItem = null;
                    curMaterial = MaterialCollection[m_CurPreviewMaterialIndex];
                    childCount = MaterialList.UIChildren.Count;
                    for (int i = 0; i < childCount; i++)
                    {
                        IMaterialAdvanceBase item = null;
                        item = MaterialList.UIChildren[i].DataItem as IMaterialAdvanceBase;
                        if (curMaterial.Filename.Equals(item.Filename))
                        {
                            preItem = MaterialList.UIChildren[i] as MaterialListViewItem;
                            break;
                        }
                    }
                    if (preItem != null)
                    {
                        preItem.Focus();
                        this.UpdateLayout();
                        // 这一句置在前一张上的方框的状态
                        isPreOrNextChecked = preItem.IsSelected;
                        return;
                    }
                    break;
                case MaterialPreview.SwichPicDirect.Next:
                    m_CurPreviewMaterialIndex++;
                    // Wraps from the last item to the first. For example, with 10 items, index 9
                    // becomes 10 and then 0.
                    if (m_CurPreviewMaterialIndex >= MaterialList.Items.Count)
                    {
                        m_CurPreviewMaterialIndex = 0;
                    }
                    if (MaterialList.Items.Count > 3)
                    {
                        IMaterialAdvanceBase advanceMaterial = null;
                        // Mirrors the Front case by releasing two places behind. For example, with
                        // 10 items and a new index of 0, it releases 10+0-2 = item 8; with a new
                        // index of 5 it releases item 3.
                        if (m_CurPreviewMaterialIndex - 2 <= -1)
                        {
                            advanceMaterial = MaterialList.Items[MaterialList.Items.Count + m_CurPreviewMaterialIndex - 2] as IMaterialAdvanceBase;
                        }
                        else
                        {
                            advanceMaterial = MaterialList.Items[m_CurPreviewMaterialIndex - 2] as IMaterialAdvanceBase;
                        }
                        if (advanceMaterial != null)
                            advanceMaterial.ReleaseFacadeMaterial();
                    }
                    preItem = null;
                    curMaterial = MaterialCollection[m_CurPreviewMaterialIndex];
                    childCount = MaterialList.UIChildren.Count;
                    for (int i = 0; i < childCount; i++)
                    {
                        IMaterialAdvanceBase item = null;
                        item = MaterialList.UIChildren[i].DataItem as IMaterialAdvanceBase;
                        if (curMaterial.Filename.Equals(item.Filename))
                        {
                            preItem = MaterialList.UIChildren[i] as MaterialListViewItem;
                            break;
                        }
                    }
                    if (preItem != null)
                    {
                        preItem.Focus();
                        this.UpdateLayout();
                        // 这一句置在前一张上的方框的状态
                        isPreOrNextChecked = preItem.IsSelected;
                        return;
                    }
                    break;
            }
            // Reached when the new item has no realized container. The out parameter must be
            // assigned on every path, so it reports unchecked.
            isPreOrNextChecked = false;
        }
        /// <summary>
        /// Asks where the preview should shrink back to before it closes. It writes the preview's
        /// check state to the current container, scrolls to it and focuses it. It then returns the
        /// same centred rectangle PreviewMaterial computed on opening, or a fixed 100x100 rectangle
        /// at (100,100) when no container is realized.
        /// </summary>
        private void previewWindow_beforeCloseLightBox(bool isChecked, out Rect closePoint)
        {
            MaterialListViewItem curItem = null;
            IMaterialAdvanceBase curMaterial = MaterialList.Items[m_CurPreviewMaterialIndex] as IMaterialAdvanceBase;
            int childCount = MaterialList.UIChildren.Count;
            for (int i = 0; i < childCount; i++)
            {
                IMaterialAdvanceBase item = null;
                item = MaterialList.UIChildren[i].DataItem as IMaterialAdvanceBase;
                if (curMaterial.Filename.Equals(item.Filename))
                {
                    curItem = MaterialList.UIChildren[i] as MaterialListViewItem;
                    break;
                }
            }
            if (curItem != null)
            {
                curItem.IsSelected = isChecked;
                ListViewItem lvItem = ActiveListView.ItemContainerGenerator.ContainerFromItem(previewWindow.Material) as ListViewItem;
                if (lvItem != null)
                {
                    lvItem.Focus();
                    ActiveListView.ScrollIntoView(lvItem);
                }
                // The layout is refreshed after scrolling so that TranslatePoint below returns the
                // container's new position.
                this.UpdateLayout();
                curItem.Focus();
                Window win = Window.GetWindow(this);

                System.Windows.Point itemOrigin = curItem.TranslatePoint(new Point(0, 0), win);
                double width = 0;
                double height = 0;
                if(curMaterial!= null)
                {
                    if (curMaterial is IAnimation)
                    {
                        if (curMaterial.Aspect >= (MaterialSizeSlider.Value - 20) / (MaterialSizeSlider.Value - 15))
                        {
                            width = MaterialSizeSlider.Value - 20;
                            height = width / curMaterial.Aspect;
                        }
                        else
                        {
                            height = MaterialSizeSlider.Value - 15;
                            width = height * curMaterial.Aspect;
                        }
                        // Same arithmetic as when the preview opens: centred horizontally, centred
                        // vertically above the 15-unit label, then moved down 7.
                        closePoint = new Rect(itemOrigin.X + (curItem.ActualWidth - width) / 2, itemOrigin.Y + (curItem.ActualHeight - height - 15) / 2 + 7, width, height);
                    }
                    else
                    {
                        if (curMaterial.ImageSource == null)
                        {
                            height = MaterialSizeSlider.Value;
                            width = MaterialSizeSlider.Value;
                        }
                        else if (curMaterial.ImageSource.Width >= curMaterial.ImageSource.Height)
                        {
                            width = MaterialSizeSlider.Value;
                            height = width / (curMaterial.ImageSource.Width / curMaterial.ImageSource.Height);
                        }
                        else
                        {
                            height = MaterialSizeSlider.Value;
                            width = height * (curMaterial.ImageSource.Width / curMaterial.ImageSource.Height);
                        }
                        closePoint = new Rect(itemOrigin.X + (curItem.ActualWidth - width) / 2, itemOrigin.Y + (curItem.ActualHeight - height) / 2, width, height);
                    }
                    return;
                }
            }
            closePoint = new Rect(100, 100, 100, 100);
        }
        #endregion

        #region "event handler to deal with all kind of menu event"
        private void MenuExtendMore_Click(object sender, RoutedEventArgs e)
        {
            // Works on a copy of SelectedItems. After ExtendMore's own Extend message, a second
            // ItemChange message is sent with the menu as sender.
            ExtendMore(new ArrayList(MaterialList.SelectedItems));
            MessagerManager.MaterialExpandChanged(sender, MaterialExpandChangedType.ItemChange);
        }

        private void MenuCloseMore_Click(object sender, RoutedEventArgs e)
        {
            // Same pattern as MenuExtendMore_Click, using the close path.
            CloseMore(new ArrayList(MaterialList.SelectedItems));
            MessagerManager.MaterialExpandChanged(sender, MaterialExpandChangedType.ItemChange);
        }
        private void OneSec_Click(object sender, RoutedEventArgs e)
        {
            // Sets the extend interval to 1000 ms. The other menu entries give 5000, 10000, 60000
            // and 300000 ms.
            PbMaterialMgr.SetExtendInternal(ONE * ONE_THOUSAND);
        }

        private void FiveSec_Click(object sender, RoutedEventArgs e)
        {
            PbMaterialMgr.SetExtendInternal(FIVE * ONE_THOUSAND);
        }
        private void TenSec_Click(object sender, RoutedEventArgs e)
        {
            PbMaterialMgr.SetExtendInternal(TEN * ONE_THOUSAND);
        }
        private void OneMin_Click(object sender, RoutedEventArgs e)
        {
            PbMaterialMgr.SetExtendInternal(SIXTY * ONE_THOUSAND);
        }
        private void FiveMin_Click(object sender, RoutedEventArgs e)
        {

            PbMaterialMgr.SetExtendInternal(THREE_HUNDRED * ONE_THOUSAND);
        }

        /// <summary>
        /// Switches the selected items between 2D and 3D in one direction, the opposite of the
        /// menu's current checked state. Nothing happens while an earlier thumbnail rebuild is
        /// pending or the selection is empty. Each changed material goes into materialList, so its
        /// thumbnail is rebuilt afterwards.
        /// </summary>
        private void MenuSetTo3DClick(object sender, RoutedEventArgs e)
        {
            const int COUNT_ZERO = 0;
            if (materialList.Count > COUNT_ZERO)
            {
                return;
            }
            MenuStatusArgs arg = new MenuStatusArgs();
            this.CheckMenuStatusAccordingItem(this, arg);
            // Checked means the eligible items are already in 3D frame structure, so the click
            // sets them back to 2D; unchecked sets them to 3D.
            bool isSetTo3D = !arg.SetTo3DChecked;

            #region get all selected item and execute 2D-3D roating
            int selectCount = MaterialList.SelectedItems.Count;
            if (selectCount <= 0)
            {
                return;
            }
            IAnimation anim = null;
            IStillPicture im = null;

            for (int i = 0; i < selectCount; i++)
            {
                anim = MaterialList.SelectedItems[i] as IAnimation;
                if (anim != null && anim.AnimationExtendType == AnimationExtendType.Header)
                {
                    if (anim.IsExtend)
                    {
                        // An extended header is followed by its frames in Items. For example, a
                        // header at index 4 with ExpandedCount 3 changes items 4, 5 and 6.
                        int startIndex = MaterialList.Items.IndexOf(anim);
                        int count = anim.ExpandedCount;
                        for (int j = 0; j < count; j++)
                        {
                            PbMaterialMgr.SetTo3DLogic(MaterialList.Items[startIndex + j] as IMaterial, isSetTo3D);
                            materialList.Add(MaterialList.Items[startIndex + j]);
                        }
                    }
                    else
                    {
                        PbMaterialMgr.SetTo3DLogic(anim as IMaterial, isSetTo3D);
                        materialList.Add(anim);

                    }
                }
                else if (anim == null || anim.AnimationExtendType != AnimationExtendType.Follower)
                {
                    im = MaterialList.SelectedItems[i] as IStillPicture;
                    if (im == null || StillOrientationEnum.vSignal == im.Orientation)
                    {
                        PbMaterialMgr.SetTo3DLogic(MaterialList.SelectedItems[i] as IMaterial, isSetTo3D);
                        materialList.Add(MaterialList.SelectedItems[i]);
                    }
                }
            }
            #endregion get all selected item and execute 2D-3D roating
            CreateChangeThumbnailTask();
        }

        /// <summary>
        /// Does nothing when materialList is empty. The task receives its own copy of the list's
        /// entries. materialList keeps its contents until the task reports its end, which is what
        /// stops new rotations and 3D changes in the meantime.
        /// </summary>
        private void CreateChangeThumbnailTask()
        {
            if (materialList.Count > 0)
            {
                changeThumbnailTask = new AttachImageTaskCommand();
                changeThumbnailTask.Priority = TaskPriority.Medium;
                changeThumbnailTask.TaskWorking += new TaskWorkingEventHandler(changeThumbnailTask_TaskWorking);
                changeThumbnailTask.TaskWorkEnded += new TaskWorkEndedEventHandler(changeThumbnailTask_TaskWorkEnded);
                changeThumbnailTask.AttachImageMaterialList.AddRange(materialList);
                ThreadTaskManager.Instance.AddCommand(changeThumbnailTask);
            }
        }

        /// <summary>
        /// Emptying materialList here allows the next rotate or 3D action.
        /// </summary>
        void changeThumbnailTask_TaskWorkEnded(object sender, TaskWorkEndedEventArgs e)
        {
            materialList.Clear();
            changeThumbnailTask = null;
        }

        /// <summary>
        /// Called from the task's thread. It marshals itself onto the UI thread with a synchronous
        /// Send-priority Invoke and returns. On the UI thread the new thumbnail is applied only if
        /// the material is still in the collection, so results for removed materials are dropped.
        /// </summary>
        void changeThumbnailTask_TaskWorking(object sender, TaskWorkingEventArgs e)
        {
            AttachImageTaskWorkingEventArgs arg = e as AttachImageTaskWorkingEventArgs;
            if (arg.Material != null)
            {
                if (!this.Dispatcher.CheckAccess())
                {
                    this.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Send, new TaskWorkingEventHandler(this.changeThumbnailTask_TaskWorking), sender, e);
                    return;
                }
            }
            if (PbMaterialMgr.GetMaterialCollection().IndexOf(arg.Material) >= 0)
            {
                arg.Material.ThumbnailImage = arg.ImageSource;
            }
        }

        /// <summary>
        /// Rotates only still pictures that were not originally 3D and have no 3D frame structure,
        /// and queues their thumbnails for a rebuild. The project is marked changed whenever the
        /// selection is non-empty, even if no item qualified.
        /// </summary>
        private void MenuRotate90_Click(object sender, RoutedEventArgs e)
        {
            if (materialList.Count > 0)
                return;
            for (int i = 0; i < MaterialList.SelectedItems.Count; i++)
            {
                IStillPicture im = MaterialList.SelectedItems[i] as IStillPicture;
                if (im != null && im.IsOriginal3D == false && im.TreeDFrameStructure == TreeDStructureInfoEnum.Off)
                {
                    PbMaterialMgr.TurnLeft(im);
                    materialList.Add(im);
                }
            }

            CreateChangeThumbnailTask();
            if (MaterialList.SelectedItems.Count > 0)
            {
                PbProjectMgr.SetProjectChanged(WindowHandleGetter.GetWindowHandle(Application.Current.MainWindow));
            }
        }
        /// <summary>
        /// Same rules as MenuRotate90_Click, turning the other way.
        /// </summary>
        private void MenuRotateMinus90_Click(object sender, RoutedEventArgs e)
        {
            if (materialList.Count > 0)
                return;
            for (int i = 0; i < MaterialList.SelectedItems.Count; i++)
            {
                IStillPicture im = MaterialList.SelectedItems[i] as IStillPicture;
                if (im != null && im.IsOriginal3D == false && im.TreeDFrameStructure == TreeDStructureInfoEnum.Off)
                {
                    PbMaterialMgr.TrunRight(im);
                    materialList.Add(im);
                }
            }
            CreateChangeThumbnailTask();
            if (MaterialList.SelectedItems.Count > 0)
            {
                PbProjectMgr.SetProjectChanged(WindowHandleGetter.GetWindowHandle(Application.Current.MainWindow));
            }
        }

        /// <summary>
        /// Deletes the selected materials and skips followers, since they belong to a header that
        /// is itself removable. The items are gathered into primaryCollect first, so the removal
        /// loop does not iterate SelectedItems while the list changes. A Delete message is
        /// broadcast and the project marked changed only when something was collected.
        /// </summary>
        private void MenuDelete_Click(object sender, RoutedEventArgs e)
        {
            if (MaterialList.SelectedItems.Count > 0)
            {
                Collection<object> primaryCollect = new Collection<object>();
                for (int i = 0; i < MaterialList.SelectedItems.Count; i++)
                {
                    IAnimation anim = MaterialList.SelectedItems[i] as IAnimation;
                    if (anim == null || AnimationExtendType.Follower != anim.AnimationExtendType)
                    {
                        primaryCollect.Add(MaterialList.SelectedItems[i]);
                    }
                }
                foreach (object obj in primaryCollect)
                {
                    MaterialAdvanceBase mateadv = obj as MaterialAdvanceBase;
                    PbMaterialMgr.RemoveMaterial(mateadv);
                }
                if (primaryCollect != null && primaryCollect.Count > 0)
                {
                    MessagerManager.MaterialExpandChanged(this, MaterialExpandChangedType.Delete);
                    PbProjectMgr.SetProjectChanged(WindowHandleGetter.GetWindowHandle(Application.Current.MainWindow));
                }
            }
        }
        #endregion "event handler to deal with all kind of menu event "




        #region "Menu Items Check status when double click item to preview"

        /// <summary>
        /// Turns menu entries on according to the selection. The simple checks only ever set a flag
        /// to true, so MenuStatusArgs must start from its default values. The rotate and 3D helpers
        /// set their flags both ways. ExtendMore and MenuExtendShow share the same condition.
        /// </summary>
        private void CheckMenuStatusAccordingItem(object sender, RoutedEventArgs e)
        {
            MenuStatusArgs states = e as MenuStatusArgs;
            if (states != null)
            {
                if (MaterialList.SelectedItems.Count == 1)
                {
                    states.PreviewEnable = true;
                }
                if (HasImageItemSelected())
                {
                    this.IsRotateMenuEnable(ref states);
                }
                if (this.HasUnExpandedVideo())
                {
                    states.ExtendMoreMenuEnable = true;
                }
                if (this.HasExpandedVideo())
                {
                    states.CloseMoreMenuEnable = true;
                }
                if (HasUnExpandedVideo())
                {
                    states.MenuExtendShowEnable = true;
                }
                if (DeleteMenuEnable())
                {
                    states.DeleteMaterialEnable = true;
                }

                IsSetTo3DMenuEnable(ref states);

            }
        }
        /// <summary>
        /// True when at least one selected animation header is not yet extended.
        /// </summary>
        private bool HasUnExpandedVideo()
        {
            bool result = false;
            for (int i = 0; i < MaterialList.SelectedItems.Count; i++)
            {
                IAnimation anime = MaterialList.SelectedItems[i] as IAnimation;
                if (anime != null && anime.IsExtend == false && AnimationExtendType.Header == anime.AnimationExtendType)
                {
                    result = true;
                    break;
                }
            }
            return result;
        }

        /// <summary>
        /// Called only when a still picture is selected. result stays true until an item is found
        /// that is not a video, was not originally 3D and has its frame structure off; rotation is
        /// enabled only when such an item exists. For example, [video, 2D still] enables rotation.
        /// The loop stops at the first item that is not a material, keeping the answer reached so
        /// far.
        /// </summary>
        private void IsRotateMenuEnable(ref MenuStatusArgs menuStatus)
        {
            if (MaterialList.SelectedItems.Count <= 0)
            {
                return;
            }
            bool result = true;
            for (int i = 0; i < MaterialList.SelectedItems.Count; i++)
            {
                IMaterialAdvanceBase material = MaterialList.SelectedItems[i] as IMaterialAdvanceBase;
                if (null == material)
                {
                    break;
                }

                // Rotate is not support video
                if (MaterialType.Video != material.Type && material.IsOriginal3D == false && material.TreeDFrameStructure == TreeDStructureInfoEnum.Off)
                {
                    result = false;
                }
            }
            if (result == true)
            {
                menuStatus.RotateEnable = false;
                menuStatus.RotateMinusEnable = false;
                return;
            }
            menuStatus.RotateEnable = true;
            menuStatus.RotateMinusEnable = true;

        }
        /// <summary>
        /// Only the first selected animation decides the answer, because the loop breaks after it.
        /// For example, with a closed header followed by an extended header, the result is false. A
        /// follower, or an extended header, in that first position gives true.
        /// </summary>
        private bool HasExpandedVideo()
        {
            bool result = false;
            for (int i = 0; i < MaterialList.SelectedItems.Count; i++)
            {
                IAnimation anim = MaterialList.SelectedItems[i] as IAnimation;
                if (anim != null)
                {
                    if (AnimationExtendType.Follower == anim.AnimationExtendType || (anim.AnimationExtendType == AnimationExtendType.Header && anim.IsExtend == true))
                    {
                        result = true;
                    }
                    break;
                }
            }
            return result;
        }
        /// <summary>
        /// True as soon as any selected item is a still picture.
        /// </summary>
        private bool HasImageItemSelected()
        {
            bool result = false;
            for (int i = 0; i < MaterialList.SelectedItems.Count; i++)
            {
                IStillPicture image = MaterialList.SelectedItems[i] as IStillPicture;
                if (image != null)
                {
                    result = true;
                    break;
                }
            }
            return result;
        }
        /// <summary>
        /// True when any selected item is a still picture or an animation header. A selection made
        /// only of followers cannot be deleted.
        /// </summary>
        private bool DeleteMenuEnable()
        {
            bool result = false;
            for (int i = 0; i < MaterialList.SelectedItems.Count; i++)
            {
                IMaterialAdvanceBase MaterialAdv = MaterialList.SelectedItems[i] as IMaterialAdvanceBase;
                if (MaterialAdv is IStillPicture)
                {
                    result = true;
                    break;
                }

                IAnimation anim = MaterialList.SelectedItems[i] as IAnimation;
                if (anim != null && AnimationExtendType.Header == anim.AnimationExtendType)
                {
                    result = true;
                    break;
                }

            }
            return result;
        }
        /// <summary>
        /// CheckIsSetTo3DMenuEnable 
        /// </summary>
        /// <param name="menuStatus"></param>
        private void IsSetTo3DMenuEnable(ref MenuStatusArgs menuStatus)
        {
            if (MaterialList.SelectedItems.Count <= 0)
            {
                return;
            }

            bool result = true;
            bool resultDisable = true;
            for (int i = 0; i < MaterialList.SelectedItems.Count; i++)
            {
                IMaterialAdvanceBase material = MaterialList.SelectedItems[i] as IMaterialAdvanceBase;
                // The scan stops at the first item that is not a material, or once both flags are
                // false, since nothing later can change them.
                if (null == material || (!result && !resultDisable))
                {
                    break;
                }

                if (!material.IsOriginal3D)
                {
                    if ((material is IAnimation && (material as IAnimation).AnimationExtendType == AnimationExtendType.Header)
                        || (material is IStillPicture && (StillOrientationEnum.vSignal == material.Orientation)))
                    {
                        result = false;
                    }

                    if (material.TreeDFrameStructure == TreeDStructureInfoEnum.Off)
                    {
                        if ((MaterialType.StillPicture == material.Type)
                        && (StillOrientationEnum.vSignal == material.Orientation))
                        {
                            resultDisable = false;
                        }
                        else if (MaterialType.Video == material.Type)
                        {
                            resultDisable = false;
                        }
                    }
                }
            }

            if (result == true)
            {
                menuStatus.SetTo3DEnable = false;
            }
            else
            {
                menuStatus.SetTo3DEnable = true;
            }

            if(result == false && resultDisable == true)
            {
                menuStatus.SetTo3DChecked = true;
            }
            else
            {
                menuStatus.SetTo3DChecked = false;
            }

        }


        /// <summary>
        /// Returns only the paths not already in MaterialCollection. If any were dropped, it shows
        /// one information box; it does not show it when another dialog already has HasModelDlgShow
        /// set. The flag is raised around the box so that drags are ignored while it is up.
        /// </summary>
        private MaterialArrayList SiftFilePath(MaterialArrayList files)
        {
            bool hasExist = false;
            MaterialArrayList returnArray = new MaterialArrayList();
            foreach (string str in files)
            {
                if (!MaterialCollection.CheckMaterialExist(str))
                {
                    returnArray.Add(str);
                }
                else
                {
                    hasExist = true;
                }
            }
            if (hasExist && !this.HasModelDlgShow)
            {
                this.HasModelDlgShow = true;
                PbMessageBox.ShowAllMaterialInTrayInfo(Application.Current.MainWindow as IMessageBoxParent);
                this.HasModelDlgShow = false;
            }
            return returnArray;
        }
        #endregion
        /// <summary>
        /// 更新菜单状态
        /// </summary>
        private void CheckMenu()
        {
            if (MaterialCollection.AnimationCount > 0)
            {
                int animeCount = MaterialCollection.AnimationCount;
                int extendAnimeCount = MaterialCollection.ExpandAnimationCount;
                if (extendAnimeCount == animeCount)
                {
                }
                else
                {
                }
            }
            else
            {
                int extendAnimeCount = MaterialCollection.ExpandAnimationCount;
                if (extendAnimeCount == 0)
                {
                }
                else
                {
                }
            }
        }


        /// <summary>
        /// 开始添加素材
        /// </summary>
        public void StartAddMaterial()
        {
            // Empties the thumbnail cache and the material list before a new folder is loaded. The
            // collection is queued at SystemIdle so that it runs after pending UI work.
            PbMaterialMgr.GetFileThumbnails().Clear();
            PbMaterialMgr.ClearIexploreMaterial();

            this.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.SystemIdle, new ThreadStart(delegate()
            {
                ForceGC();
            }));

            if (m_MaterialPaths != null && m_MaterialPaths.Count > 0)
            {
                #region "use new added AddMaterialProgress instead"
                // The progress window is built with a zero window handle and this control as its
                // owner. It reports completion through MaterialAddEnd, handled by
                // OnMaterialAddEnd.
                this.m_ProgressWin = new PbControls.AddMaterialProgressEx(m_MaterialPaths, (IntPtr)0, this);
                this.m_ProgressWin.MaterialAddEnd += new d_MaterialAddEnd(this.OnMaterialAddEnd);
                this.m_ProgressWin.StartAdding();
                this.IsAddMaterialEnd = AddMaterialEndEnum.Doing;
                #endregion
            }
        }

        /// <summary>
        /// 执行添加素材
        /// </summary>
        /// <param name="FileNames">素材</param>
        /// <param name="IsExchange">是否替换</param>
        private void ExcuteAddMaterial(MaterialArrayList fileNames, bool isExchange)
        {
            MaterialArrayList materialArrayList = fileNames;
            this.m_MaterialPaths = materialArrayList;
            if (this.m_ProgressWin != null)
            {
                this.m_ProgressWin.CancelAddMaterial(true);
                this.m_bNeedAddNewMaterial = true;
            }
            else
            {
                StartAddMaterial();
            }
            if (materialArrayList.Count <= 0)
            {
                this.IsAddMaterialEnd = AddMaterialEndEnum.IsEnd;
            }
        }
        /// <summary>
        /// Cleans up when the user leaves the tray. If an add is running, the cleanup is deferred:
        /// the add is cancelled and m_bHasLeftMaterialTray tells OnMaterialAddEnd to clear the
        /// cache once it ends.
        /// </summary>
        public void OnLeaving()
        {
            if (this.m_ProgressWin != null)
            {
                this.m_ProgressWin.CancelAddMaterial(true);
                this.m_bHasLeftMaterialTray = true;
            }
            else
            {
                PbMaterialMgr.GetFileThumbnails().Clear();
                PbMaterialMgr.ClearIexploreMaterial();
                this.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.SystemIdle, new ThreadStart(() =>
                {
                    ForceGC();
                }));
            }
        }
        private MaterialArrayList m_MaterialPaths;
        private bool m_bHasLeftMaterialTray = false;
        private bool m_bNeedAddNewMaterial = false;

        public enum AddMaterialEndEnum
        {
            Doing, IsEnd
        }
        /// <summary>
        /// A public field, not a property, so no change notification is raised.
        /// </summary>
        public AddMaterialEndEnum IsAddMaterialEnd = AddMaterialEndEnum.Doing;
        #region IFolderView Members relating action of add new material
        public void OnEnter()
        {
            return;//目前沒有任何實作
        }
        /// <summary>
        /// Called when the progress window finishes or is cancelled, possibly off the UI thread, so
        /// the work is posted to the dispatcher. It detaches from and disposes the window, sets
        /// IsEnd and broadcasts Init. It then runs any deferred leave cleanup before restarting
        /// with pending paths, so a restart always comes after the clear.
        /// </summary>
        private void OnMaterialAddEnd(object sender, TaskWorkingEventArgs e)
        {
            this.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Send, new ThreadStart(delegate
            {
                m_ProgressWin.MaterialAddEnd -= new d_MaterialAddEnd(this.OnMaterialAddEnd);
                m_ProgressWin.Dispose();
                m_ProgressWin.Owner = null;
                m_ProgressWin = null;
                this.IsAddMaterialEnd = AddMaterialEndEnum.IsEnd;
                MessagerManager.MaterialExpandChanged(this, MaterialExpandChangedType.Init);

                if (this.m_bHasLeftMaterialTray)
                {
                    PbMaterialMgr.GetFileThumbnails().Clear();
                    PbMaterialMgr.ClearIexploreMaterial();
                    this.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.SystemIdle, new ThreadStart(delegate()
                    {
                        ForceGC();
                    }));
                    this.m_bHasLeftMaterialTray = false;
                }

                if (this.m_bNeedAddNewMaterial)
                {
                    // StartAddMaterial uses m_MaterialPaths, which ExcuteAddMaterial set to the
                    // newest request.
                    this.StartAddMaterial();
                    this.m_bNeedAddNewMaterial = false;
                }
            }));
        }

        public void ShowAddMaterialProgress(MaterialArrayList fileNames)
        {
            ExcuteAddMaterial(fileNames, false);
        }
        #endregion IFolderView Members relating action of add new material

        /// <summary>
        /// When items exist but none is selected, selects the first item, scrolls to its container
        /// and focuses it. If the container has not been generated yet, only SelectedIndex is set.
        /// </summary>
        private void SetFirstItemSelected(object sender, EventArgs args)
        {
            if (this.MaterialList.Items != null && this.MaterialList.Items.Count > 0 && this.MaterialList.SelectedItems.Count == 0)
            {

                ThumbnailViewPanel lvPanel = this.MaterialList.ItemsPanel.LoadContent() as ThumbnailViewPanel;
                // sometimes scrollbar doesn't set to the beginning
                // which show some item is selected in 9 items. we want to keep user's action
                // on the first time.
                if (lvPanel != null)
                    lvPanel.SetVerticalOffset(0);
                this.MaterialList.SelectedIndex = 0;
                ListViewItem lvItem = ActiveListView.ItemContainerGenerator.ContainerFromItem(this.MaterialList.Items[0]) as ListViewItem;
                if (lvItem != null)
                {
                    this.MaterialList.ScrollIntoView(lvItem);
                    lvItem.IsSelected = true;
                    lvItem.Focus();
                }
            }
        }
        /// <summary>
        /// Like SetFirstItemSelected, without scrolling or focus.
        /// </summary>
        public void SetDefaultItem()
        {
            if (this.MaterialList.Items != null && this.MaterialList.Items.Count > 0 && this.MaterialList.SelectedItems.Count == 0)
            {
                this.MaterialList.SelectedIndex = 0;
                ListViewItem lvItem = ActiveListView.ItemContainerGenerator.ContainerFromItem(this.MaterialList.Items[0]) as ListViewItem;
                if (lvItem != null)
                {
                    lvItem.IsSelected = true;
                }
            }
        }
        private void OnPreviewMouseDown(object sender, MouseEventArgs e)
        {
        }
        private void OnItemContainerLoaded(object sender, EventArgs e)
        {
        }
        private void OnMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
        }
        private void OnDragLeaveTray(object sender, DragEventArgs e)
        {
            // Removes the drag preview that OnMaterialListDragOver asked the list to show.
            MaterialList.ReleaseDragItem();
        }
        private void OnDropTray(object sender, DragEventArgs e)
        {
            MaterialList.ReleaseDragItem();
        }
        /// <summary>
        /// Select Folder Form TreeView Area
        /// </summary>
        public void OnSelectedFolderChanged(String strPath)
        {
            // 找到路径，然后就可寻得该路径下面的图片或Video
            AddMaterialInCurrentDir(strPath);
        }
        /// <summary>
        /// Collects the supported files in a single folder, without subfolders.
        /// PBEnvironment.CracbTrayReg chooses which FileFinder method is used. The sorted list is
        /// handed to the add pipeline at SystemIdle. An empty but non-null list still goes through
        /// ExcuteAddMaterial, which sets IsEnd; a null list sets IsEnd directly.
        /// </summary>
        private void AddMaterialInCurrentDir(String strDir)
        {
            FileFinder fileFinder = new FileFinder();
            if (PBEnvironment.CracbTrayReg == 0)
            {
                fileFinder.FoundFileinCurrentFolder(strDir);
            }
            else
            {
                string[] currentDir = { strDir };
                fileFinder.FoundFile(currentDir, DirectoryLevel.Current);
            }

            MaterialArrayList fList = fileFinder.MaterialList;
            if (fList != null)
                fList.Sort();

            // IsSelectionEmpty is true when nothing is selected (see AnyitemSelectedChange), so
            // an empty folder sets it.
            if (fList == null || fList.Count <= 0)
                IsSelectionEmpty = true;

            this.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.SystemIdle, new ThreadStart(delegate()
            {
                if (fList != null)
                {
                    this.IsAddMaterialEnd = AddMaterialEndEnum.Doing;
                    ShowAddMaterialProgress(fList);
                }
                else
                {
                    this.IsAddMaterialEnd = AddMaterialEndEnum.IsEnd;
                }
            }));
        }
        /// <summary>
        /// Undoes the constructor's registrations and menu wiring, releases bindings and shared
        /// templates through Dispose, and then clears PbSourceMgr.MeterialArea.
        /// </summary>
        public void UnIntialize()
        {
            PbMaterialMgr.UnRegisteExtendIntervalChanged(new ExtendIntervalChangedEventHandler(OnExtendIntervalChanged));

            MessagerManager.UnRegisteMessager(this);
            UnregisterItemMenuEventHandler();

            MaterialList.ContainerItemMouseDoubleClicked -= MaterialList_ContainerItemMouseDoubleClicked;
            MaterialList.ContainerItemLoaded -= MaterialList_ContainerItemLoaded;

            Dispose(); //while change to other Area ,don't reDispose.
            PbSourceMgr.MeterialArea = null;
        }
        /// <summary>
        /// Looks up only the first entry of the list, treated as a path string.
        /// </summary>
        public IMaterialAdvanceBase FindMaterialItem(MaterialArrayList materialList)
        {
            IMaterialAdvanceBase item = null;
            item = MaterialCollection.FindMaterial(materialList[0] as String);
            return item;
        }

        /// <summary>
        /// Clear All of ListItem's Selected State.
        /// to Prevent user operate item while item not
        /// in tray region.
        /// </summary>
        public void ClearItemsSelectedState()
        {
            // Clears both the WPF selection and the list's own SelectedRemoveItems.
            MaterialList.UnselectAll();
            MaterialList.SelectedRemoveItems = null;
        }

        public void SortByTakenDate()
        {
            // true sorts by the date a picture was taken; SortByFileName passes false to sort by
            // name.
            PbMaterialMgr.SortIexploreMaterials(true);
        }
        public void SortByFileName()
        {
            PbMaterialMgr.SortIexploreMaterials(false);
        }
        public void OnMaterialSelectedChanged()
        {
        }

        #region  property changed event

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Raised only when at least one handler is attached.
        /// </summary>
        private void OnPropertyChanged(string propertyName)
        {
            if (this.PropertyChanged != null)
            {
                this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
        #endregion

        #region IMessager members
        /// <summary>
        /// Both messages simply refresh the menu state.
        /// </summary>
        public void OnMaterialExpandChanged(object sender, MessageEventArgs e)
        {
            this.CheckMenu();
        }
        public void OnMaterialChanged(object sender, MessageEventArgs e)
        {
            this.CheckMenu();
        }
        #endregion IMessager members

        #region IDisposable Members
        public void Dispose()
        {
            #region Binding Items Source for able to Enter Briradex.PoolBar.Area.Material.FolderView After Release Project and reLoad.
            // Unbinding lets a later FolderView bind the manager's items again, and clearing
            // ItemsSource releases the collection's hold on this list.
            PbMaterialMgr.BindingItemsControl(null);
            MaterialList.ItemsSource = null; // Fix folderview instance not Released.
            #endregion Binding Items Source for able to Enter Briradex.PoolBar.Area.Material.FolderView After Release Project and reLoad.

            // These are static, so this also clears them for any other live instance.
            stillPictureTemplate = null;
            animationTemplate = null;
            animationExtendTemplate = null;
            stillPictureStyle = null;
            animationHeaderStyle = null;
            animationExpandedStyle = null;
            pictureTemplate = null;
            pictureTurnedTemplate = null;

            // Runs every detach lambda that LoadThumbnail has added, unhooking AttachImage from
            // each thumbnail task still queued.
            if (this.m_TaskWorkingEventUnreg != null)
            {
                m_TaskWorkingEventUnreg(null, null);
            }
        }
        #endregion


        /// <summary>
        /// Starts the same drag as OnDrag_MouseMove when the pointer leaves while an item is
        /// clicked. It has no movement threshold and does not force a selection, so only items
        /// already selected are dragged.
        /// </summary>
        private void OnMaterialListPreDragLeave(object sender, DragEventArgs e)
        {
            if (materialItemMenu.MenuShown == false &&
                //Subchrome : scroll bar
                    !(e.OriginalSource is Microsoft.Windows.Themes.ScrollChrome) &&
                //if OriginalSource  is Thumb : then the item below : Thumb
                    !(e.OriginalSource is System.Windows.Controls.Primitives.Thumb) &&
                    MaterialList.SelectedItems != null &&
                // BlueInk Drag prevent item select twice.
                    MaterialList.IsItemClicked == true && adorner.IsDragSelecting == false)
            {
                ActiveListView.PrepareDragItem = true;
                string Format = "PbCore.StillPicture";
                DataObject objItems = new DataObject();
                MaterialList.IsItemClicked = false;
                objItems.SetData(Format, MaterialList.SelectedItems);
                //    %UNHANDLED_EXCEPTION% : if use drag from insert tray , it don't have Mouse Message. it will cause UNHANDLED_EXCEPTION.
                try
                {
                    DragDrop.DoDragDrop(MaterialList, objItems, DragDropEffects.All);

                }
                catch
                {
                }
                ClearItemsSelectedState();
            }
        }

        /// <summary>
        /// 1. move to touchMove will select item, so we have to solve it.
        ///    note : Touch's Selection will earlier be trigger.
        /// 2. bug  : due to pickwhip event rise late to selection action, we have to
        ///    actively select the item by scan whole item's data and synchronize with mouse position.
        ///    and it also suit for touch.(notes : item's data must pass pocket by dragEventArgs)
        /// </summary>
        /// <param name="touchPointInMaterialList"></param>
        private void ForceSelectItemBeforeDrag(Point touchPointInMaterialList)
        {
            HitTestResult hitTestResult = VisualTreeHelper.HitTest(MaterialList, touchPointInMaterialList);
            if (hitTestResult != null)
            {
                ListViewItem listViewItem = PbVisualTreeHelp.FinVisualParent<ListViewItem>(hitTestResult.VisualHit);
                if (listViewItem != null && listViewItem.IsSelected != true)
                    listViewItem.IsSelected = true;
            }
        }

        /// <summary>
        /// Reads the first two touches captured within the list. With two fingers down it only
        /// records their points. With one finger it decides once per touch between scrolling and
        /// dragging: vertical movement over 32 units scrolls, and horizontal movement over 32 units
        /// tries to start a drag. For example, down at (50,50) then (60,90) scrolls, while (90,60)
        /// tries a drag.
        /// </summary>
        private void OnMaterialListTouchMove(object sender, TouchEventArgs e)
        {
            IEnumerator<TouchDevice> items;
            items = MaterialList.TouchesCapturedWithin.GetEnumerator();
            items.MoveNext();
            if (items.Current != null)
            {
                firstTouchPoint = items.Current.GetTouchPoint(MaterialList);
            }         
            items.MoveNext();
            if (items.Current != null)
            {
                secondTouchPoint = items.Current.GetTouchPoint(MaterialList);
            }
            else
            {
                TouchPoint movingTouchPoint = e.GetTouchPoint(MaterialList);

                // The decision is taken only while the state is still None;
                // OnMaterialListTouchDown resets it for each new touch.
                if (movingTouchPoint != null && touchPoint != null && touchScrollAndDragState == TouchScrollAndDragState.None)
                {
                    if (Math.Abs(movingTouchPoint.Position.Y - touchPoint.Position.Y) > 32)
                    {
                        touchScrollAndDragState = TouchScrollAndDragState.Scrolling;
                    }
                    else if (Math.Abs(movingTouchPoint.Position.X - touchPoint.Position.X) > 32)
                    {
                        if (!materialItemMenu.MenuShown && !(e.OriginalSource is Microsoft.Windows.Themes.ScrollChrome) && !(e.OriginalSource is System.Windows.Controls.Primitives.Thumb))
                        {
                            // [Original] now just support drag item do
                            // DragDrop.DoDragDrop before menu show.
                            ForceSelectItemBeforeDrag(touchPoint.Position);

                            if (MaterialList.SelectedItems != null &&
                                MaterialList.SelectedItems.Count > 0 &&
                                MaterialList.IsItemClicked == true &&
                                adorner.IsDragSelecting == false)
                            {
                                this.touchScrollAndDragState = TouchScrollAndDragState.Dragging;
                                ActiveListView.PrepareDragItem = true;
                                string Format = "PbCore.StillPicture";
                                DataObject objItems = new DataObject();
                                MaterialList.IsItemClicked = false;
                                objItems.SetData(Format, MaterialList.SelectedItems);
                                //    %UNHANDLED_EXCEPTION% : if use drag from insert tray , it don't have Mouse Message. it will cause UNHANDLED_EXCEPTION.
                                try
                                {
                                    DragDrop.DoDragDrop(MaterialList, objItems, DragDropEffects.All);

                                }
                                catch
                                {
                                }
                                // After the drag returns, the first touch still captured within
                                // the list is handed to the adorner.
                                items = MaterialList.TouchesCapturedWithin.GetEnumerator();
                                items.MoveNext();
                                if (items.Current != null)
                                {
                                    this.adorner.CaptureTouch(items.Current);
                                }
                                ClearItemsSelectedState();
                            }
                        }
                        // A horizontal move that could not start a drag falls back to scrolling,
                        // so later moves in the same touch are not tested again.
                        if (this.touchScrollAndDragState == TouchScrollAndDragState.None)
                        {
                            this.touchScrollAndDragState = TouchScrollAndDragState.Scrolling;
                        }
                    }
                }
            }
            
            // Always handled, so the touch move does not reach further handlers.
            e.Handled = true;
        }


        /// <summary>
        /// Lets the selection adorner capture the first touch captured within the list.
        /// </summary>
        private void OnItemsPanelTouchDown(object sender, TouchEventArgs e)
        {
            IEnumerator<TouchDevice> items;
            items = MaterialList.TouchesCapturedWithin.GetEnumerator();
            items.MoveNext();
            if (items.Current != null)
            {
                this.adorner.CaptureTouch(items.Current);
            }
        }

        /// <summary>
        /// Resets the scroll/drag decision and records the start point that TouchMove measures
        /// against. A second, different finger makes the list capture both devices, which puts the
        /// two-finger branch of TouchMove into effect.
        /// </summary>
        private void OnMaterialListTouchDown(object sender, TouchEventArgs e)
        {
            this.touchScrollAndDragState = TouchScrollAndDragState.None;
            if (firstTouchDevice == null)
            {
                this.firstTouchDevice = e.TouchDevice;
            }
            else if (firstTouchDevice != e.TouchDevice)
            {
                MaterialList.CaptureTouch(firstTouchDevice);                
                MaterialList.CaptureTouch(e.TouchDevice);
            }
            touchPoint = e.GetTouchPoint(MaterialList);
        }

        /// <summary>
        /// The slider value is copied into Tag each time it changes.
        /// </summary>
        private void OnSizeSlider_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            MaterialSizeSlider.Tag = MaterialSizeSlider.Value;
        }
        private TouchPoint touchPoint;
        private TouchDevice firstTouchDevice;
        private TouchPoint firstTouchPoint;
        private TouchPoint secondTouchPoint;
        /// <summary>
        /// firstTouchID and secondTouchID are never assigned by these methods; distance is only
        /// reset to 0 in OnMaterialListTouchUp.
        /// </summary>
        private int firstTouchID;
        private int secondTouchID;
        private double distance;
        /// <summary>
        /// None until a single-finger move crosses 32 units. It becomes Scrolling or Dragging and
        /// then stays fixed until the next touch down.
        /// </summary>
        private TouchScrollAndDragState touchScrollAndDragState = TouchScrollAndDragState.None;
        private enum TouchScrollAndDragState
        {
            None, Scrolling, Dragging
        }


        /// <summary>
        /// While a second captured touch remains, the tracked first device is kept. Otherwise the
        /// first device and distance are reset, so the next touch down becomes the new first
        /// device.
        /// </summary>
        private void OnMaterialListTouchUp(object sender, TouchEventArgs e)
        {
            IEnumerator<TouchDevice> items;
            items = MaterialList.TouchesCapturedWithin.GetEnumerator();
            items.MoveNext();
            items.MoveNext();
            if (items.Current != null)
            {
                return;
            }
            this.distance = 0;
            this.firstTouchDevice = null;

        }

        private void OnItemsPanelTouchMove(object sender, TouchEventArgs e)
        {
        }

        private void OnItemsPanelTouchUp(object sender, TouchEventArgs e)
        {
        }


        /// <summary>
        /// Selects every item in the list; OnUnCheckAll below clears both the WPF selection and
        /// SelectedRemoveItems.
        /// </summary>
        private void OnCheckAll(object sender, RoutedEventArgs e)
        {
            MaterialList.SelectAll();
        }

        private void OnUnCheckAll(object sender, RoutedEventArgs e)
        {
            MaterialList.UnselectAll();
            MaterialList.SelectedRemoveItems = null;
        }



        /// <summary>
        /// Detaches the panel handlers that OnItemContainerLoaded attached, so an unloaded panel no
        /// longer drives thumbnail loading.
        /// </summary>
        private void OnItemContainerUnloaded(object sender, RoutedEventArgs e)
        {
            VirtualizingWrapPanel panel = sender as VirtualizingWrapPanel;
            if (panel != null)
            {
                panel.ArrangePanelChildHappened -= new ArrangePanelChildEventHandler(onVirtualizingPanelArrangeChild);
                panel.CleanUpPanelChildHappened -= new CleanUpPanelChildEventHandler(onVirtualizingPanelCleanUpChild);
            }
        }

        //for touch or mouse event
        private void OnPreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            // When the press lands on the items panel, records the start point in panel
            // coordinates and gives the adorner the list's scrollbar for rubber-band selection.
            // The adorner must already exist, as created in OnItemContainerLoaded.
            Panel listPanel = null;

            if (sender is Panel)
            {
                listPanel = sender as Panel;
                adorner.SetStartPoint(e.GetPosition(listPanel));
                adorner.SetScrollBar(MaterialList.InnerScroll);
            }
        }

        private void OnItemContainerLoaded(object sender, RoutedEventArgs e)
        {
            // Hooks the virtualizing panel so that thumbnails follow containers as they are
            // arranged and recycled. It also creates a new selection adorner on the panel's
            // adorner layer, hidden until a selection drag starts. If the panel has no adorner
            // layer, the adorner is created but never shown.
            VirtualizingWrapPanel panel = sender as VirtualizingWrapPanel;
            if (panel != null)
            {
                panel.ArrangePanelChildHappened += new ArrangePanelChildEventHandler(onVirtualizingPanelArrangeChild);
                panel.CleanUpPanelChildHappened += new CleanUpPanelChildEventHandler(onVirtualizingPanelCleanUpChild);
            }

            Panel listPanel = sender as Panel;
            AdornerLayer layer = AdornerLayer.GetAdornerLayer(listPanel);

            adorner = new ListViewAdorner(listPanel);
            adorner.IsHitTestVisible = true;
            if (layer != null)
            {
                layer.Add(adorner);
            }
            adorner.Rectangle.Visibility = Visibility.Hidden;
        }


        /// <summary>
        /// When a container is arranged, restores its material's image from the thumbnail cache at
        /// SystemIdle. This happens only if the image is missing and the cache has an entry under
        /// the material's FilePath.
        /// </summary>
        private void onVirtualizingPanelArrangeChild(Control changeControl, int childIndex, double posX, double posY, double childWidth, double childHeight)
        {
            MaterialAdvanceBase material = changeControl.DataContext as MaterialAdvanceBase;
            this.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.SystemIdle, new ThreadStart(delegate()
            {
                if (material != null && material.ImageSource == null && PbMaterialMgr.GetFileThumbnails().ContainsKey(material.FilePath))
                {
                    material.ImageSource = PbMaterialMgr.GetFileThumbnails()[material.FilePath];
                }
            }));
        }

        /// <summary>
        /// When a container is cleaned up for reuse, drops its material's image at SystemIdle. The
        /// thumbnail cache still holds the image, so onVirtualizingPanelArrangeChild can restore it
        /// later.
        /// </summary>
        private void onVirtualizingPanelCleanUpChild(Control changeControl, int childIndex)
        {
            MaterialAdvanceBase material = changeControl.DataContext as MaterialAdvanceBase;
            this.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.SystemIdle, new ThreadStart(delegate()
            {
                if (material != null)
                {
                    material.ImageSource = null;
                }
            }));
        }
        #region ShortKey
        #region  shortcut function
        public void Unregistshortkey(object sender, RoutedEventArgs e)
        {
            // Clears every command and input binding on the root element, including ones this
            // control did not add.
            if (null != m_rootElement)
            {
                m_rootElement.CommandBindings.Clear();
                m_rootElement.InputBindings.Clear();
            }
        }

        /// <summary>
        /// Ctrl+A is ignored while a preview is open.
        /// </summary>
        private void ItemAllSelected_shortkey(object sender, RoutedEventArgs e)
        {
            if (this.previewWindow == null)
            {
                this.MaterialList.SelectAll();
            }
        }

        /// <summary>
        /// select all item when CTRL And A key up
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void AllSelected_shortkey(object sender, KeyEventArgs e)
        {
            //track the ctrl key state
            if (e.Key == Key.LeftCtrl || e.Key == Key.RightCtrl)
            {
                CtrlDown = true;
            }
            //select all item when CTRL And A key up
            else if (e.Key == Key.A && CtrlDown == true)
            {
                this.MaterialList.SelectAll();
            }
        }
        /// <summary>
        /// track the ctrl key state
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void UnAllSelected_shortkey(object sender, KeyEventArgs e)
        {
            //track the ctrl key state
            if (e.Key == Key.LeftCtrl || e.Key == Key.RightCtrl)
            {
                CtrlDown = false;
            }
        }
        #endregion //

        //for IsSelectionEmpty for filter setTo3D command to MaterialList
        private void AnyitemSelectedChange(object sender, SelectionChangedEventArgs e)
        {
            // IsSelectionEmpty is true exactly when the selection is empty.
            if (MaterialList.SelectedIndex == -1)
            {
                IsSelectionEmpty = true;
                return;
            }
            IsSelectionEmpty = false;
        }
        #endregion //shortkey



        private void OnItemLoaded(object sender, RoutedEventArgs e)
        {
        }

        private void OnItemUnloaded(object sender, RoutedEventArgs e)
        {
        }


        /// <summary>
        /// Queues a background thumbnail load only for a material that has none yet. Each call also
        /// adds a lambda to m_TaskWorkingEventUnreg, so Dispose can unhook AttachImage from the
        /// task.
        /// </summary>
        public void LoadThumbnail(MaterialAdvanceBase material)
        {
            if (material.ThumbnailImage == null)
            {
                AttachImageTaskCommand task = new AttachImageTaskCommand();
                task.TaskWorking += new TaskWorkingEventHandler(AttachImage);
                task.AttachImageMaterialList.Add(material);
                ThreadTaskManager.Instance.AddCommand(task);
                this.m_TaskWorkingEventUnreg += (object d, RoutedEventArgs e) =>
                {
                    task.TaskWorking -= AttachImage;
                };
            }
        }

        /// <summary>
        /// Called from the task thread and re-entered on the UI thread through a synchronous
        /// Send-priority Invoke. It stores the new thumbnail and caches the material's current
        /// ImageSource under its Filename. It then releases the facade material, since only the
        /// picture is needed afterwards.
        /// </summary>
        private void AttachImage(object sender, TaskWorkingEventArgs e)
        {
            if (!this.Dispatcher.CheckAccess())
            {
                this.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Send,
                    new TaskWorkingEventHandler(AttachImage),
                    sender, e);
            }
            else
            {
                AttachImageTaskWorkingEventArgs arg = e as AttachImageTaskWorkingEventArgs;
                if (arg != null && arg.Material != null)
                {
                    arg.Material.ThumbnailImage = arg.ImageSource;
                    // Kept by path, so a container scrolled away and back gets its picture again.
                    PbMaterialMgr.GetFileThumbnails()[arg.Material.Filename] = arg.Material.ImageSource;
                    arg.Material.ReleaseFacadeMaterial();
                }
            }
        }

        /// <summary>
        /// 清理 Lightbox
        /// </summary>
        private void RoutingReleaseLightBox()
        {
            previewWindow.ClosePreviewMaterial -= new MaterialPreview.PreviewMaterialCloseEventHandler(previewWindow_ClosePreviewMaterial);
            previewWindow.beforeCloseLightBox -= new MaterialPreview.BeforeCloseLightBoxEventHandler(previewWindow_beforeCloseLightBox);
            previewWindow.SwitchPicEvent -= new MaterialPreview.SwichPictureEventHandler(previewWindow_SwitchPicEvent);
        }

        /// <summary>
        /// GC
        /// </summary>
        private void ForceGC()
        {
            // Collect, wait for finalizers, then collect again, so objects freed by finalizers are
            // reclaimed in the second pass. It blocks the calling thread, so most callers queue it
            // at SystemIdle.
            GC.Collect();
            GC.WaitForPendingFinalizers();
            GC.Collect();
        }


        /// <summary>
        /// A private event used as a list of cleanup actions: LoadThumbnail adds one lambda per
        /// queued task and Dispose invokes them all.
        /// </summary>
        private event RoutedEventHandler m_TaskWorkingEventUnreg;
    }
}
