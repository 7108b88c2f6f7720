/*
 * Shows the templates as a horizontally paged list with six items per page, and previews the
 * selected one by playing its movie while cross-fading its still image out and the movie in. The
 * constructor loads the template data in edit-template view mode, keeps only templates whose
 * audio, movie and picture files all exist, and pads the list with blank items. The Loaded
 * handlers cache the scroll viewer and, once every item layout has loaded, collect the image,
 * movie and text elements, whose order must match the list positions. Selection, touch swipes and
 * arrow keys move between pages by animating the horizontal offset, and they share the playing,
 * template and category indexes. SetSelectedTemplate then pushes the chosen template into the
 * template, channel and project managers.
 */
#region Using Directive

using System;
using System.ComponentModel;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Media.Effects;
using Briradex.PoolBar.FrameUI.CustomControls;
using Briradex.PoolBar.State;
using StateManager = Briradex.PoolBar.State.StateManager;
using PbControls;
using PbCore;
using Poolbar.DataSource.MusicData;
using Poolbar.DataSource.TemplateData;
using Sony.PELVOVAN.VMC.FrameUI;

#endregion

namespace Briradex.PoolBar.Area.TemplateView
{
    /// <summary>
    /// TemplateListArea.xaml 的交互逻辑
    /// </summary>
    #region public class TemplateListArea:UserControl,IComponentConnector

    public partial class TemplateListArea : UserControl
    {
        #region Fields

        /// <summary>
        /// Raised only by OnPropertyChanged, which in this class is called only from the
        /// TemplateDataCollection setter.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Raised by listView_DoubleClick, by a mouse press with a click count of two, and by a
        /// touch release that WpfUtilities reports as a double tap.
        /// </summary>
        public event EventHandler TemplateListDoubleClick;
        /// <summary>
        /// Raised from the selection handler with null event args, and only while StateManager is
        /// in the asUpdateTemplate state.
        /// </summary>
        public event EventHandler TemplateListSingleClick;

        #region 静态数据

        /// <summary>
        /// Static, so it is shared by every instance: each constructor overwrites it from its own
        /// resources, and Dispose clears it for all of them.
        /// </summary>
        public static DataTemplate TempalteItem = null;
        public static Style TemplateStyle = null;
        /// <summary>
        /// Carries a page (category) index. It fires when the scroll viewer reports a category
        /// change, after every touch release and after every key press.
        /// </summary>
        public event Action <int> TemplateListScrollChangedEvent;
        /// <summary>
        /// Null until templateListArea_Loaded finds the VmcScrollViewer inside listview.
        /// </summary>
        public Briradex.PoolBar.FrameUI.CustomControls.VmcScrollViewer ListScrollViewer
        {
            get { return _listScrollViewer; }
        }

        #endregion

        #region TemplateArea的成员变量
        /// <summary>
        /// Starts at SELECT_NONE. After a preview it holds the item's TemplateIndex, which,
        /// together with m_CategorySelectedIndex, picks the TemplateAdvance in CheckTemplateFile
        /// and SetSelectedTemplate.
        /// </summary>
        private int m_TemplateSelectedIndex = SELECT_NONE;
        /// <summary>
        /// A list position: the item whose movie was last faded in, so the next preview knows which
        /// item to fade back to its image. templateListArea_Loaded adds it to the page start.
        /// </summary>
        private int m_TemplatePreviewIndex; //用于保存前一个Template的当前播放状态
        /// <summary>
        /// Page index derived from the list position (position / EVERY_THEME_COUNT). Category
        /// changes, swipes and arrow keys also move it directly.
        /// </summary>
        private int m_CategorySelectedIndex; //用于保存前一个Category的当前播放状态
        //用于保存当前播放状态的Category
        private int m_CurrentCategorySelectedIndex;
        private int m_CurrentTemplateSelectedIndex;


        /// <summary>
        /// Counts LayoutRoot_Loaded calls. When it reaches the list count, the elements are
        /// gathered and the counter goes back to zero.
        /// </summary>
        private int m_LayoutLoadedIndex; //用于控制UserControl内置控件 的加载顺序，（主TemplatePreviewListView改变的时候重新加载内部控件）
        /// <summary>
        /// Filled by PrepareTemplateAdvanceCollection before any list is built. Every lookup by
        /// TemplateIndex and CategoryIndex, and every file check, walks this collection.
        /// </summary>
        private TemplateAdvanceCollection m_TemplateCollection; ////表示传入的本地参数 

        /// <summary>
        /// Indexed by list position, the same position used for listview.SelectedIndex and for the
        /// three element collections. After construction it is the same object as
        /// m_TemplateListListTemp, so GetTemplateCollectionByCategory, which clears and refills
        /// that object, changes this list too.
        /// </summary>
        private TemplateListList m_TemplateListList; //将TemplateListArea分离出来的包含ListView的控件节点的Collection（重点关注）
        private TemplateListList m_TemplateListListTemp = new TemplateListList();

        /// <summary>
        /// Filled in visual-tree order by GetBorder. ImageAppear and MovieAppear index it by list
        /// position, so its order has to match the item order.
        /// </summary>
        private BorderCollection m_ImageObjectCollection = new BorderCollection(); //用于保存TemplateListArea里的图片框的集合
        private BorderCollection m_MovieObjectCollection = new BorderCollection(); //用于保存TemplateListArea里的电影框的集合
        /// <summary>
        /// Holds the elements named DescriptionText. LayoutRoot_Loaded treats its entries as
        /// TextBlocks and skips any that are not.
        /// </summary>
        private BorderCollection m_TextObjectCollection = new BorderCollection(); //用于保存TemplateListArea里的文字框的集合
        /// <summary>
        /// Set by GetTemplateCollectionByID from the IDs that GetInitCategoryId resolves.
        /// </summary>
        private string m_TemplateIDTemp = string.Empty; //用于保存临时的TemplateID
        private string m_CategoryIDTemp = string.Empty; //用于保存临时的CategoryID

        /// <summary>
        /// Volume and mute are kept here as well as on the player, because each newly opened or
        /// restarted player has them applied again in the MediaOpened and MediaEnded handlers.
        /// </summary>
        private bool m_IsMuted; //记录Mute状态 
        private double m_VolumnValue; //用于记录Volumn数值 

        /// <summary>
        /// Until templateListArea_Loaded sets this, selection changes record the new position but
        /// start no preview.
        /// </summary>
        private bool m_IsTemplateAreaLoaded;
        /// <summary>
        /// While this or m_IsCategoryChanging is true, StartNextMoviePlay leaves the movie fade-in
        /// to _player_MediaOpened, which clears both flags after fading in.
        /// </summary>
        private bool m_IsLayoutLoaded;
        private bool m_IsCategoryChanging; //用于判断Category是否正在进行Changing

        /// <summary>
        /// List position of the item being previewed. The media handlers, ChangePreviewVolume and
        /// StopMovie index m_TemplateListList with it, so it must be a valid position before they
        /// run.
        /// </summary>
        private int m_playingTemplateIndex = SELECT_NONE; //记录正在播放的template 
        /// <summary>
        /// The selection handler calls StartNextMoviePlay only while this is false, and a new
        /// selection resets it to false.
        /// </summary>
        private bool m_IsPreviousIndexWrong; //用于判断前一个播放的MV是否播放完毕

        private bool m_IsTemplateCollectionGotten;

        /// <summary>
        /// Copied into PbTemplateMgr.IsCurrent3DTemplate by SetSelectedTemplate. The value comes
        /// from the category's Is3D flag or from TemplateCategoryChanged.
        /// </summary>
        private bool m_Is3DTemplate;

        /// <summary>
        /// X positions in listview coordinates. Their difference decides the direction and size of
        /// a swipe in UserControl_TouchUp.
        /// </summary>
        private double m_StartPosition = 0; //触摸启始位置
        private double m_EndPosition = 0; //触摸末位置 
        
        private FrameUI.CustomControls.VmcScrollViewer _listScrollViewer;

        /// <summary>
        /// Both events receive a file path: the background event gets the item's movie file, and
        /// the BGM event gets the template's audio file.
        /// </summary>
        public event BackgroundChanged OnSetMainFrameBackground;
        public event BackgroundChanged OnChangeBGM;
        #endregion

        #endregion

