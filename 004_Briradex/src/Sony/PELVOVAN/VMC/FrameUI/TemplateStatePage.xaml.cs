/*
 * Lets the user pick a movie template by category and sends them on to the BGM or material state,
 * keeping the project aspect in step with 3D categories. The category list drives the template
 * list, and scrolling the template list moves the category highlight back. OnAnimationEnded
 * restores the selection from the current template and subscribes to the list area's background
 * and BGM events, which this page relays through its own events until OnLeave unsubscribes them.
 * Committing a template means SetSelectedTemplate followed by PbProjectMgr.SetTemplate. The detail
 * button seeds MovieConfigureBasePage from the project, shows a modal dialog and writes changes
 * back while it is open.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using Briradex.PoolBar.Area.TemplateView;
using Briradex.PoolBar.View.TemplateView;
using PbControls;
using PbCore;
using Poolbar.DataSource.TemplateData;
using System.Windows.Media;
using System.Windows.Threading;

namespace Sony.PELVOVAN.VMC.FrameUI
{
    /// <summary>
    /// TemplateStatePage.xaml の相互作用ロジック
    /// </summary>
    public partial class TemplateStatePage : System.Windows.Controls.UserControl, StateItem, ILocation, IDisposable, UIInterCmd
    {
        #region Priv

        private DispatcherTimer timerTemp = new DispatcherTimer();
        const string STRING_TRUE = "true";

        #endregion

        #region event

        /// <summary>
        /// this delegate is for switching the absolutepage
        /// </summary>
        public event FlickTo OnFlickTo;

        /// <summary>
        /// Backing field for DetailSettingEvent, raised directly by MovieSetting_Click; null when
        /// no handler is attached.
        /// </summary>
        PBottomAreaHandler delegateDetailSettingEvent;
        /// <summary>
        /// 详细设定事件。
        /// </summary>
        public event PBottomAreaHandler DetailSettingEvent
        {
            // Lock-free add: builds the combined delegate from a snapshot, and CompareExchange
            // stores it only if the field still holds that snapshot; otherwise another thread
            // changed the field in between and the loop retries with the fresh value.
            add
            {
                PBottomAreaHandler currentDelegate, originalDelegate;
                do
                {
                    originalDelegate = delegateDetailSettingEvent;
                    PBottomAreaHandler newDelegate = (PBottomAreaHandler)Delegate.Combine(originalDelegate, value);
                    currentDelegate = System.Threading.Interlocked.CompareExchange(
                        ref delegateDetailSettingEvent,
                        newDelegate,
                        originalDelegate);
                } while (currentDelegate != originalDelegate);
            }
            // Same compare-and-swap loop as add; Delegate.Remove yields null once the last handler
            // is gone, which is why every raise site checks for null.
            remove
            {
                PBottomAreaHandler currentDelegate, originalDelegate;
                do
                {
                    originalDelegate = delegateDetailSettingEvent;
                    PBottomAreaHandler newDelegate = (PBottomAreaHandler)Delegate.Remove(originalDelegate, value);
                    currentDelegate = System.Threading.Interlocked.CompareExchange(
                        ref delegateDetailSettingEvent,
                        newDelegate,
                        originalDelegate);
                } while (currentDelegate != originalDelegate);
            }
        }

        /// <summary>
        /// Backing field for OnSetMainFrameBackground, raised by OnAnimationEnded and by the
        /// SetMainFrameBackground relay.
        /// </summary>
        BackgroundChanged ExOnSetMainFrameBackground;
        /// <summary>
        /// 背景画面設定イベント
        /// </summary>
        public event BackgroundChanged OnSetMainFrameBackground
        {
            // Same retry-until-unchanged compare-and-swap as the DetailSettingEvent accessors.
            add
            {
                BackgroundChanged currentDelegate, originalDelegate;
                do
                {
                    originalDelegate = ExOnSetMainFrameBackground;
                    BackgroundChanged newDelegate = (BackgroundChanged)Delegate.Combine(originalDelegate, value);
                    currentDelegate = System.Threading.Interlocked.CompareExchange(
                        ref ExOnSetMainFrameBackground,
                        newDelegate,
                        originalDelegate);
                } while (currentDelegate != originalDelegate);
            }
            remove
            {
                BackgroundChanged currentDelegate, originalDelegate;
                do
                {
                    originalDelegate = ExOnSetMainFrameBackground;
                    BackgroundChanged newDelegate = (BackgroundChanged)Delegate.Remove(originalDelegate, value);
                    currentDelegate = System.Threading.Interlocked.CompareExchange(
                        ref ExOnSetMainFrameBackground,
                        newDelegate,
                        originalDelegate);
                } while (currentDelegate != originalDelegate);
            }
        }

        /// <summary>
        /// Backing field for OnChangeBGM, raised only from the ChangeBgm relay.
        /// </summary>
        BackgroundChanged ExOnChangeBGM;
        /// <summary>
        /// BGM変更イベント
        /// </summary>
        public event BackgroundChanged OnChangeBGM
        {
            add
            {
                BackgroundChanged currentDelegate, originalDelegate;
                do
                {
                    originalDelegate = ExOnChangeBGM;
                    BackgroundChanged newDelegate = (BackgroundChanged)Delegate.Combine(originalDelegate, value);
                    currentDelegate = System.Threading.Interlocked.CompareExchange(
                        ref ExOnChangeBGM,
                        newDelegate,
                        originalDelegate);
                } while (currentDelegate != originalDelegate);
            }
            remove
            {
                BackgroundChanged currentDelegate, originalDelegate;
                do
                {
                    originalDelegate = ExOnChangeBGM;
                    BackgroundChanged newDelegate = (BackgroundChanged)Delegate.Remove(originalDelegate, value);
                    currentDelegate = System.Threading.Interlocked.CompareExchange(
                        ref ExOnChangeBGM,
                        newDelegate,
                        originalDelegate);
                } while (currentDelegate != originalDelegate);
            }
        }

        #endregion

        /// <summary>
        /// Keeps the category highlight in step when the template list is scrolled; wired up in
        /// Page_Loaded.
        /// </summary>
        void TemplateListScrollChanged(int index)
        {
            this.categoryListArea.SetCategoryIndex(index);
        }
        #region IStateItem
        
        /// <summary>
        /// Stored and returned by Location; nothing else in this class reads it.
        /// </summary>
        private FlickDirection _location;
        private TemplateView m_TemplateView;
        public void PrepareData()
        {
        }

        /// <summary>
        /// Only writes a log entry; no handlers are detached here.
        /// </summary>
        public void Dispose()
        {
            SimpleLog.LogNormal("Template");
        }

        #endregion

        #region Public Functions
        public TemplateStatePage()
        {          
            InitializeComponent();      
        }

        #endregion

        #region Page Event Handler
         /// <summary>
         /// The null check guards against the list area not having been created when Loaded fires.
         /// </summary>
         void Page_Loaded(object sender, RoutedEventArgs e)
        {
            if (this.templateListArea != null)
            {
                this.templateListArea.TemplateListScrollChangedEvent += TemplateListScrollChanged;
            }
        }
        /// <summary>
        /// Marking the touch as handled stops the touch-up from bubbling to the page's ancestors.
        /// </summary>
        void OnTouchUpListview1(object sender, TouchEventArgs e)
        {
            e.Handled = true;
        }

        private void OnCategoryChange(object sender, TemplateCategoryAreaEventArgs args)
        {
            // Passes the new category index and its 3D flag to the template list before the aspect
            // is touched.
            this.templateListArea.TemplateCategoryChanged(args.SelectedCategoryIndex, args.Is3DTemplate);
            // The current aspect is captured before UpdateLabelInfo may switch it to 3D. Leaving a
            // 3D category then restores this value.
            // When the project is already 3D, the saved aspect is kept rather than overwritten
            // with 3D.
            if (PbProjectMgr.CurrentProject.Aspect != AspectType.Movie3D)
            {
                m_MovieAspect = PbProjectMgr.CurrentProject.Aspect;
            }
            this.UpdateLabelInfo(args);
        }
        /// <summary>
        /// 根据模板类别切换影片宽高比
        /// </summary>
        /// <param name="args"></param>
        private void UpdateLabelInfo(TemplateCategoryAreaEventArgs args)
        {
            // Example: project at Movie16R9, user picks a 3D category, so OnCategoryChange has
            // saved Movie16R9 and the aspect becomes Movie3D; picking a 2D category then restores
            // Movie16R9. A 2D category on a non-3D project changes nothing.
            if (args.Is3DTemplate)
            {
                if (PbProjectMgr.CurrentProject.Aspect != AspectType.Movie3D)
                {
                    PbProjectMgr.CurrentProject.Aspect = AspectType.Movie3D;
                }
            }
            else
            {
                if (AspectType.Movie3D == PbProjectMgr.CurrentProject.Aspect)
                {
                    PbProjectMgr.CurrentProject.Aspect = m_MovieAspect;
                }
            }
        }

        #region Local Function
        /// <summary>
        /// 模板双击事件：跳转到BGM项目选择画面
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void templateListArea_TemplateListDoubleClick(object sender, EventArgs e)
        {
            this.OnTemplateListDoubleClick();
        }
         /// <summary>
         /// Fallback restored when the project was already 3D before any non-3D aspect could be
         /// saved by OnCategoryChange.
         /// </summary>
         private AspectType m_MovieAspect = AspectType.Movie16R9;

        /// <summary>
        /// 模板双击事件：跳转到BGM项目选择画面
        /// </summary>
        public void OnTemplateListDoubleClick()
        {
            ToBGM();
        }

        /// <summary>
        /// 模板单击事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void templateListArea_TemplateListSingleClick(object sender, EventArgs e)
        {
         

        }

        #endregion

        #endregion

        #region UI Operation

        #region Local Function
        /// <summary>
        /// 跳转到BGM项目选择画面
        /// </summary>
        private void ToBGM()
        {
            // The list's selection is pushed before PbProjectMgr.SetTemplate; when SetTemplate
            // returns false the list is not stopped and no flick is raised, so the user stays on
            // this page.
            this.templateListArea.SetSelectedTemplate();
            bool suc = PbProjectMgr.SetTemplate();
            if (suc)
            {
                templateListArea.StopTemplateAreaWorking();
                if (this.OnFlickTo != null)
                {
                    OnFlickTo(StateEnum.BGM);
                }
            }
        }
        #endregion

        #region IStateItem
        public FlickDirection Location
        {
            get
            {
                return this._location;
            }
            set
            {
                this._location = value;
            }
        }
        /// <summary>
        /// 进入模板画面时：为使kensaku按钮失效，将焦点直接转移到白底的BGM按钮上。
        /// </summary>
        /// <param name="oldState"></param>
        public void OnEnter(StateEnum oldState)
        {
            // Focus goes to the BGM button as the existing summary describes.
            this.BGMbutton.Focus();
            // Border width follows the category list's rendered width plus 33; before the list has
            // been laid out ActualWidth is 0, giving 33.
            BorderLine.Width = this.categoryListArea.categorylistview.ActualWidth + 33;
           
        }

        /// <summary>
        /// Removing with new delegate instances works because delegate equality compares target and
        /// method; this undoes the subscriptions made in OnAnimationEnded, so relaying only runs
        /// while the page is shown.
        /// </summary>
        public void OnLeave(StateEnum newState)
        {
            templateListArea.OnChangeBGM -= new BackgroundChanged(ChangeBgm);
            templateListArea.OnSetMainFrameBackground -= new BackgroundChanged(SetMainFrameBackground);
            
        }


        #endregion

        #endregion


        /// <summary>
        /// 单击按钮从模板页面转到tray页面
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void FlickToTray(object sender, RoutedEventArgs e)
        {
            // Sends the user to the material state; nothing happens when no one listens.
            if (this.OnFlickTo != null)
            {
                this.OnFlickTo(StateEnum.Material);
            }

        }

        /// <summary>
        /// A null view is ignored and the previous view is kept.
        /// </summary>
        public void SetTemplateView(TemplateView view)
        {
            if (null != view)
            {
                m_TemplateView = view;
            }
        }

        #region Detail Button

        /// <summary>
        /// 在模板选择画面用详细设定行设定影片参数
        /// </summary>
        private void MovieSetting_Click(object sender, RoutedEventArgs e)
        {
            // Detail-setting listeners are told first, then the dialog's values are seeded from
            // the current project.
            if (null != this.delegateDetailSettingEvent)
            {

                delegateDetailSettingEvent(this, new BottomAreaEventArgs());
            }
            // Aspect is handed over as a string via the converter; the change handler converts it
            // back with ConvertAspectType.
            PbControls.MovieConfigureBasePage.SetValue(PbControls.MovieConfigureValueOption.Aspect, PbCore.MovieAspectConverter.AspectTypeConvertString(PbCore.PbProjectMgr.CurrentProject.Aspect));
  
            PbControls.MovieConfigureBasePage.SetValue(PbControls.MovieConfigureValueOption.MovieLength, PbCore.PbProjectMgr.CurrentProject.MovieLength);
            PbControls.MovieConfigureBasePage.SetValue(PbControls.MovieConfigureValueOption.MovieMusicType, PbCore.PbProjectMgr.CurrentProject.VoiceChoice);
            PbControls.MovieConfigureBasePage.SetValue(PbControls.MovieConfigureValueOption.MovieMaterialOrderMode, PbCore.PbProjectMgr.CurrentProject.TacticOrder);
            PbControls.MovieConfigureBasePage.SetValue(PbControls.MovieConfigureValueOption.MovieEqualSpeedPlayValue, PbCore.PbProjectMgr.CurrentProject.MixRate);
            // The change handler is attached only for the lifetime of the dialog and removed right
            // after ShowDialog returns.
            PbControls.MovieConfigureBasePage.MovieConfigureValueChanged += new PbControls.MovieConfigureValueChangedEventHandler(MovieConfigureBasePage_MovieConfigureValueChanged);
            MovieSetterMain setter = new MovieSetterMain();
            // WPFWindow is null when the page is not hosted in a window, and then the dialog gets
            // no owner.
            setter.Owner = WPFWindow;
            setter.WindowStartupLocation = WindowStartupLocation.CenterOwner;
           
            // Runs before the IsCurrent3DTemplate check.
            templateListArea.SetSelectedTemplate();
            if (PbProjectMgr.IsCurrent3DTemplate == true)
            {
                // With a 3D template, the flag limits the dialog's aspect to 16:9.
                setter.IsAspectOnly16R9 = true;
            }
            // ShowDialog blocks until the dialog closes; every project change in between arrives
            // through MovieConfigureBasePage_MovieConfigureValueChanged.
            setter.ShowDialog();
          
            PbControls.MovieConfigureBasePage.MovieConfigureValueChanged -= new PbControls.MovieConfigureValueChangedEventHandler(MovieConfigureBasePage_MovieConfigureValueChanged);
        }

        /// <summary>
        /// Returns whatever Window.GetWindow finds, or null when the control is not in a window.
        /// </summary>
        public System.Windows.Window WPFWindow
        {
            get
            {
                System.Windows.Window retVal = System.Windows.Window.GetWindow(this);
                if (retVal != null)
                {
                    return retVal;
                }
                else
                {
                    return null;
                }
            }
        }

        /// <summary>
        /// Maps each changed option to its project property; options not listed are ignored. The
        /// casts unbox directly, so MovieLength must arrive boxed as long, while MixRate goes
        /// through Convert.ToUInt32 and accepts any convertible number.
        /// </summary>
        void MovieConfigureBasePage_MovieConfigureValueChanged(object sender, PbControls.MovieConfigureValueChangedEventArgs e)
        {
            switch (e.ValueOption)
            {
                case PbControls.MovieConfigureValueOption.MovieLength:
                    PbCore.PbProjectMgr.CurrentProject.MovieLength = (long)e.NewValue;
                    break;
                case PbControls.MovieConfigureValueOption.Aspect:
                    PbCore.PbProjectMgr.CurrentProject.Aspect = PbCore.MovieAspectConverter.ConvertAspectType((string)e.NewValue);
                    break;
                case PbControls.MovieConfigureValueOption.MovieMusicType:
                    PbCore.PbProjectMgr.CurrentProject.VoiceChoice = (VoiceType)e.NewValue;
                    break;
                case PbControls.MovieConfigureValueOption.MovieMaterialOrderMode:
                    PbCore.PbProjectMgr.CurrentProject.TacticOrder = (Poolbar.DataSource.ProjectData.TacticOrderOfMaterials)e.NewValue;
                    break;
                case PbControls.MovieConfigureValueOption.MovieEqualSpeedPlayValue:
                    PbCore.PbProjectMgr.CurrentProject.MixRate = Convert.ToUInt32(e.NewValue);
                    break;
            }
        }
        #endregion

        /// <summary>
        /// 单击按钮从模板页面转到bgm页面
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void FlickToBGM(object sender, RoutedEventArgs e)
        {
           
            this.ToBGM();
        }

        /// <summary>
        /// Depth-first, pre-order walk: each child is added if it is a T, then its own children are
        /// searched, so matches at any depth are collected but the starting parent never is. The
        /// list is created lazily when a parent with children is reached.
        /// </summary>
        private void FindAllVisualChildren<T>(DependencyObject parent, ref List<T> target) where T : System.Windows.Media.Visual
        {
            if (parent == null || VisualTreeHelper.GetChildrenCount(parent) == 0)
                return;

            if (target == null)
                target = new List<T>();

            for (int i = 0; i < VisualTreeHelper.GetChildrenCount(parent); i++)
            {
                DependencyObject child = VisualTreeHelper.GetChild(parent, i);
                if (child is T)
                    target.Add(child as T);

                if (child != null && VisualTreeHelper.GetChildrenCount(child) != 0)
                    FindAllVisualChildren(child, ref target);
            }
        }

        /// <summary>
        /// Re-lays out the lists for the main window width: below 1280 the lists stretch to the
        /// window, from 1280 up they are centred on a fixed 1288-wide block.
        /// </summary>
        private void LayoutGrid_SizeChanged(object sender, SizeChangedEventArgs e)
        {

            Grid myImageGrid = null;

            Grid myTextGrid = null;

            List<Grid> myChildren = new List<Grid>();
            this.FindAllVisualChildren<Grid>(this.templateListArea.listview, ref myChildren);
            if (myChildren != null && myChildren.Count != 0)
            {
                foreach (Grid temp in myChildren)
                {
                    // If several grids share a name, the last one found in the walk wins, since
                    // each match overwrites the earlier one.
                    if (temp.Name == "ImageGrid")
                    {
                        myImageGrid = temp;
                    }
                    if (temp.Name == "TextGrid")
                    {
                        myTextGrid = temp;
                    }

                }
            }

            // markWidth is an int (1288), so the divisions by it below truncate. Example at a 1920
            // window: rightLeft = 960 - 644 = 316.
            var markWidth = 1300-12;
            double rightLeft = ((Application.Current.MainWindow.ActualWidth) * 0.5) - markWidth * 0.5;
            double rightLeftB = ((Application.Current.MainWindow.ActualWidth) * 0.5) - markWidth * 0.5;
            // Narrow case, example at a width of 1000: list width 960, image and text grids
            // (1000-140)/6-10 ≈ 133.3, items ≈ 143.3+41.8 = 185.1.
            if (Application.Current.MainWindow.ActualWidth >= 0 && Application.Current.MainWindow.ActualWidth < 1280)
            {
                this.templateListArea.listview.Margin = new Thickness(20, 0, 0, 0);
                this.categoryListArea.categorylistview.Margin = new Thickness(20, 0, 0, 0);
                this.templateListArea.listview.Width = Application.Current.MainWindow.ActualWidth - 40;
                BorderLine.Margin = new Thickness(16, 0, 0, 0);
                if (myImageGrid != null)
                {
                    myImageGrid.Width = (Application.Current.MainWindow.ActualWidth - 140) / 6 - 10;
                }
                if (myTextGrid != null)
                {
                    myTextGrid.Width = (Application.Current.MainWindow.ActualWidth - 140) / 6 - 10;
                }
                ListViewItem item = null;
                // ContainerFromIndex returns null for items without a generated container, so
                // those items keep their old size.
                for (int index = 0; index < this.templateListArea.listview.Items.Count; index++)
                {
                    item = this.templateListArea.listview.ItemContainerGenerator.ContainerFromIndex(index) as ListViewItem;
                    if (item != null)
                    {
                        item.Width = (Application.Current.MainWindow.ActualWidth - 140) / 6 + 41.8;
                        // The last item is checked first, so it gets left margin 0 even when its
                        // index is a multiple of six; every sixth item gets -5 and the rest -15.
                        if (index == this.templateListArea.listview.Items.Count - 1)
                        {
                            item.Margin = new Thickness(0, -15, -15, -15);
                        }
                        else if (index % 6 == 0)
                        {
                            item.Margin = new Thickness(-5, -15, -15, -15);
                        }
                        else
                        {
                            item.Margin = new Thickness(-15, -15, -15, -15);
                        }
                        item = null;
                    }
                    

                }
                // Deferred through the dispatcher so ExtentWidth reflects the new layout. Offset =
                // SelectedIndex * (((int)ExtentWidth - 15)/8) in integer math, e.g. extent 2415,
                // index 3 → 300 * 3 = 900. The loop sets that same offset once per index, and an
                // index of 0 or -1 sets none.
                Application.Current.Dispatcher.BeginInvoke(new Action(() =>
                {
                    //循环滚动宽度
                    for (int index = 0; index < this.categoryListArea.categorylistview.SelectedIndex; index++)
                    {
                        this.templateListArea.ListScrollViewer.ScrollToHorizontalOffset(this.categoryListArea.categorylistview.SelectedIndex * (((int)this.templateListArea.ListScrollViewer.ExtentWidth - 15) / 8));
                    }
                }));


            }
            else if (Application.Current.MainWindow.ActualWidth >= 1280)
            {
                // Wide case: the grids get (1288-148)/6 = 190, the items 1288/6 + 29 = 214 + 29 =
                // 243, and the list width is 1308.
                this.templateListArea.listview.Margin = new Thickness(rightLeftB, 0, 0, 0);
                this.categoryListArea.categorylistview.Margin = new Thickness(rightLeft, 0, 0, 0);
                BorderLine.Margin = new Thickness(rightLeftB + 3, 0, 0, 0);
                this.templateListArea.listview.Width = markWidth+20;
                if (myImageGrid != null)
                {
                    myImageGrid.Width = (markWidth-148) / 6;
                }
                if (myTextGrid != null)
                {
                    myTextGrid.Width = (markWidth-148) / 6;
                }
                ListViewItem item = null;
                for (int index = 0; index < this.templateListArea.listview.Items.Count; index++)
                {
                    item = this.templateListArea.listview.ItemContainerGenerator.ContainerFromIndex(index) as ListViewItem;
                    if (item != null)
                    {
                        item.Width = (markWidth)/6 + 29;
                        if (index == this.templateListArea.listview.Items.Count - 1)
                        {
                            item.Margin = new Thickness(0, -15, -15, -15);
                        }
                        else if (index % 6 == 0)
                        {

                            item.Margin = new Thickness(-5, -15, -15, -15);
                        }
                        else
                        {
                            item.Margin = new Thickness(-15, -15, -15, -15);
                        }
                        item = null;
                    }


                }
                // The scroll is restored only when the width crosses up from the narrow layout;
                // resizes within the wide layout keep the current offset.
                if (e.PreviousSize.Width < 1280)
                {
                    Application.Current.Dispatcher.BeginInvoke(new Action(() =>
                    {

                        //循环滚动宽度
                        for (int index = 0; index < this.categoryListArea.categorylistview.SelectedIndex; index++)
                        {
                            this.templateListArea.ListScrollViewer.ScrollToHorizontalOffset(this.categoryListArea.categorylistview.SelectedIndex * (((int)this.templateListArea.ListScrollViewer.ExtentWidth - 15) / 8));
                        }
                    }));
                }
            }
        }
        /// <summary>
        /// Raised only through SetFlickable, which always passes StateEnum.None as the state.
        /// </summary>
        public event SetFlickable OnSetFlickable;

        private void SetFlickable(bool canFlick)
        {
            if (this.OnSetFlickable != null)
            {
                this.OnSetFlickable(StateEnum.None, canFlick);
            }
        }
        /// <summary>
        /// Commits the list's selection the same way ToBGM does, but always returns true, so
        /// leaving goes ahead even when SetTemplate fails.
        /// </summary>
        public bool OnLeaving(StateEnum nextState)
        {
            if (nextState == StateEnum.BGM)
            {
                // An event entry is submitted only when the next state is BGM.
                PbFacadeManager.CreateHelperFacde().SubmitEventEntry(13u);
            }
            templateListArea.SetSelectedTemplate();
            bool suc = PbProjectMgr.SetTemplate();
            if (suc)
            {
                templateListArea.StopTemplateAreaWorking();
            }
            return true;
        }


        /// <summary>
        /// Restores the selection for the current template: the main frame background is set from
        /// its movie file, then the template is looked up by Id in the collection to get its
        /// category and position.
        /// </summary>
        public void OnAnimationEnded(StateEnum oldState)
        {
            ITemplate nowTemplte;
            nowTemplte = PbTemplateMgr.GetCurrentTemplate() as Template;
            if (ExOnSetMainFrameBackground != null)
            {
                ExOnSetMainFrameBackground(nowTemplte.MovieFile);
            }

            string tplId = null;
            tplId = nowTemplte.Id;

            string categoryId = nowTemplte.CategoryId;

            int categoryIndex = 0;
            int templateIndex = 0;
            // Every entry is checked; if more than one matches the Id, the last wins, and if none
            // matches both indexes stay 0.
            foreach (TemplateAdvance advTmp in PbTemplateMgr.GetTemplateCollection())
            {
                if (advTmp.Id == tplId)
                {
                    categoryIndex = advTmp.CategoryIndex;
                    templateIndex = advTmp.TemplateIndex;
                }
            }
            // Category 8 is shown on the list entry at index 7.
            if (categoryIndex == 8)
            {
                categoryIndex = 7;
            }
            categoryListArea.categorylistview.SelectedIndex = categoryIndex;
            // The template list holds six entries per category, so for example category 2,
            // position 4 selects item 16.
            templateListArea.listview.SelectedIndex = templateIndex + categoryIndex * 6;
            // Same offset formula as in LayoutGrid_SizeChanged, applied once here.
            this.templateListArea.ListScrollViewer.ScrollToHorizontalOffset(this.categoryListArea.categorylistview.SelectedIndex * (((int)this.templateListArea.ListScrollViewer.ExtentWidth - 15) / 8));

            // Subscribed here and removed in OnLeave, so the relays are active only between
            // entering and leaving the page.
            templateListArea.OnChangeBGM += new BackgroundChanged(ChangeBgm);
            templateListArea.OnSetMainFrameBackground += new BackgroundChanged(SetMainFrameBackground);
        }

        /// <summary>
        /// 设置背景画面
        /// </summary>
        /// <param name="strPath"></param>
        private void SetMainFrameBackground(string strPath)
        {
            // Passes the list area's background path on to this page's own subscribers.
            if (null != this.ExOnSetMainFrameBackground)
            {
                this.ExOnSetMainFrameBackground(strPath);
            }
        }


        /// <summary>
        /// 音乐变化通知
        /// </summary>
        /// <param name="strPath"></param>
        private void ChangeBgm(string strPath)
        {
            // Passes the list area's music path on to this page's own subscribers.
            if (null != this.ExOnChangeBGM)
            {
                this.ExOnChangeBGM(strPath);
            }
        }

        /// <summary>
        /// Opening a child window asks the BGM target to pause once, and closing one asks it to
        /// play again; other command types are ignored. The method returns true in every case.
        /// </summary>
        public bool HandleCommand(UIInterCmdArgs args)
        {
            switch (args.CmdType)
            {
                case CommandType.ShowChildWindow:
                    UIInterCmdArgs notiPause = new UIInterCmdArgs(
                          CommandType.SetPauseBGM,
                          CommandTarget.BGM,
                          CommandDirection.Once,
                          null,
                          this);
                    RaiseCommand(notiPause);

                    break;
                case CommandType.CloseChildWindow:
                    UIInterCmdArgs notiPlay = new UIInterCmdArgs(
                           CommandType.SetPlayBGM,
                           CommandTarget.BGM,
                           CommandDirection.Once,
                           null,
                           this);
                    RaiseCommand(notiPlay);

                    break;
            }
            return true;
        }

        public event RaiseCommandDelegate RaiseCommandEvent;

        /// <summary>
        /// Nothing is raised when there is no subscriber or the arguments are null.
        /// </summary>
        private void RaiseCommand(UIInterCmdArgs args)
        {
            if (null != RaiseCommandEvent && null != args)
            {
                RaiseCommandEvent(args);
            }
        }

        private HTMLHelpContextID _helpID;

        public HTMLHelpContextID HelpID
        {
            get { return _helpID; }
            set { _helpID = value; }
        }
    }

    
        

}