        #region Constructor
        #region Constructor
        public TemplateListArea()
        {
            // The template collection must be prepared before GetTemplateCollectionByID, which
            // walks it. Resources are read only after InitializeComponent, which loads the XAML
            // that defines them. Item 0 is selected before m_IsTemplateAreaLoaded is set, so no
            // preview starts even if the selection handler runs.
            InitTemplateIndex();
          
            PrepareTemplateAdvanceCollection();
            m_TemplateListList = GetTemplateCollectionByID();

            InitializeComponent();

            TempalteItem = this.Resources["templateItem"] as DataTemplate;
            TemplateStyle = this.Resources["TemplateStyle"] as Style;
            listview.SelectedIndex = 0;
        }
        #endregion
        #endregion

        #region Properties
        public int CurrentCategorySelectedIndex
        {
            get { return m_CurrentCategorySelectedIndex; }
            set { m_CurrentCategorySelectedIndex = value; }
        }

        public int CurrentTemplateSelectedIndex
        {
            get { return m_CurrentTemplateSelectedIndex; }
            set { m_CurrentTemplateSelectedIndex = value; }
        }

        public TemplateListList TemplateDataCollection
        {
            get { return m_TemplateListList; }
            set
            {
                // Setting the same reference again does nothing and raises no notification.
                if (value != m_TemplateListList)
                {
                    m_TemplateListList = value;
                    if (m_TemplateListList != null)
                    {
                        // Appends three blank items, with OBJECT_NONE as their template index, to
                        // any new non-null list; this adds them to the caller's own object.
                        for (int i = 0; i < 3; i++)
                            m_TemplateListList.Add(new TemplateListItem(string.Empty, string.Empty, string.Empty,
                                                                        string.Empty, OBJECT_NONE,
                                                                        string.Empty));
                    }
                    OnPropertyChanged("TemplateDataCollection");
                }
            }
        }

        public int TemplatePreviewListIndex
        {
            get { return m_TemplatePreviewIndex; }
            set { m_TemplatePreviewIndex = value; }
        }

        public bool IsTemplateAreaLoaded
        {
            get { return m_IsTemplateAreaLoaded; }
        }
        #endregion

        #region Methods
        #region EventHandlers

        #region OnLsvTemplateAdvanceSelectionChanged 事件相应函数，选择TemplateList里面的影片

        private void OnLsvTemplateAdvanceSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Only a valid selection that differs from the playing position records a new preview
            // and raises the background and BGM events. Reselecting the playing position skips
            // both events but still reaches StartNextMoviePlay once the area is loaded.
            if (SELECT_NONE != listview.SelectedIndex && m_playingTemplateIndex != listview.SelectedIndex)
            {
                m_IsPreviousIndexWrong = false;
                m_playingTemplateIndex = listview.SelectedIndex;

                if (null != OnSetMainFrameBackground)
                    OnSetMainFrameBackground(m_TemplateListList[m_playingTemplateIndex].MovieFile);

                // The BGM lookup indexes PbTemplateMgr.GetTemplateCollection() by the list
                // position. Any exception from that lookup or from the handler is swallowed, so
                // the preview below still starts.
                try
                {
                    if (null != OnChangeBGM)
                        OnChangeBGM(PbTemplateMgr.GetTemplateCollection()[m_playingTemplateIndex].AudioFile);
                }
                catch
                {
                }
            }
            if (m_IsTemplateAreaLoaded && !m_IsPreviousIndexWrong)
                StartNextMoviePlay();

            if (TemplateListSingleClick != null && StateManager.CurrentState == AppState.asUpdateTemplate)
                TemplateListSingleClick(this, null);
        }

        #endregion

        #region StopMovie 停止预览电影

        private void StopMovie(int templateIndex)
        {
            // Stops and closes the player at the given list position and detaches both media
            // handlers, so later open or end events from that player no longer drive the preview.
            // SELECT_NONE and an empty list are ignored; any other index must be within the list.
            if (SELECT_NONE != templateIndex)
            {
                if (m_TemplateListList.Count != 0)
                {
                    m_TemplateListList[templateIndex].TemplatePlayer.Stop();
                    m_TemplateListList[templateIndex].TemplatePlayer.Close();
                    m_TemplateListList[templateIndex].TemplatePlayer.MediaOpened -= _player_MediaOpened;
                    m_TemplateListList[templateIndex].TemplatePlayer.MediaEnded -= _player_MediaEnded;
                }
            }
        }

        #endregion

        #region StartNextMoviePlay  开始下一个电影播放（在这之前停止并关闭上一个播放的影片）

        public void StartNextMoviePlay()
        {
            // Fades the previous preview back to its image and makes the playing position the new
            // preview, but only once the element collections have been gathered. When a layout
            // load or category change is pending, the movie fade-in waits for _player_MediaOpened,
            // so it does not show before the movie has opened.
            if (m_TemplateListList.Count != 0)
            {
                if (m_ImageObjectCollection.Count != 0
                    && m_MovieObjectCollection.Count != 0)
                {
                    // The SELECT_NONE test skips the fade-out before the first preview, when no
                    // movie has been faded in yet.
                    if (m_TemplateSelectedIndex != SELECT_NONE)
                        ImageAppear(m_TemplatePreviewIndex);
                    m_TemplatePreviewIndex = m_playingTemplateIndex;
                    m_TemplateSelectedIndex = m_playingTemplateIndex;
                    if (!(m_IsLayoutLoaded || m_IsCategoryChanging))
                        MovieAppear(m_playingTemplateIndex);
                }

                // This replaces the list position stored just above with the item's own
                // TemplateIndex, which is what CheckTemplateFile and SetSelectedTemplate match on.
                m_TemplateSelectedIndex = m_TemplateListList[m_playingTemplateIndex].TemplateIndex;
                // The category is the item's page, as the list may have been paged by its scroll
                // bar without a category change.
                if (m_playingTemplateIndex / EVERY_THEME_COUNT < PbTemplateMgr.GetCategoryCollection().Count)
                {
                    // Example: playing position 14 with eight categories gives 14 / 6 = 2, so
                    // category 2 and its 3D flag become current. A padding position such as 50
                    // gives 8, which is not below 8, so the category stays as it was.
                    m_CategorySelectedIndex = m_playingTemplateIndex / EVERY_THEME_COUNT;
                    m_Is3DTemplate = PbTemplateMgr.GetCategoryCollection()[m_CategorySelectedIndex].Is3D;
                }
            }
        }

        #endregion

        #region _player_MediaOpened 

        private void _player_MediaOpened(object sender, EventArgs e)
        {
            // Works on m_playingTemplateIndex rather than the sender, so it acts on whichever item
            // is current when the open completes. Stored volume and mute are applied before Play,
            // so the new player matches the last settings; then any deferred fade-in runs and both
            // deferral flags are cleared.
            if (m_ImageObjectCollection.Count != 0
                && m_MovieObjectCollection.Count != 0)
            {
                m_TemplateListList[m_playingTemplateIndex].TemplatePlayer.Volume = m_VolumnValue;
                m_TemplateListList[m_playingTemplateIndex].TemplatePlayer.IsMuted = m_IsMuted;
                m_TemplateListList[m_playingTemplateIndex].TemplatePlayer.Play();

                if (m_IsLayoutLoaded || m_IsCategoryChanging)
                {
                    MovieAppear(m_playingTemplateIndex);
                    m_IsLayoutLoaded = false;
                    m_IsCategoryChanging = false;
                }
            }
        }

        #endregion

        #region _player_MediaEnded 电影播放完之后循环播放

        private void _player_MediaEnded(object sender, EventArgs e)
        {
            // Loops the preview by stopping and replaying the current player, reapplying the
            // stored volume and mute first.
            m_TemplateListList[m_playingTemplateIndex].TemplatePlayer.Stop();
            m_TemplateListList[m_playingTemplateIndex].TemplatePlayer.Volume = m_VolumnValue;
            m_TemplateListList[m_playingTemplateIndex].TemplatePlayer.IsMuted = m_IsMuted;
            m_TemplateListList[m_playingTemplateIndex].TemplatePlayer.Play();
        }

        #endregion

        #region ImageAppear图片出现的动画效果函数

        private void ImageAppear(int templateIndex)
        {
            // Reverses a preview in 500 ms: the image border goes to opacity 1 and the movie
            // border to 0. SnapshotAndReplace starts from the current animated opacity, so a
            // selection change during a fade continues smoothly instead of jumping. The index must
            // be valid for both element collections; only -1 is skipped.
            if (-1 != templateIndex)
            {
                Border imageBorder = m_ImageObjectCollection[templateIndex] as Border;

                const int FADE_OUT_TIME = 500;

                DoubleAnimation preImage = new DoubleAnimation(1, TimeSpan.FromMilliseconds(FADE_OUT_TIME));

                if (null != imageBorder)
                    imageBorder.BeginAnimation(OpacityProperty, preImage, HandoffBehavior.SnapshotAndReplace);

                Border movieBorder = m_MovieObjectCollection[templateIndex] as Border;

                DoubleAnimation preMovie = new DoubleAnimation(0, TimeSpan.FromMilliseconds(FADE_OUT_TIME));

                if (null != movieBorder)
                    movieBorder.BeginAnimation(OpacityProperty, preMovie, HandoffBehavior.SnapshotAndReplace);
            }
        }

        #endregion

        #region MovieAppear 电影出现的动画效果函数

        private void MovieAppear(int templateIndex)
        {
            // Mirror of ImageAppear over 1000 ms: the movie border fades to opacity 1 and the
            // image border to 0, so the two cross-fade.
            if (-1 != templateIndex)
            {
                Border movieBorder = m_MovieObjectCollection[templateIndex] as Border;

                const int FADE_IN_TIME = 1000;

                DoubleAnimation curMovie = new DoubleAnimation(1, TimeSpan.FromMilliseconds(FADE_IN_TIME));

                if (null != movieBorder)
                    movieBorder.BeginAnimation(OpacityProperty, curMovie, HandoffBehavior.SnapshotAndReplace);

                Border imageBorder = m_ImageObjectCollection[templateIndex] as Border;

                DoubleAnimation curImage = new DoubleAnimation(0, TimeSpan.FromMilliseconds(FADE_IN_TIME));

                if (null != imageBorder)
                    imageBorder.BeginAnimation(OpacityProperty, curImage, HandoffBehavior.SnapshotAndReplace);
            }
        }

        #endregion

        #region FindChildElementByName 找到控件树里的指定元素名

        #region FindChildElementByName 找到控件树里的指定元素名
        private object FindChildElementByName(DependencyObject obj, Type type)
        {
            // Depth-first, pre-order search that returns the first element whose runtime type
            // equals type exactly; subclasses do not match. A ScrollBar match is taken only when
            // its Maximum is non-zero; otherwise the search goes on into its children and later
            // siblings. Returns null for a null root or when nothing matches.
            if (obj == null)
                return null;

            Type objType = obj.GetType();
            if (objType == type)
            {
                ScrollBar scroll = obj as ScrollBar;

                if (scroll != null)
                {
                    if (scroll.Maximum != 0)
                        return obj;
                }
                else
                    return obj;
            }

            for (int i = 0; i < VisualTreeHelper.GetChildrenCount(obj); i++)
            {
                object child = FindChildElementByName(VisualTreeHelper.GetChild(obj, i), type);

                if (null != child)
                    return child;
            }

            return null;
        }
        #endregion

        #endregion

        #region MoveItems 移动动画
        private void MoveItems(double value)
        {
            // Scrolls to the page that contains item position value, over 0.5 s with a cubic
            // exponential ease-in-out, by animating the attached HorizontalOffset property. The
            // target is page times ((int)ExtentWidth - 15) / 8 in integer arithmetic. Example:
            // value 12 is page 2; with an extent width of 4815 the step is 4800 / 8 = 600, so the
            // target is 1200. Nothing happens if no VmcScrollViewer is found.
            VmcScrollViewer sw = FindChildElementByName(listview, typeof(VmcScrollViewer)) as VmcScrollViewer;

            if (sw != null)
            {
                DoubleAnimation da = new DoubleAnimation();
                da.Duration = new Duration(TimeSpan.FromSeconds(0.5));

                da.To = ((int)value / EVERY_THEME_COUNT) * (((int)sw.ExtentWidth - 15) / 8);
                ExponentialEase easingFucntion = new ExponentialEase();
                easingFucntion.EasingMode = EasingMode.EaseInOut;
                easingFucntion.Exponent = 3;
                da.EasingFunction = easingFucntion;

                sw.BeginAnimation(ScrollViewerExtension.HorizontalOffsetProperty, da);
            }


        }
        #endregion

        #region  public void TemplateCategoryChanged

        public void TemplateCategoryChanged(int selectedCategoryIndex, bool is3DTemplate)
        {
            // Category 8 is shown as page 7, selecting position 42; any other index is used as is.
            // Example: category 3 scrolls to position 18 and selects item 18, which runs the
            // selection handler. The scroll viewer's CurrentCategoryIndex is set to the same page
            // so that its own category tracking agrees.
            m_CategorySelectedIndex = selectedCategoryIndex;

            double value = m_CategorySelectedIndex;
            if (value == 8)
            {
                value = 7;
                listview.SelectedIndex = 42;
            }
            MoveItems(value * EVERY_THEME_COUNT);
            listview.SelectedIndex = (int)value * EVERY_THEME_COUNT;

            VmcScrollViewer sw = FindChildElementByName(listview, typeof(VmcScrollViewer)) as VmcScrollViewer;

            if (sw != null)
            {
                sw.CurrentCategoryIndex = (int)value;
            }

            m_Is3DTemplate = is3DTemplate;
            m_IsTemplateCollectionGotten = true;

        }

        #endregion

        private int GetInitIndex(int firstIndex)
        {
            // Returns the first position from firstIndex onward whose audio, movie and picture
            // files all exist. It returns FIRST_TEMPLATE when none does or when firstIndex is past
            // the end.
            int templateIndex = FIRST_TEMPLATE;

            for (int i = firstIndex; i < m_TemplateCollection.Count; i++)
            {
                if (CheckTemplateFileSafe(m_TemplateCollection[i]))
                {
                    templateIndex = i;
                    break;
                }
            }

            return templateIndex;
        }

        private bool CheckTemplateFileSafe(TemplateAdvance templateAdvance)
        {
            // All three files must exist. File.Exists returns false rather than throwing for a
            // null, empty or invalid path, so such a template is simply left out.
            bool result = false;
            if (File.Exists(templateAdvance.AudioFile) && File.Exists(templateAdvance.MovieFile)
            && File.Exists(templateAdvance.PictureFile))
            {
                result = true;
            }

            return result;
        }

        private void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }


        }

        #endregion

        #region public Method

        #region CheckTemplateChanged 检测Template是否改变

        public bool CheckTemplateChanged()
        {
            // True when either the category or the template differs between the committed pair and
            // the working pair, that is, when the user has moved to a template that
            // SetSelectedTemplate() has not committed.
            bool IsTemplateChanged = false;

            if (m_CurrentCategorySelectedIndex != m_CategorySelectedIndex || m_CurrentTemplateSelectedIndex != m_TemplateSelectedIndex)
                IsTemplateChanged = true;

            return IsTemplateChanged;
        }

        #endregion

        #region CheckTemplateListContainItem 检测TemplateList是否包含项目

        public bool CheckTemplateListContainItem()
        {
            // Blank padding items are counted too, so a list built by the constructor reports
            // items even when no template passed the file check.
            bool hasItems = false;
            if (m_TemplateListList.Count != 0)
                hasItems = true;

            return hasItems;
        }

        #endregion

        #region CheckTemplateFile 检测选中的Template对应文件是否存在

        public bool CheckTemplateFile()
        {
            // Looks only at the first template matching the working TemplateIndex and
            // CategoryIndex. It returns true only if that template's three files exist, and false
            // when nothing matches.
            bool TemplateFileExist = false;

            foreach (TemplateAdvance templateAdvance in m_TemplateCollection)
            {
                if (templateAdvance.TemplateIndex == m_TemplateSelectedIndex &&
                    templateAdvance.CategoryIndex == m_CategorySelectedIndex)
                {
                    if (!(File.Exists(templateAdvance.AudioFile) &&
                          File.Exists(templateAdvance.MovieFile) &&
                          File.Exists(templateAdvance.PictureFile)))
                    {
                        break;
                    }

                    TemplateFileExist = true;
                    break;
                }
            }

            return TemplateFileExist;
        }

        #endregion

        #region SetSelectedTemplate 设置当前选中的模板
        public void SetSelectedTemplate(bool isChangeBGM)
        {

            // Any built timeline is destroyed first. Then the template manager, the channel and
            // the PBEnvironment IDs are updated from the first matching template; if none matches,
            // only the template manager calls take effect. Unlike the overload without arguments,
            // this one leaves the committed indexes unchanged, so CheckTemplateChanged keeps
            // reporting a change afterwards.
            if (PbProjectMgr.IsTimelineMaked)
            {
                PbProjectMgr.DestroyTimeline();
            }

            PbTemplateMgr.SetCurrentTemplate(m_CategorySelectedIndex, m_TemplateSelectedIndex);
            PbTemplateMgr.IsCurrent3DTemplate = m_Is3DTemplate;

            foreach (TemplateAdvance templateAdvance in this.m_TemplateCollection)
            {
                if (templateAdvance.TemplateIndex == m_TemplateSelectedIndex &&
                    templateAdvance.CategoryIndex == m_CategorySelectedIndex)
                {
                    PbChannelMgr.ChangeCurrentChannelEx(templateAdvance);

                    if (isChangeBGM)
                    {
                        // The project audio is replaced only when the project has no user audio
                        // type or no audio file, so music the user chose is kept.
                        if (PbProjectMgr.CurrentProject.AudioType == UserAudioType.UserAudio_None
                            || string.IsNullOrEmpty(PbProjectMgr.CurrentProject.AudioFile))
                        {
                            PbProjectMgr.CurrentProject.AudioFile = templateAdvance.AudioFile;
                            PbProjectMgr.CurrentProject.AudioType = UserAudioType.UserAudio_None;
                        }
                    }
                    PBEnvironment.CategoryID = templateAdvance.CategoryId;
                    PBEnvironment.TemplateID = templateAdvance.Id;
                    PbTemplateMgr.isFromTemplateSet = 1;
                    break;
                }
            }
        }

        public void SetSelectedTemplate()
        {
            // Same as the overload above, but it also commits the indexes and always replaces the
            // project audio with the template's audio.
            if (PbProjectMgr.IsTimelineMaked)
            {
                PbProjectMgr.DestroyTimeline();
            }

            PbTemplateMgr.SetCurrentTemplate(m_CategorySelectedIndex, m_TemplateSelectedIndex);
            PbTemplateMgr.IsCurrent3DTemplate = m_Is3DTemplate;
            m_CurrentCategorySelectedIndex = m_CategorySelectedIndex;
            m_CurrentTemplateSelectedIndex = m_TemplateSelectedIndex;

            foreach (TemplateAdvance templateAdvance in m_TemplateCollection)
            {
                if (templateAdvance.TemplateIndex == m_TemplateSelectedIndex &&
                    templateAdvance.CategoryIndex == m_CategorySelectedIndex)
                {

                    PbChannelMgr.ChangeCurrentChannelEx(templateAdvance);

                    PbProjectMgr.CurrentProject.AudioFile = templateAdvance.AudioFile;
                    PbProjectMgr.CurrentProject.AudioType = UserAudioType.UserAudio_None;
                    PBEnvironment.CategoryID = templateAdvance.CategoryId;
                    PBEnvironment.TemplateID = templateAdvance.Id;
                    PbTemplateMgr.isFromTemplateSet = 1;
                    break;
                }
            }
        }
        #endregion

        #region StopTemplateAreaWorking 停止TemplateArea工作

        /// <summary>
        /// 停止TemplateArea工作
        /// </summary>

        public void StopTemplateAreaWorking()
        {

            // Stops the preview of the playing position but leaves m_playingTemplateIndex
            // unchanged.
            StopMovie(m_playingTemplateIndex);
        }
        #endregion

        #region ChangePreviewVolume（改变预览音量的两个方法）

        /// <summary>
        /// 改变预览音量的两个方法
        /// </summary>
        /// <param name="isMute"></param>
        /// <param name="isVelueChange"></param>
        /// <param name="NewValue"></param>
        public void ChangePreviewVolume(bool isMute, bool isVelueChange, double NewValue)
        {
            // isVelueChange chooses the action: true sets the volume and ignores isMute, false
            // sets mute and ignores NewValue. The volume is clamped to 0..1, so 1.3 becomes 1 and
            // -0.2 becomes 0. The value is stored even when the list is empty, so the next opened
            // player picks it up in _player_MediaOpened.
            if (isVelueChange)
            {
                if (0 > NewValue)
                    NewValue = 0;
                else if (1 < NewValue)
                    NewValue = 1;

                if (m_TemplateListList.Count != 0)
                    m_TemplateListList[m_playingTemplateIndex].TemplatePlayer.Volume = NewValue;
                m_VolumnValue = NewValue;
            }
            else
            {
                if (m_TemplateListList.Count != 0)
                    m_TemplateListList[m_playingTemplateIndex].TemplatePlayer.IsMuted = isMute;

                m_IsMuted = isMute;
            }
        }

        #endregion

        #endregion

        #region InitTemplateIndex 模板初始化

        private void InitTemplateIndex()
        {
        }

        #endregion

        #region PrepareTemplateAdvanceCollection 模板备份

        private void PrepareTemplateAdvanceCollection()
        {
            // Must run before GetTemplateCollectionByID, which walks m_TemplateCollection.
            PbTemplateMgr.SetDataViewMode(DataViewMode.Data_View_EditTemplate);
            m_TemplateCollection = PbTemplateMgr.GetDataViewCollection();
        }

        #endregion

        #region GetTemplateCollectionByID 获取指定ID的Template集合

        private TemplateListList GetTemplateCollectionByID()
        {
            TemplateListItem templateListItem = null;
            string templateIdTemp = string.Empty;

            // Resolves the starting category and template IDs into the temp fields. It then builds
            // one item for every template whose three files exist, across all categories, in
            // collection order. The returned object is m_TemplateListListTemp itself, not a copy.
            string categoryIdTemp = GetInitCategoryId(m_CategoryIDTemp, out templateIdTemp);

            // The template ID is stored only when it is non-empty and the resolved category
            // differs from the one already stored.
            if (!string.IsNullOrEmpty(templateIdTemp) && categoryIdTemp != m_CategoryIDTemp)
            {
                m_TemplateIDTemp = templateIdTemp;
            }
            if (!string.IsNullOrEmpty(categoryIdTemp) && categoryIdTemp != m_CategoryIDTemp)
            {
                m_CategoryIDTemp = categoryIdTemp;
            }

            foreach (TemplateAdvance templateAdvance in m_TemplateCollection)
            {
                if (CheckTemplateFileSafe(templateAdvance))
                {
                    templateListItem = new TemplateListItem(templateAdvance.Name, templateAdvance.Description,
                        templateAdvance.MovieFile, templateAdvance.PictureFile,
                        templateAdvance.TemplateIndex, templateAdvance.Stereoscopic);
                    m_TemplateListListTemp.Add(templateListItem);
                }
            }

            // Appends EVERY_THEME_COUNT / 2 = 6 / 2 = 3 blank items after the real ones.
            for (int i = 0, total = EVERY_THEME_COUNT / 2; i < total; i++)
            {
                m_TemplateListListTemp.Add(new TemplateListItem());
            }
            return m_TemplateListListTemp;
        }

        #endregion

        private string GetInitCategoryId(string categoryIdTemp,out string templateIdTemp)
        {
            string retTemplateId = string.Empty;
            string retCategoryId = string.Empty;

            // There are three cases, and each search starts at DISC_DISPLAY. If
            // PBEnvironment.DisableDiscTemplate is non-zero and the requested ID equals DISC_GUID,
            // the first usable template's category replaces it. If the requested category has a
            // usable template, it is kept, while the template ID still comes from the first usable
            // template in the whole collection. Otherwise the first usable template's category is
            // used.
            if (PBEnvironment.DisableDiscTemplate != 0
                && DISC_GUID == categoryIdTemp)
            {
                retCategoryId = GetInitIdForCategory(DISC_DISPLAY, m_TemplateCollection, out retTemplateId);
            }
            else if (CheckCategoryHaveItem(categoryIdTemp, m_TemplateCollection))
            {
                GetInitIdForCategory(DISC_DISPLAY, m_TemplateCollection, out retTemplateId);
                retCategoryId = categoryIdTemp;
            }
            else
            {
                retCategoryId = GetInitIdForCategory(DISC_DISPLAY, m_TemplateCollection, out retTemplateId);
            }

            templateIdTemp = retTemplateId;
            return retCategoryId;
        }

        private string GetInitIdForCategory(int firstIndex, TemplateAdvanceCollection templateAdvanceCollection,out string templateIdTemp)
        {
            string retTemplateId = string.Empty;
            string retCategoryId = string.Empty;

            // Both outputs are empty strings when no template from firstIndex onward has all three
            // files.
            for (int i = firstIndex; i < templateAdvanceCollection.Count; i++)
            {
                if (File.Exists(templateAdvanceCollection[i].AudioFile)
                    && File.Exists(templateAdvanceCollection[i].MovieFile)
                    && File.Exists(templateAdvanceCollection[i].PictureFile))
                {
                    retTemplateId = templateAdvanceCollection[i].Id;
                    retCategoryId = templateAdvanceCollection[i].CategoryId;
                    break;
                }
            }

            templateIdTemp = retTemplateId;
            return retCategoryId;
        }

        private bool CheckCategoryHaveItem(string categoryId, TemplateAdvanceCollection templateAdvanceCollection)
        {
            bool isHaveItem = false;

            // True as soon as one template of the category has all three files. The ID test uses
            // the string == operator, so it is ordinal and case-sensitive.
            foreach (TemplateAdvance templateAdvance in templateAdvanceCollection)
            {
                if (templateAdvance.CategoryId == categoryId
                    && File.Exists(templateAdvance.AudioFile) && File.Exists(templateAdvance.MovieFile)
                    && File.Exists(templateAdvance.PictureFile))
                {
                    isHaveItem = true;
                    break;
                }
            }

            return isHaveItem;
        }

        #region GetTemplateCollectionByCategory 获取指定Category的Template集合

        private TemplateListList GetTemplateCollectionByCategory(int iCategoryIndex)
        {
            // Clears and refills the shared m_TemplateListListTemp with the usable templates of
            // one category, without padding items. Because m_TemplateListList refers to the same
            // object after construction, the displayed data changes too.
            if (m_TemplateListListTemp != null)
            {
                m_TemplateListListTemp.Clear();
            }
            TemplateListItem templateListItem = null;

            foreach (TemplateAdvance templateAdvance in m_TemplateCollection)
            {
                if (CheckTemplateFileSafe(templateAdvance) && templateAdvance.CategoryIndex == iCategoryIndex)
                {
                    templateListItem = new TemplateListItem(templateAdvance.Name, templateAdvance.Description,
                        templateAdvance.MovieFile, templateAdvance.PictureFile,
                        templateAdvance.TemplateIndex, templateAdvance.Stereoscopic);
                    m_TemplateListListTemp.Add(templateListItem);
                }
            }

            return m_TemplateListListTemp;
        }
        #endregion

        #region templateListArea_Loaded 载入电影
        private void templateListArea_Loaded(object sender, RoutedEventArgs e)
        {
            // Caches the scroll viewer and forwards its category changes.
            VmcScrollViewer sw = FindChildElementByName(listview, typeof(VmcScrollViewer)) as VmcScrollViewer;

            if (sw != null)
            {
                this._listScrollViewer = sw;
                sw.CurrentCategoryChangedEvent += new VmcScrollViewer.CurrentCategoryChangedEventHandler(sw_CurrentCategoryChangedEvent);
            }

            if (m_CurrentCategorySelectedIndex == 8)
                m_CurrentCategorySelectedIndex = 7;

            // Selects the preview position within the current page: preview 2 on category 3
            // selects 2 + 3 * 6 = 20.
            listview.SelectedIndex = m_TemplatePreviewIndex + m_CurrentCategorySelectedIndex * EVERY_THEME_COUNT;

            // This replaces whatever the selection handler stored for the assignment just above.
            m_playingTemplateIndex = m_TemplatePreviewIndex;

            // In asUpdateTemplate state the selected container gets focus, so keys start there.
            // The container may be null if it has not been generated.
            if (StateManager.CurrentState == AppState.asUpdateTemplate && -1 < listview.SelectedIndex)
            {
                ListViewItem lvi = listview.ItemContainerGenerator.ContainerFromIndex(listview.SelectedIndex) as ListViewItem;

                if (null != lvi)
                    lvi.Focus();
            }

            // Makes StartNextMoviePlay defer the fade-in to MediaOpened. The area counts as loaded
            // only after that call.
            m_IsLayoutLoaded = true;
            StartNextMoviePlay();
            m_IsTemplateAreaLoaded = true;
        }
        #endregion
        void sw_CurrentCategoryChangedEvent(int currentIndex)
        {
            // Passes the scroll viewer's category index on unchanged.
            if (this.TemplateListScrollChangedEvent != null)
            {
                this.TemplateListScrollChangedEvent(currentIndex);
            }
        }

        #region LayoutRoot_Loaded 重新加载布局，调换顺序

        private void LayoutRoot_Loaded(object sender, RoutedEventArgs e)
        {
            // Each call counts one load. The element collections are gathered only when the count
            // equals the list count, so every item's elements exist by then.
            m_LayoutLoadedIndex++;

            if (m_LayoutLoadedIndex == m_TemplateListList.Count)
            {
                GetBorder();

                foreach (object obj in m_TextObjectCollection)
                {
                    TextBlock textBlock = obj as TextBlock;

                    if (null != textBlock)
                    {
                        // Descriptions taller than 40 pixels are cut to 40 with an ellipsis. The
                        // tooltip is removed only from blocks that are not trimmed, so the full
                        // text stays reachable where it is cut.
                        if (DESCREPTION_HEIGHT < textBlock.ActualHeight)
                        {
                            textBlock.Height = DESCREPTION_HEIGHT;
                            textBlock.TextTrimming = TextTrimming.CharacterEllipsis;
                        }

                        if (TextTrimming.None == textBlock.TextTrimming)
                            textBlock.ToolTip = null;
                    }
                }

                // Restarting the counter lets the next full round of loads gather again.
                m_LayoutLoadedIndex = 0;
            }
        }

        #endregion

        #region GetBorder 获取指定的Border集合

        private void GetBorder()
        {
            // Rebuilds all three collections from the TemplateListViewBorder subtree. Each
            // collection is cleared first, so repeated layout rounds do not append duplicates.
            GetBorderToCollectionByName(m_ImageObjectCollection, IMAGE_BORDER);
            GetBorderToCollectionByName(m_MovieObjectCollection, MOVIE_BORDER);
            GetBorderToCollectionByName(m_TextObjectCollection, TEXT_BORDER);
        }

        #region 获取指定的Border集合 实现方法

        private void GetBorderToCollectionByName(BorderCollection borderCollection, string borderName)
        {
            if (borderCollection.Count != 0)
                borderCollection.Clear();

            FindChildElementByNameToCollection(TemplateListViewBorder, borderName, borderCollection);
        }

        private void FindChildElementByNameToCollection(DependencyObject obj, string name,
                                                        BorderCollection borderCollection)
        {
            // Pre-order walk of the whole subtree, root included, that adds every element whose
            // Name equals name exactly. It keeps descending below a match, so nested elements with
            // the same name are added too.
            object objName = obj.GetValue(FrameworkElement.NameProperty);
            if (objName != null &&
                objName.ToString().Equals(name))
            {
                borderCollection.Add(obj);
            }
            for (int i = 0; i < VisualTreeHelper.GetChildrenCount(obj); i++)
            {
                FindChildElementByNameToCollection(VisualTreeHelper.GetChild(obj, i), name,
                                                   borderCollection);
            }
        }

        #endregion

        #endregion
        #endregion

        #region Event Handlers


        #region listView_DoubleClick  事件转发

        private void listView_DoubleClick(object sender, EventArgs args)
        {
            // Forwards the list's double click unchanged as TemplateListDoubleClick.
            if (null != this.TemplateListDoubleClick)
                this.TemplateListDoubleClick(this, args);
        }
        #endregion
        #region 释放有关资源

        public void Dispose()
        {
            // Clears only the static template and style. These are shared, so clearing them
            // affects every instance.
            TempalteItem = null;
            TemplateStyle = null;
        }

        #endregion

        #region UserControl_TouchDown

        private void UserControl_TouchDown(object sender, TouchEventArgs e)
        {
            // Records where the touch started, relative to listview, for the swipe test in
            // UserControl_TouchUp. It then runs the base handling and marks the event handled.
            System.Windows.Input.TouchPoint tPoint = e.GetTouchPoint(listview);
            m_StartPosition = tPoint.Position.X;

            OnTouchDown(e);
            e.Handled = true;
        }

        #endregion

        #region UserControl_TouchMove

        private void UserControl_TouchMove(object sender, TouchEventArgs e)
        {
            // Lets the base class process the move and stops the event from routing further.
            OnTouchMove(e);
            e.Handled = true;
        }

        #endregion

        #region 触摸末位置事件

        /// <summary>
        /// 触摸末位置事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void UserControl_TouchUp(object sender, TouchEventArgs e)
        {
            // A horizontal move of more than m_DiffPixel (20) pixels pages forward when moving
            // left and back when moving right; the selection is not changed. Example: start 300
            // and end 250 give 50 > 20 leftwards, so from category 2 the list scrolls to position
            // 18 and the category becomes 3.
            System.Windows.Input.TouchPoint tPoint = e.GetTouchPoint(listview);
            m_EndPosition = tPoint.Position.X;

            int DiffPixel = (int)(m_EndPosition - m_StartPosition);
            if (DiffPixel < 0)
                DiffPixel = -DiffPixel;

            if (m_EndPosition < m_StartPosition && DiffPixel > m_DiffPixel)
            {
                // Stepping forward from category 7 scrolls to position 48 and leaves the index at
                // m_CategoryTotalCount (8). From 8, the else branch scrolls to 48 again and keeps
                // 8.
                if (0 <= m_CategorySelectedIndex && m_CategorySelectedIndex < m_CategoryTotalCount)
                {
                    MoveItems((m_CategorySelectedIndex + 1) * m_ThemeCount);
                    m_CategorySelectedIndex = m_CategorySelectedIndex + 1;
                }
                else if (m_CategorySelectedIndex >= m_CategoryTotalCount)
                {
                    MoveItems(m_CategoryTotalCount * m_ThemeCount);
                    m_CategorySelectedIndex = m_CategoryTotalCount;
                }
            }
            if (m_EndPosition > m_StartPosition && DiffPixel > m_DiffPixel)
            {
                if (0 < m_CategorySelectedIndex && m_CategorySelectedIndex <= m_CategoryTotalCount)
                {
                    // Stepping back from 8 is treated as stepping back from 7, so it lands on 6.
                    if (m_CategorySelectedIndex == m_CategoryTotalCount)
                        m_CategorySelectedIndex = 7;
                    MoveItems((m_CategorySelectedIndex - 1) * m_ThemeCount);
                    m_CategorySelectedIndex = m_CategorySelectedIndex - 1;
                }
                else if (m_CategorySelectedIndex <= 0)
                {
                    MoveItems(0);
                    m_CategorySelectedIndex = 0;
                }
            }


            // Fires after every release, including taps under the threshold.
            if (TemplateListScrollChangedEvent != null)
            {
                TemplateListScrollChangedEvent(m_CategorySelectedIndex);
            }

            OnTouchUp(e);
            e.Handled = true;
        }
        #endregion


        /// <summary>
        /// Records what a press looked like, so the release or leave handler can play the matching
        /// storyboard.
        /// </summary>
        private enum SetButtonUpLvi
        {
            NormalItem = 0,
            SelectedItem = 1,
            LeaveItem = 2,//用于解决鼠标拖过MouseDown事件的情况
        }

        /// <summary>
        /// The item that received the last press. The release and leave handlers animate only when
        /// they come from this same item.
        /// </summary>
        private object sourceLvi;
        /// <summary>
        /// Whether the pressed item was already selected at press time. Release and leave choose
        /// their storyboard from this, not from the current selection.
        /// </summary>
        private SetButtonUpLvi setButtonUpLvi;
        /// <summary>
        /// Reset to NormalItem on a single press and set to LeaveItem by the first mouse leave
        /// after it. Both leave branches choose the same storyboards.
        /// </summary>
        private SetButtonUpLvi LeaveItemLvi;


        /// <summary>
        /// Timestamp, in milliseconds, of the last accepted release or leave. Events arriving less
        /// than MIN_INTERVAL after it are dropped: after 5000, an event at 5060 is ignored, while
        /// one at 5150 is accepted and becomes the new base.
        /// </summary>
        private int _baseEventStamp = FIRST_TEMPLATE;

        #region OnPreviewMouseLeftButtonDownLvi

        private void OnPreviewMouseLeftButtonDownLvi(object sender, RoutedEventArgs e)
        {
            // Plays the press storyboard for normal or selected items on the item's rootGrid, but
            // only while the pointer is over contentBorder. Any exception, such as one from a
            // missing contentBorder, is swallowed.
            try
            {
                ListViewItem lvi = sender as ListViewItem;
                if (lvi == null)
                {
                    return;
                }
                sourceLvi = sender;

                Storyboard onMouseDownStoryboard = null;
                if (!lvi.IsSelected)
                {
                    setButtonUpLvi = SetButtonUpLvi.NormalItem;
                    onMouseDownStoryboard =
                        (sender as ListViewItem).Template.Resources["StoryboardOnMouseDownNormalItem"] as Storyboard;
                }
                else
                {
                    setButtonUpLvi = SetButtonUpLvi.SelectedItem;
                    onMouseDownStoryboard =
                       (sender as ListViewItem).Template.Resources["StoryboardOnMouseDownSelectedItem"] as Storyboard;
                }
                if (onMouseDownStoryboard == null)
                {
                    return;
                }
                Border contentBorder =
                    VisualTreeUtilities.FindNodeByNameFromVisualTree(sender as ListViewItem, "contentBorder") as Border;
                if (!(contentBorder.IsMouseOver || contentBorder.IsStylusOver))
                {
                    return;
                }
                Grid rootGrid = VisualTreeUtilities.FindNodeByNameFromVisualTree(sender as ListViewItem, "rootGrid") as Grid;
                if (rootGrid != null)
                {
                    rootGrid.BeginStoryboard(onMouseDownStoryboard);
                }

                MouseButtonEventArgs mbea = e as MouseButtonEventArgs;
                // A double press raises TemplateListDoubleClick and is left unhandled. A single
                // press is marked handled, which keeps the item from selecting itself on press;
                // selection happens in OnPreviewMouseLeftButtonUpLvi.
                if (mbea.ClickCount == 2)
                {
                    if (TemplateListDoubleClick != null)
                        TemplateListDoubleClick(this, e);
                    return;

                }
                else
                {
                    LeaveItemLvi = SetButtonUpLvi.NormalItem;
                }

                e.Handled = true;
            }
            catch (Exception)
            {
            }
        }

        #endregion

        #region OnPreviewMouseLeftButtonUpLvi

        private void OnPreviewMouseLeftButtonUpLvi(object sender, RoutedEventArgs e)
        {
            // Clears firstTouchId so the next touch can start a press, and drops releases within
            // MIN_INTERVAL of the last accepted one. It acts only when the release is on the
            // pressed item and the pointer is still over contentBorder.
            try
            {
                MouseButtonEventArgs mbea = e as MouseButtonEventArgs;
                TouchEventArgs tea = e as TouchEventArgs;

                if (firstTouchId != SELECT_NONE)
                {
                    firstTouchId = SELECT_NONE;
                }
                if (mbea != null)
                {
                    if ((mbea.Timestamp - _baseEventStamp) < MIN_INTERVAL)
                    {
                        return;
                    }
                    _baseEventStamp = mbea.Timestamp;
                }
                else if (tea != null)
                {
                    if ((tea.Timestamp - _baseEventStamp) < MIN_INTERVAL)
                    {
                        return;
                    }
                    _baseEventStamp = tea.Timestamp;

                }

                if (sourceLvi == sender)
                {


                    ListViewItem lvi = sender as ListViewItem;
                    if (lvi == null)
                    {
                        return;
                    }
                    Border contentBorder =
                        VisualTreeUtilities.FindNodeByNameFromVisualTree(sender as ListViewItem, "contentBorder") as Border;
                    if (!(contentBorder.IsMouseOver || contentBorder.IsStylusOver))
                    {
                        return;
                    }
                    Storyboard onMouseUpStoryboard = null;
                    // The storyboard depends only on the state stored at press time; both branches
                    // make the same choice.
                    if (!lvi.IsSelected)
                    {
                        if (setButtonUpLvi == SetButtonUpLvi.NormalItem)
                        {
                            onMouseUpStoryboard =
                                (sender as ListViewItem).Template.Resources["StoryboardOnMouseUpNormalItem"] as Storyboard;
                        }
                        else
                        {
                            onMouseUpStoryboard =
                               (sender as ListViewItem).Template.Resources["StoryboardOnMouseUpSelectedItem"] as Storyboard;
                        }

                    }
                    else
                    {
                        if (setButtonUpLvi == SetButtonUpLvi.NormalItem)
                        {
                            onMouseUpStoryboard =
                               (sender as ListViewItem).Template.Resources["StoryboardOnMouseUpNormalItem"] as Storyboard;
                        }
                        else
                        {
                            onMouseUpStoryboard =
                               (sender as ListViewItem).Template.Resources["StoryboardOnMouseUpSelectedItem"] as Storyboard;
                        }
                    }
                    if (onMouseUpStoryboard == null)
                    {
                        return;
                    }
                    Grid rootGrid = VisualTreeUtilities.FindNodeByNameFromVisualTree(sender as ListViewItem, "rootGrid") as Grid;
                    if (rootGrid != null)
                    {
                        rootGrid.BeginStoryboard(onMouseUpStoryboard);
                    }
                    (sender as ListViewItem).IsSelected = true;
                    e.Handled = true;

                }
            }
            catch (Exception)
            {
            }
        }

        #endregion

        #region  OnMouseLeaveLvi
        private void OnMouseLeaveLvi(object sender, RoutedEventArgs e)
        {
            // Plays the release storyboard when the pointer leaves the pressed item, so the
            // pressed look is undone without selecting the item. A mouse leave carries
            // MouseEventArgs, which is neither of the two checked types, so the MIN_INTERVAL check
            // is skipped for it.
            MouseButtonEventArgs mbea = e as MouseButtonEventArgs;
            TouchEventArgs tea = e as TouchEventArgs;

            if (firstTouchId != SELECT_NONE)
            {
                firstTouchId = SELECT_NONE;
            }
            if (mbea != null)
            {
                if ((mbea.Timestamp - _baseEventStamp) < MIN_INTERVAL)
                {
                    return;
                }
                _baseEventStamp = mbea.Timestamp;
            }
            else if (tea != null)
            {
                if ((tea.Timestamp - _baseEventStamp) < MIN_INTERVAL)
                {
                    return;
                }
                _baseEventStamp = tea.Timestamp;
            }

            if (sourceLvi == sender)
            {

                ListViewItem lvi = sender as ListViewItem;
                if (lvi == null)
                {
                    return;
                }
                Storyboard onMouseUpStoryboard = null;
                if (LeaveItemLvi != SetButtonUpLvi.LeaveItem)
                {
                    if (setButtonUpLvi == SetButtonUpLvi.NormalItem)
                    {
                        onMouseUpStoryboard =
                            (sender as ListViewItem).Template.Resources["StoryboardOnMouseUpNormalItem"] as Storyboard;
                    }
                    else if (setButtonUpLvi == SetButtonUpLvi.SelectedItem)
                    {
                        onMouseUpStoryboard =
                           (sender as ListViewItem).Template.Resources["StoryboardOnMouseUpSelectedItem"] as Storyboard;
                    }
                    LeaveItemLvi = SetButtonUpLvi.LeaveItem;
                }
                else
                {
                    if (setButtonUpLvi == SetButtonUpLvi.NormalItem)
                    {
                        onMouseUpStoryboard =
                           (sender as ListViewItem).Template.Resources["StoryboardOnMouseUpNormalItem"] as Storyboard;
                    }
                    else if (setButtonUpLvi == SetButtonUpLvi.SelectedItem)
                    {
                        onMouseUpStoryboard =
                           (sender as ListViewItem).Template.Resources["StoryboardOnMouseUpSelectedItem"] as Storyboard;
                    }
                }
                if (onMouseUpStoryboard == null)
                {
                    return;
                }
                Grid rootGrid = VisualTreeUtilities.FindNodeByNameFromVisualTree(sender as ListViewItem, "rootGrid") as Grid;
                if (rootGrid != null)
                {
                    rootGrid.BeginStoryboard(onMouseUpStoryboard);
                }
            }
        }

        #endregion

        #region OnPreviewTouchDownLvi

        private void OnPreviewTouchDownLvi(object sender, RoutedEventArgs e)
        {
            try
            {
                TouchEventArgs tea = e as TouchEventArgs;
                // Only the first finger is tracked: firstTouchId stores its device id, and other
                // touches are ignored until a release or leave resets it to SELECT_NONE. The rest
                // mirrors the mouse press handler, with exceptions swallowed.
                if (firstTouchId == SELECT_NONE)
                {
                    firstTouchId = tea.TouchDevice.Id;

                    ListViewItem lvi = sender as ListViewItem;
                    if (lvi == null)
                    {
                        return;
                    }
                    sourceLvi = sender;

                    Storyboard onMouseDownStoryboard = null;
                    if (!lvi.IsSelected)
                    {
                        setButtonUpLvi = SetButtonUpLvi.NormalItem;
                        onMouseDownStoryboard =
                            (sender as ListViewItem).Template.Resources["StoryboardOnMouseDownNormalItem"] as Storyboard;
                    }
                    else
                    {
                        setButtonUpLvi = SetButtonUpLvi.SelectedItem;
                        onMouseDownStoryboard =
                           (sender as ListViewItem).Template.Resources["StoryboardOnMouseDownSelectedItem"] as Storyboard;
                    }
                    if (onMouseDownStoryboard == null)
                    {
                        return;
                    }
                    Border contentBorder =
                        VisualTreeUtilities.FindNodeByNameFromVisualTree(sender as ListViewItem, "contentBorder") as Border;
                    if (!(contentBorder.IsMouseOver || contentBorder.IsStylusOver))
                    {
                        return;
                    }
                    Grid rootGrid = VisualTreeUtilities.FindNodeByNameFromVisualTree(sender as ListViewItem, "rootGrid") as Grid;
                    if (rootGrid != null)
                    {
                        rootGrid.BeginStoryboard(onMouseDownStoryboard);
                    }

                    MouseButtonEventArgs mbea = e as MouseButtonEventArgs;
                    if (mbea.ClickCount == 2)
                    {
                        if (TemplateListDoubleClick != null)
                            TemplateListDoubleClick(this, e);
                        return;

                    }
                    else
                    {
                        LeaveItemLvi = SetButtonUpLvi.NormalItem;
                    }

                    e.Handled = true;

                }
            }
            catch (Exception)
            {
            }
        }

        #endregion

        #region OnPreviewTouchUpLvi

        private void OnPreviewTouchUpLvi(object sender, RoutedEventArgs e)
        {
            // Handles a release the same way as OnPreviewMouseLeftButtonUpLvi.
            try
            {
                MouseButtonEventArgs mbea = e as MouseButtonEventArgs;
                TouchEventArgs tea = e as TouchEventArgs;

                if (firstTouchId != SELECT_NONE)
                {
                    firstTouchId = SELECT_NONE;
                }
                if (mbea != null)
                {
                    if ((mbea.Timestamp - _baseEventStamp) < MIN_INTERVAL)
                    {
                        return;
                    }
                    _baseEventStamp = mbea.Timestamp;
                }
                else if (tea != null)
                {
                    if ((tea.Timestamp - _baseEventStamp) < MIN_INTERVAL)
                    {
                        return;
                    }
                    _baseEventStamp = tea.Timestamp;
                }

                if (sourceLvi == sender)
                {


                    ListViewItem lvi = sender as ListViewItem;
                    if (lvi == null)
                    {
                        return;
                    }
                    Border contentBorder =
                        VisualTreeUtilities.FindNodeByNameFromVisualTree(sender as ListViewItem, "contentBorder") as Border;
                    if (!(contentBorder.IsMouseOver || contentBorder.IsStylusOver))
                    {
                        return;
                    }
                    Storyboard onMouseUpStoryboard = null;
                    if (!lvi.IsSelected)
                    {
                        if (setButtonUpLvi == SetButtonUpLvi.NormalItem)
                        {
                            onMouseUpStoryboard =
                                (sender as ListViewItem).Template.Resources["StoryboardOnMouseUpNormalItem"] as Storyboard;
                        }
                        else
                        {
                            onMouseUpStoryboard =
                               (sender as ListViewItem).Template.Resources["StoryboardOnMouseUpSelectedItem"] as Storyboard;
                        }

                    }
                    else
                    {
                        if (setButtonUpLvi == SetButtonUpLvi.NormalItem)
                        {
                            onMouseUpStoryboard =
                               (sender as ListViewItem).Template.Resources["StoryboardOnMouseUpNormalItem"] as Storyboard;
                        }
                        else
                        {
                            onMouseUpStoryboard =
                               (sender as ListViewItem).Template.Resources["StoryboardOnMouseUpSelectedItem"] as Storyboard;
                        }
                    }
                    if (onMouseUpStoryboard == null)
                    {
                        return;
                    }
                    Grid rootGrid = VisualTreeUtilities.FindNodeByNameFromVisualTree(sender as ListViewItem, "rootGrid") as Grid;
                    if (rootGrid != null)
                    {
                        rootGrid.BeginStoryboard(onMouseUpStoryboard);
                    }
                    (sender as ListViewItem).IsSelected = true;
                    e.Handled = true;

                }

                // WpfUtilities decides whether this touch completes a double tap. The check runs
                // only if no earlier return or exception has ended the handler.
                if (WpfUtilities.CheckIsTouchDoubleClickedItem(sender, e))
                {
                    if (TemplateListDoubleClick != null)
                        TemplateListDoubleClick(this, e);
                    return;
                }
            }
            catch (Exception)
            {
            }
        }

        #endregion

        public static class VisualTreeUtilities
        {
            /// <summary>
            /// Depth-first search by exact ordinal Name. Children that are not FrameworkElements
            /// become null and are skipped. Returns null for a null root, a blank name or no match.
            /// </summary>
            public static FrameworkElement FindNodeByNameFromVisualTree(FrameworkElement f, string name)
            {
                FrameworkElement result = null;

                if (f == null || string.IsNullOrWhiteSpace(name))
                {
                    return result;
                }

                if (string.CompareOrdinal(f.Name, name) == 0)
                {
                    return f;
                }

                for (int i = 0; i < VisualTreeHelper.GetChildrenCount(f); i++)
                {
                    result = FindNodeByNameFromVisualTree(VisualTreeHelper.GetChild(f, i) as FrameworkElement, name);
                    if (result != null)
                    {
                        return result;
                    }
                }

                return result;
            }
        }


        #endregion

        #region 处理对KeyDown事件

        //flag变量用来解决循环问题
        private void OntemplateKeyDown(object sender, KeyEventArgs e)
        {
            // Arrow-key navigation over pages of six: positions 0, 6, ..., 42 start a page. On a
            // page start, Left scrolls back one page and recomputes the selection from the new
            // category, treating 8 as 7 and clamping negative results to 0. Right moves one item
            // and sets flag, so the general branch below does not move again: 18 becomes 19, not
            // 20.
            bool flag = false;
            if (listview.SelectedIndex==0||listview.SelectedIndex==6||listview.SelectedIndex==12||listview.SelectedIndex==18||listview.SelectedIndex==24||listview.SelectedIndex==30||listview.SelectedIndex==36||listview.SelectedIndex==42)
            {
                if (e.Key == Key.Left)
                {
                    if (m_CategorySelectedIndex == m_CategoryTotalCount)
                        m_CategorySelectedIndex =7;
                    MoveItems((m_CategorySelectedIndex - 1) * m_ThemeCount);
                    m_CategorySelectedIndex = m_CategorySelectedIndex - 1;

                    if(m_CategorySelectedIndex < 0)
                    {
                        m_CategorySelectedIndex = 0;
                    }

                    listview.SelectedIndex = m_CategorySelectedIndex * m_ThemeCount;
                    
                    if( listview.SelectedIndex < 0)
                    {
                        listview.SelectedIndex = 0;
                    }

                }

                if (e.Key == Key.Right)
                {
                    listview.SelectedIndex = listview.SelectedIndex + 1;
                    // 44 is the highest position this handler selects.
                    if(listview.SelectedIndex >44)
                    {
                        listview.SelectedIndex = 44;
                    }
                    flag =true;
                }
            }
            // On a page end (5, 11, ..., 41), Left selects the previous item, while Right only
            // scrolls to the next page and advances the category without changing the selection.
            if (listview.SelectedIndex == 5 || listview.SelectedIndex == 11 || listview.SelectedIndex ==17 ||listview.SelectedIndex ==23|| listview.SelectedIndex ==29 ||listview.SelectedIndex ==35 ||listview.SelectedIndex ==41 )
            {
                if (e.Key == Key.Left)
                {
                    listview.SelectedIndex = listview.SelectedIndex - 1;
                }           

                if (e.Key == Key.Right)
                {
                    MoveItems((m_CategorySelectedIndex + 1) * m_ThemeCount);
                    m_CategorySelectedIndex = m_CategorySelectedIndex + 1;
                }
            }
            else
            {
                if (e.Key == Key.Left)
                {
                    listview.SelectedIndex = listview.SelectedIndex - 1;
                    if (listview.SelectedIndex  < 0)
                    {
                        listview.SelectedIndex = 0;
                    }
                }

                if (e.Key == Key.Right)
                {
                    if (!flag)
                    {
                        listview.SelectedIndex = listview.SelectedIndex + 1;
                        if(listview.SelectedIndex >44)
                        {
                            listview.SelectedIndex = 44;
                        }
                    }
                    flag = false;
                }

            }
            // Fires with the page index after every key press, and the key is then marked handled
            // so it stops routing.
            if (TemplateListScrollChangedEvent != null)
            {
                TemplateListScrollChangedEvent(m_CategorySelectedIndex);
            }
            e.Handled = true;
        }
        #endregion

        #region Fields（成员变量）

        private const int FIRST_TEMPLATE = 0;
        private const int FIRST_CATEGORY = 0;
        private const int OBJECT_NONE = 0;
        /// <summary>
        /// Height in pixels above which LayoutRoot_Loaded trims a description.
        /// </summary>
        private const int DESCREPTION_HEIGHT = 40;
        private const int SELECT_NONE = -1;
        private const int STOP_TIMER_VALUE = 500;
        private const int START_TIMER_VALUE = 1000;
        private const string IMAGE_BORDER = "ImageBorder";
        private const string MOVIE_BORDER = "MovieBorder";
        private const string TEXT_BORDER = "DescriptionText";
        private const int MIN_VOLUME_VALUE = 0;
        private const int MAX_VOLUME_VALUE = 1;
        /// <summary>
        /// Compared with the requested category ID in GetInitCategoryId when
        /// PBEnvironment.DisableDiscTemplate is non-zero.
        /// </summary>
        private const string DISC_GUID = "3D5413E3-EFC4-4c1c-84C4-B1A2B993342E";
        private const int DISC_DISPLAY = 0;

        #region TemplateArea的成员变量
        /// <summary>
        /// Seeds m_CategoryTotalCount, the highest page index that swipe paging steps to.
        /// </summary>
        private const int CATEGORY_TOTAL_COUNT = 8;
        /// <summary>
        /// Items per page. StartNextMoviePlay, MoveItems, TemplateCategoryChanged and
        /// GetTemplateCollectionByID use it directly, while touch and key paging use the copy
        /// m_ThemeCount, so the two must stay equal.
        /// </summary>
        private const int EVERY_THEME_COUNT = 6;
        /// <summary>
        /// Minimum horizontal touch travel, in pixels, that counts as a swipe.
        /// </summary>
        private const int DIFFENT_PIXEL = 20;

        private int m_CategoryTotalCount = CATEGORY_TOTAL_COUNT;
        private int m_ThemeCount = EVERY_THEME_COUNT;
        private int m_DiffPixel = DIFFENT_PIXEL;

        #endregion

        /// <summary>
        /// Device id of the touch being tracked, or SELECT_NONE when no touch is tracked.
        /// </summary>
        private int firstTouchId = SELECT_NONE;
        /// <summary>
        /// Debounce window, in milliseconds, for release and leave events.
        /// </summary>
        private const int MIN_INTERVAL = 100;
        #endregion
    }

    #endregion
}
