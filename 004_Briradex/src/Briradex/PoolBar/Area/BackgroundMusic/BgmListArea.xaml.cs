/*
 * Builds and drives a WPF background-music picker over a shared list of tracks. The list holds the
 * template's own track, up to eight recommended tracks from the template's music channel, and one
 * user-chosen entry that always sits last. A rebuild first fills the list on the UI thread with
 * blank recommended placeholders. A background thread then fetches random recommendations and
 * fills the placeholders through the dispatcher, after which the leftovers are dropped and the
 * project's track is selected and previewed. Clicks preview a track after a short delay, the pick
 * dialog replaces the last entry, and the host later commits the highlighted item to the current
 * project or rolls back the dialog's changes.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media.Animation;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using Poolbar.DataSource.MusicData;
using PbCore;
using PbControls;
using Poolbar.DataSource.ProjectData;
using Poolbar.DataSource.TemplateData;
using System.IO;
using PbResource;
using System.Threading;
using BgmListItem = Sony.Pelvovan.MusicProvider.DataClasses.BgmListItem;
using FadePlayData = Sony.PELVOVAN.VMC.FrameUI.FadePlayData;
using RecommendMusicStrategy = Sony.PELVOVAN.VMC.FrameUI.RecommendMusicStrategy;

namespace Briradex.PoolBar.Area.BackgroundMusic
{
    /// <summary>
    ///BgmListArea.xaml  逻辑实现类
    /// </summary>
    public partial class BgmListArea : UserControl
    {
        #region Constant

        /// <summary>
        /// Upper bound on recommended slots. When the project's current recommended track is added
        /// as a full item it takes one slot, which leaves seven placeholders.
        /// </summary>
        private const int MAX_RECOMMENDEDMUSIC_COUNT = 8;
        #endregion

        #region Fields

        private string m_parentWinKey = string.Empty;
        /// <summary>
        /// One-shot timer that delays previewing a clicked track by 500 ms. Each click replaces it,
        /// and PlayTimeTrick or StopMusic tear it down, so only the last click plays.
        /// </summary>
        private DispatcherTimer playTimer;
        /// <summary>
        /// Item whose delayed preview is pending; PlayTimeTrick and BackMusicCannotReadAndRemove
        /// both act on it.
        /// </summary>
        private BgmListItem itmePlayed;
        /// <summary>
        /// Shared static container rather than a per-instance list, so its contents survive between
        /// instances; IsNeedReLoadBGMMusic decides whether it must be rebuilt.
        /// </summary>
        private BgmListItemCollection bgmCollection = BackGroundMusicListCollection.BGMListItemContainer;
        private BgmPlayer musicPlayer;
        /// <summary>
        /// Project audio path captured when binding starts. IsAudioFile re-adds this file to the
        /// project whenever it still passes the audio check.
        /// </summary>
        private string oldMusicSelected = string.Empty;

        /// <summary>
        /// Becomes true only once an item has been selected after loading. OnItemClicked ignores
        /// preview requests until then, and OnLoaded uses it to skip a rebuild.
        /// </summary>
        private bool isLoaded = false;
        /// <summary>
        /// Set by the host through IsClosed. While it is true the list is still bound and selected,
        /// but no track is auto-played.
        /// </summary>
        private bool isClosed = false;
        private UserControl logicParent = null;

        /// <summary>
        /// Created signalled. LoadRecommendedMusic waits on it and resets it, and
        /// BGMListViewSetting sets it again, so a new loader thread waits for the previous binding
        /// pass to finish.
        /// </summary>
        private ManualResetEvent m_waitHandle = null;
        /// <summary>
        /// Cleared at the start of each binding pass. If it is set to true from outside, the fill
        /// loop stops early, BGMListViewSetting skips trimming and selection, and the next load
        /// forces a rebuild.
        /// </summary>
        private bool m_bIsLoadRecommendedMusicEnd = false;
        /// <summary>
        /// Set when the user opens the pick dialog, so a background load that finishes later does
        /// not override that selection or start playback.
        /// </summary>
        private bool m_bIsUserSelect = false;
        private ITemplate currentTemplate = null;
        /// <summary>
        /// Snapshot taken by PreviewSelectedMusicInfo after the pick dialog closes.
        /// SelectedMusicCanceled uses this field and the next five to restore the registry value,
        /// the last list entry and the dialog's environment settings.
        /// </summary>
        private string m_OrignalMusicPath = string.Empty;
        private string m_filePathOfMusic = string.Empty;
        private int m_iMusicFileSelectedMode = 0;
        private int m_iMusicFileSelectedChannel = 1;
        private bool m_bMusicFileAutoPlay = false;
        private bool m_bMusicFileChorusPlay = false;
        /// <summary>
        /// True only when the last pick dialog ended with OK; it decides whether
        /// SelectedMusicCanceled restores the chosen file.
        /// </summary>
        private bool m_bIsMusicBoxOKClicked = false;
        /// <summary>
        /// True when the project's current recommended track was added as a full item. This reduces
        /// the placeholder count and makes the fill loop skip that file.
        /// </summary>
        private bool m_bIsCurrentMusicRecommened = false;
        #endregion

        #region Constructor

        public BgmListArea()
        {
            InitializeComponent();
            m_waitHandle = new ManualResetEvent(true);
            musicPlayer = new BgmPlayer(playBorder);
            // The list view shows the shared collection directly, so every add, remove, replace or
            // move on bgmCollection appears in the UI.
            bgmListView.ItemsSource = bgmCollection;
            bgmListView.FolderItemClicked += new EventHandler<Sony.PELVOVAN.VMC.FrameUI.ItemClickedEventArgs>(OnItemClicked);
            bgmListView.MusicSelectedClicked += new EventHandler<RoutedEventArgs>(OnMusicSelected);
        }

        #endregion

        #region Properties

        public ITemplate CurrentTemplate
        {
            get { return currentTemplate; }
        }


        /// <summary>
        /// Setting this to true from outside makes a running fill loop stop and forces the next
        /// InitializeBindingMusic to rebuild the list.
        /// </summary>
        public bool IsLoadRecommendedMusicEnd
        {
            get
            {
                return (this.m_bIsLoadRecommendedMusicEnd);
            }
            set
            {
                this.m_bIsLoadRecommendedMusicEnd = value;
            }
        }
        
        public bool IsLoaded
        {
            get { return isLoaded; }
        }

        public bool IsClosed
        {
            set { isClosed = value; }
        }

        public UserControl LogicParent
        {
            set { logicParent = value; }
        }

        /// <summary>
        /// Identifies the parent window whose wait-cursor hook is switched off once loading
        /// finishes.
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
        #endregion

        #region Events
        //声明事件
        public event EventHandler BgmListAreaDoubleClick;
        public event EventHandler BgmListAreaSingleClick;

        #endregion

        #region Reload Check

        /// <summary>
        /// Any of four flags forces a reload; otherwise the list size is compared with the
        /// channel's track count. Example: a list holding the default, three recommended and the
        /// selected entry has 5 items; if the channel now has 4 tracks, 5 &lt; 10 and 4 &gt; 3, so
        /// the list is rebuilt. With 10 or more items, the count alone never triggers a rebuild.
        /// Convert.ToUInt32 throws on a non-numeric channel ID.
        /// </summary>
        private bool IsNeedReLoadBGMMusic()
        {
            bool flag = (BackGroundMusicListCollection.IsTemplateChaged || BackGroundMusicListCollection.IsFirstBGMView || PbProjectMgr.IsNewProjectForLoadBGM || this.m_bIsLoadRecommendedMusicEnd);
            if (!flag)
            {
                ITemplate currentTemplate = PbTemplateMgr.GetCurrentTemplate();
                if (!string.IsNullOrEmpty(currentTemplate.MusicChannelID))
                {
                    uint id = Convert.ToUInt32(currentTemplate.MusicChannelID);
                    int tempCnt = PbChannelMgr.FindMusicCountOfChannel(id);
                    if (bgmCollection.Count < (MAX_RECOMMENDEDMUSIC_COUNT + 2) && tempCnt > (bgmCollection.Count - 2))
                    {
                        flag = true;
                    }
                }
            }

            return (flag);
        }

        #endregion

        #region Methods For BgmListAreaLogic
        /// <summary>
        /// The first showing builds the list; later showings only reselect the project's track,
        /// preview it and focus it.
        /// </summary>
        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            if (isLoaded)
            {
                PlayCurrentMusic();
                return;
            }

            InitializeBindingMusic();
        }

        /// <summary>
        /// Public entry point that resets the load state. It either rebuilds the list, with
        /// selection and playback finishing later in BGMListViewSetting, or reuses the existing
        /// list and selects and plays at once. The wait cursor set here stays until one of those
        /// paths restores it.
        /// </summary>
        public void InitializeBindingMusic()
        {
            isClosed = false;
            isLoaded = false;
            this.Cursor = Cursors.Wait;
            musicPlayer.Stop();
            // Captured before any rebuild so that IsAudioFile can keep this file registered with
            // the project.
            oldMusicSelected = PbProjectMgr.CurrentProject.AudioFile;
            string addFile = PbProjectMgr.CurrentProject.AudioFile.Trim();
            if (IsNeedReLoadBGMMusic())
            {
                BindingMusicsToList();
                // These one-shot flags are cleared after a rebuild, so the next showing reuses the
                // list unless something sets them again.
                if (BackGroundMusicListCollection.IsTemplateChaged)
                {
                    BackGroundMusicListCollection.IsTemplateChaged = false;
                }

                if (BackGroundMusicListCollection.IsFirstBGMView)
                {
                    BackGroundMusicListCollection.IsFirstBGMView = false;
                }

                PbProjectMgr.IsNewProjectForLoadBGM = false;
            }
            else
            {
                // The reuse path performs the same select, play and focus steps as
                // PlayCurrentMusic.
                currentTemplate = PbTemplateMgr.GetCurrentTemplate();
                bgmListView.SelectedIndex = GetFocusItemItem();
                BgmListItem item = bgmListView.SelectedItem as BgmListItem;
                if (!isClosed && null != item && !string.IsNullOrEmpty(item.FilePath) && File.Exists(item.FilePath) && this.IsAudioFile(item.FilePath))
                {
                    musicPlayer.Play(item.FilePath, item.MusicFadePlayData);
                }
                isLoaded = true;
                this.Cursor = Cursors.Arrow;
                //focus the selected item of the music list
                if (-1 < bgmListView.SelectedIndex)
                {
                    // ContainerFromIndex returns null when the row has no generated container, for
                    // example under UI virtualization; focus is then skipped.
                    ListViewItem item1 = bgmListView.musicListView.ItemContainerGenerator.ContainerFromIndex(bgmListView.SelectedIndex) as ListViewItem;
                    if (null != item1)
                    {
                        item1.Focus();
                    }
                }
                // Switches off the wait cursor of the parent window identified by WinKey.
                WndWaitHook.GetWaitHook(this.m_parentWinKey).ChangeWaitCursor(false);
            }

            // Runs on both paths and adds the project's existing audio file to the project again
            // after the list work.
            if (!string.IsNullOrEmpty(addFile))
            {
                PbProjectMgr.AddAudio(addFile);
            }
        }

        /// <summary>
        /// Used when the control is loaded again. It refreshes currentTemplate, highlights the
        /// project's track, plays it if the file exists and passes IsAudioFile, marks the control
        /// loaded and focuses the row.
        /// </summary>
        private void PlayCurrentMusic()
        {
            ITemplate template = PbTemplateMgr.GetCurrentTemplate();
            this.currentTemplate = template;
            bgmListView.SelectedIndex = GetFocusItemItem();
            BgmListItem item = bgmListView.SelectedItem as BgmListItem;
            if (!isClosed && null != item && !string.IsNullOrEmpty(item.FilePath) && File.Exists(item.FilePath) && this.IsAudioFile(item.FilePath))
            {
                musicPlayer.Play(item.FilePath, item.MusicFadePlayData);
            }
            isLoaded = true;
            this.Cursor = Cursors.Arrow;
            //focus the selected item of the music list
            if (-1 < bgmListView.SelectedIndex)
            {
                ListViewItem item1 = bgmListView.musicListView.ItemContainerGenerator.ContainerFromIndex(bgmListView.SelectedIndex) as ListViewItem;
                if (null != item1)
                {
                    item1.Focus();
                }
            }

            WndWaitHook.GetWaitHook(this.m_parentWinKey).ChangeWaitCursor(false);
        }

        /// <summary>
        /// The order matters: default track, recommended placeholders, then the selected entry,
        /// which several methods assume is the last item. The placeholders must exist before the
        /// thread starts so that it has slots to fill.
        /// </summary>
        private void BindingMusicsToList()
        {
            this.bgmCollection.Clear();
            GetDefaultMusic();
            GetMusicRecommended();
            GetMusicSelected();
            // Fetching recommendations runs off the UI thread. IsBackground lets the process exit
            // without waiting for this thread.
            Thread thd = new Thread(new ThreadStart(this.LoadRecommendedMusic));
            thd.IsBackground = true;
            thd.Start();
        }

        /// <summary>
        /// Plays the highlighted item only if its file exists and passes IsAudioFile; nothing
        /// happens when nothing is selected.
        /// </summary>
        private void PlaySelectMusic()
        {
            if (bgmListView.SelectedItem != null)
            {
                BgmListItem item = bgmListView.SelectedItem as BgmListItem;
                if (!string.IsNullOrEmpty(item.FilePath) && File.Exists(item.FilePath) && this.IsAudioFile(item.FilePath))
                {
                    musicPlayer.Play(item.FilePath, item.MusicFadePlayData);
                }
            }
        }

        #region Music List Building

        /// <summary>
        /// Adds the template's track first, but only if its file exists. Without it the list has no
        /// default entry, and recommended items start at index 0.
        /// </summary>
        private void GetDefaultMusic()
        {
            ITemplate template = PbTemplateMgr.GetCurrentTemplate();
            this.currentTemplate = template;
            if (null != template && !string.IsNullOrEmpty(template.AudioFile) && File.Exists(template.AudioFile))
            {
                BgmListItem item = this.ConstructBgmListItem(template.AudioFile, MusicType.DefaultMusic, template.ThumbnailPath);
                item.MusicName = template.AudioTitle.Trim();
                if (null == item.ThumbImage)
                {
                    ImageLoader loader = new ImageLoader();
                    item.ThumbImage = loader.GetSource("track_no_image.png") as BitmapImage;
                }

                this.bgmCollection.Add(item);
            }
        }

        /// <summary>
        /// The placeholder count is the smaller of the channel's track count and the free slots.
        /// Example: a channel with 20 tracks and the project's recommended track present gives 8 -
        /// 1 = 7 blank items; a channel with 3 tracks gives 3 blank items.
        /// </summary>
        private void GetMusicRecommended()
        {
            int recommendedMusicCnt = MAX_RECOMMENDEDMUSIC_COUNT;
            this.m_bIsCurrentMusicRecommened = false;
            // GetCurrentRecommendedMusic adds an item only when the project's audio file exists,
            // so an empty path passes this test without adding anything.
            if ((UserAudioType.UserHit == PbProjectMgr.CurrentProject.AudioType) || string.IsNullOrEmpty(PbProjectMgr.CurrentProject.AudioFile))
            {
                if (this.GetCurrentRecommendedMusic())
                {
                    this.m_bIsCurrentMusicRecommened = true;
                    recommendedMusicCnt--;
                }
            }

            ITemplate template = PbTemplateMgr.GetCurrentTemplate();
            if (!string.IsNullOrEmpty(template.MusicChannelID))
            {
                uint id = Convert.ToUInt32(template.MusicChannelID);
                int tempCnt = PbChannelMgr.FindMusicCountOfChannel(id);
                if (tempCnt > recommendedMusicCnt)
                {
                    tempCnt = recommendedMusicCnt;
                }

                //loads empty items with loader music thumbnail to display to user till the real recommended items are loaded
                ImageLoader loader = new ImageLoader();
                // One placeholder image is shared by all blank items until the loader replaces
                // each one.
                BitmapImage musicImage = loader.GetSource("track_no_image.png") as BitmapImage;
                for (int i = 0; i < tempCnt; i++)
                {
                    BgmListItem item = new BgmListItem();
                    item.MusicType = MusicType.RecommendedMusic;
                    item.ThumbImage = musicImage;
                    this.bgmCollection.Add(item);
                }
            }
        }

        /// <summary>
        /// Adds the project's audio file as a filled recommended item, with a thumbnail looked up
        /// from the file's genre tag. Returns false without adding anything when the file is
        /// missing.
        /// </summary>
        private bool GetCurrentRecommendedMusic()
        {
            bool flag = false;
            BgmListItem item = null;
            if (!string.IsNullOrEmpty(PbProjectMgr.CurrentProject.AudioFile) && File.Exists(PbProjectMgr.CurrentProject.AudioFile))
            {
                CMusicInfo musicInfo = new CMusicInfo(PbProjectMgr.CurrentProject.AudioFile);
                string genre = musicInfo.GetProperty(MusicInfoPropertyID.WM_Genre).ToString();
                string strThum = PbChannelMgr.GetMusicThumbnailPath(genre);
                item = ConstructBgmListItem(PbProjectMgr.CurrentProject.AudioFile, MusicType.RecommendedMusic, strThum);
                if (null == item.ThumbImage)
                {
                    ImageLoader loader = new ImageLoader();
                    item.ThumbImage = loader.GetSource("track_no_image.png") as BitmapImage;
                }

                bgmCollection.Add(item);
                flag = true;
            }
            return flag;
        }

        /// <summary>
        /// Adds the single selected entry that closes the list. It uses the project file for user
        /// audio, and otherwise the path stored in the MusicFile registry value. A missing path
        /// yields a blank item with an empty FilePath, which PlayTimeTrick and GetFocusItemItem
        /// treat as no user file.
        /// </summary>
        private void GetMusicSelected()
        {
            BgmListItem item = null;
            string strPath = string.Empty;
            if (UserAudioType.UserAudio == PbProjectMgr.CurrentProject.AudioType)
            {
                strPath = PbProjectMgr.CurrentProject.AudioFile.Trim();
            }
            else
            {
                strPath = RegisterManager.RegEntry.GetKey(RegisterEntry.CurrentUserKey, "Software\\Sony Corporation\\PELVOVAN Movie Creator\\1.0\\File\\Selected\\", "MusicFile");
            }

            if (!string.IsNullOrEmpty(strPath) && File.Exists(strPath))
            {
                CMusicInfo musicInfo = new CMusicInfo(strPath);
                string genre = musicInfo.GetProperty(MusicInfoPropertyID.WM_Genre).ToString();
                string strThum = PbChannelMgr.GetMusicThumbnailPath(genre);
                item = ConstructBgmListItem(strPath, MusicType.SelectedMusic, strThum);
                if (null == item.ThumbImage)
                {
                    ImageLoader loader = new ImageLoader();
                    item.ThumbImage = loader.GetSource("track_no_image.png") as BitmapImage;
                }
            }
            else
            {
                item = new BgmListItem();
                item.MusicType = MusicType.SelectedMusic;
                ImageLoader loader = new ImageLoader();
                item.ThumbImage = loader.GetSource("track_blank.png") as BitmapImage;
            } 

            bgmCollection.Add(item);
        }

        #endregion

        #region Helper methods

        /// <summary>
        /// Builds a filled recommended item from channel data. A non-positive duration is
        /// re-measured through ReGetMusicLength.
        /// </summary>
        private BgmListItem ConstructMusicByIMusicData(IMusicData musicItemSelected)
        {
            BgmListItem item = new BgmListItem();
            item.MusicName = musicItemSelected.MusicName.Trim();
            item.ArtistName = musicItemSelected.Artist.Trim();
            item.FilePath = musicItemSelected.Filename;
            item.Length = musicItemSelected.Duration;
            if (item.Length <= 0)
            {
                item.Length = (long)ReGetMusicLength(item.FilePath);
            }

            item.MusicFadePlayData = new FadePlayData(musicItemSelected.Filename, musicItemSelected.Duration);
            item.MusicType = MusicType.RecommendedMusic;
            return item;

        }
 
        /// <summary>
        /// Returns PbChannelMgr.CheckAudio's verdict for filePath. As a side step it also re-adds
        /// oldMusicSelected to the project when that file exists and passes the same check. Every
        /// playback path in this class goes through here.
        /// </summary>
        private bool IsAudioFile(string filePath)
        {
            bool result = PbChannelMgr.CheckAudio(filePath);
            if (!string.IsNullOrEmpty(oldMusicSelected) && File.Exists(oldMusicSelected) && PbChannelMgr.CheckAudio(oldMusicSelected))
            {
                PbProjectMgr.AddAudio(oldMusicSelected);
            }
            return result;
        }

        /// <summary>
        /// Returns the first recommended item with an empty path, in list order, or null when every
        /// slot is filled.
        /// </summary>
        private BgmListItem GetFirstEmptyRecommendedMusic()
        {
            BgmListItem bgmItem = null;
            //search for empty recommened music item
            for (int i = 0; i < this.bgmCollection.Count; i++)
            {
                if (MusicType.RecommendedMusic == this.bgmCollection[i].MusicType && string.IsNullOrEmpty(this.bgmCollection[i].FilePath))
                {
                    bgmItem = this.bgmCollection[i];
                    break;
                }
            }
            return bgmItem;
        }

        /// <summary>
        /// Marshals itself synchronously to the UI thread because it changes items of the bound
        /// collection. It copies the data into the next empty slot and drops the data when no slot
        /// is left.
        /// </summary>
        private void SetRecommendedMusicinfo(BgmListItem recommendMusic)
        {
            if (!this.Dispatcher.CheckAccess())
            {
                this.Dispatcher.Invoke(DispatcherPriority.Send, new Action<BgmListItem>(this.SetRecommendedMusicinfo), recommendMusic);
                return;
            }

            BgmListItem recommendedMusic = GetFirstEmptyRecommendedMusic();

            if (null != recommendedMusic)
            {
                recommendedMusic.FilePath = recommendMusic.FilePath;
                recommendedMusic.MusicName = recommendMusic.MusicName;
                recommendedMusic.ArtistName = recommendMusic.ArtistName;
                recommendedMusic.Length = recommendMusic.Length;
                recommendedMusic.MusicFadePlayData = recommendMusic.MusicFadePlayData;
                recommendedMusic.ThumbImage = recommendMusic.ThumbImage;
            }
        }

        private delegate void LoadRecommendedMusicDelegate(IMusicRandomPage randomRecommendMusic);

        /// <summary>
        /// Runs on the loader thread. It first places the project's chosen channel track in a slot,
        /// then walks the random page filling slots in order. It stops when the budget is reached
        /// (8, or 7 when the current track already holds a slot) or when the end flag is raised.
        /// Tracks with Length under 10000, the project's own file and the already-placed user track
        /// are skipped and not counted.
        /// </summary>
        private void BindingRecommendedMusicToUI(IMusicRandomPage randomRecommendMusic)
        {
            m_bIsLoadRecommendedMusicEnd = false;
            this.m_bIsUserSelect = false;
            BgmListItem recommendMusic;
            string ThumbnailPath = string.Empty;
            IMusicData userSelectedMusicData = CheckRecommendedMusicSelected();

            // load the thumbnail for the currently selected music track
            if (null != userSelectedMusicData)
            {
                recommendMusic = ConstructMusicByIMusicData(userSelectedMusicData);
                ThumbnailPath = userSelectedMusicData.ThumbnailPath;
                RecommendMusicParameters recommendMusicParameters = new RecommendMusicParameters();
                recommendMusicParameters.recommendMusic = recommendMusic;
                recommendMusicParameters.thumbnailPath = ThumbnailPath;
                // Thumbnail loading is sent to the UI thread, so images are created on the thread
                // that owns the list.
                if (this.Dispatcher.CheckAccess())
                {
                    this.LoadRecommendedMusicThumbImage(recommendMusicParameters);
                }
                else
                {
                    this.Dispatcher.Invoke(DispatcherPriority.Send, new LoadRecommendedMusicThumbImageDelegate(this.LoadRecommendedMusicThumbImage), recommendMusicParameters);
                }

                SetRecommendedMusicinfo(recommendMusic);
            }

            if (null != randomRecommendMusic)
            {
                int iCount = 0;
                int iInitialCount = MAX_RECOMMENDEDMUSIC_COUNT;
                if (this.m_bIsCurrentMusicRecommened)
                {
                    iInitialCount--;
                }
                // A single parameter object is reused across iterations. Dispatcher.Invoke blocks
                // until the load finishes, so each iteration's values are consumed before they are
                // overwritten.
                RecommendMusicParameters revParam = new RecommendMusicParameters();
                foreach (IMusicData item in randomRecommendMusic)
                {
                    if (iCount >= iInitialCount ||  m_bIsLoadRecommendedMusicEnd)
                    {
                        break;
                    }

                    if (this.m_bIsCurrentMusicRecommened)
                    {
                        //skip the current music, it is already in the recommended list
                        if ((UserAudioType.UserHit == PbProjectMgr.CurrentProject.AudioType) &&
                            !string.IsNullOrEmpty(PbProjectMgr.CurrentProject.AudioFile) &&
                            !string.IsNullOrEmpty(item.Filename) &&
                            PbProjectMgr.CurrentProject.AudioFile.Equals(item.Filename))
                        {
                            continue;
                        }
                    }

                    if (!item.Equals(userSelectedMusicData))
                    {
                        recommendMusic = ConstructMusicByIMusicData(item);
                        // This is the same lower bound that OnItemClicked and
                        // SetCurrentMusicToProject reject as unreadable.
                        if(recommendMusic.Length>= 10000)
                        {
                            ThumbnailPath = item.ThumbnailPath;
                            revParam.recommendMusic = recommendMusic;
                            revParam.thumbnailPath = ThumbnailPath;
                            if (this.Dispatcher.CheckAccess())
                            {
                                this.LoadRecommendedMusicThumbImage(revParam);
                            }
                            else
                            {
                                this.Dispatcher.Invoke(DispatcherPriority.Send, new LoadRecommendedMusicThumbImageDelegate(this.LoadRecommendedMusicThumbImage), revParam);
                            }
                            // ConstructMusicByIMusicData always sets RecommendedMusic, so this
                            // test in effect checks for a non-empty path. Only filled slots count
                            // toward the budget.
                            if (!string.IsNullOrEmpty(recommendMusic.FilePath) && (MusicType.RecommendedMusic == recommendMusic.MusicType))
                            {
                                SetRecommendedMusicinfo(recommendMusic);
                                iCount++;
                            }
                        }
                        
                    }
                }
            }

            recommendMusic = null;

            // From the loader thread the final step is posted with BeginInvoke, so the thread ends
            // without waiting. m_waitHandle is only set once BGMListViewSetting runs.
            if (this.Dispatcher.CheckAccess())
            {
                BGMListViewSetting();
            }
            else
            {
                this.Dispatcher.BeginInvoke(DispatcherPriority.Normal, new BGMListViewSettingDelegate(this.BGMListViewSetting));
            }

        }

        /// <summary>
        /// Loads the thumbnail from disk and falls back to the bundled no-image picture. If an
        /// exception occurs, the item keeps whatever image it had.
        /// </summary>
        private void LoadRecommendedMusicThumbImage(RecommendMusicParameters recommendMusicParameters)
        {
            System.Windows.Input.Mouse.UpdateCursor();
            string strThumbImgPath = recommendMusicParameters.thumbnailPath;
            try
            {
                if (!string.IsNullOrEmpty(strThumbImgPath) && File.Exists(strThumbImgPath))
                {
                    recommendMusicParameters.recommendMusic.ThumbImage = new BitmapImage(new Uri(strThumbImgPath));
                }
                if (null == recommendMusicParameters.recommendMusic.ThumbImage)
                {
                    ImageLoader loader = new ImageLoader();
                    recommendMusicParameters.recommendMusic.ThumbImage = loader.GetSource("track_no_image.png") as BitmapImage;
                }
            }
            catch
            { }
        }

        private delegate void LoadRecommendedMusicThumbImageDelegate(RecommendMusicParameters recommendMusic);

        private delegate void BGMListViewSettingDelegate();

        /// <summary>
        /// Finishes a load on the UI thread. Unless the load was stopped early, it drops unfilled
        /// placeholders and selects the project's track. It plays that track unless the user has
        /// already opened the pick dialog, then marks the control loaded. The wait handle is set in
        /// every case so the next loader can run.
        /// </summary>
        private void BGMListViewSetting()
        {
            if (!this.m_bIsLoadRecommendedMusicEnd)
            {
                RemoveEmptyItem();
                if (!this.m_bIsUserSelect)
                {
                    //set highlight on the music file selected
                    bgmListView.SelectedIndex = GetFocusItemItem();
                    BgmListItem item = bgmListView.SelectedItem as BgmListItem;
                    if (!isClosed && null != item && !string.IsNullOrEmpty(item.FilePath) && File.Exists(item.FilePath) && this.IsAudioFile(item.FilePath))
                    {
                        musicPlayer.Play(item.FilePath, item.MusicFadePlayData);
                    }
                }
                isLoaded = true;
                this.Cursor = Cursors.Arrow;
            }

            m_waitHandle.Set();

            //focus the selected item of the music list
            if (-1 < bgmListView.SelectedIndex)
            {
                ListViewItem item1 = bgmListView.musicListView.ItemContainerGenerator.ContainerFromIndex(bgmListView.SelectedIndex) as ListViewItem;
                if (null != item1)
                {
                    item1.Focus();

                }
            }
        }

        //clean up the empty recommended music items of bgm collection if the recommended musics are not filled in.
        public void RemoveEmptyItem()
        {
            // The items are collected first because removing from bgmCollection while enumerating
            // it would invalidate the enumerator.
            BgmListItemCollection toRemove = new BgmListItemCollection();
            foreach (BgmListItem item in this.bgmCollection)
            {
                if (string.IsNullOrEmpty(item.FilePath) && (MusicType.RecommendedMusic == item.MusicType))
                {
                    toRemove.Add(item);
                }
            }

            if (toRemove.Count > 0)
            {
                foreach (BgmListItem item in toRemove)
                {
                    this.bgmCollection.Remove(item);
                }
            }
        }

        /// <summary>
        /// Body of the loader thread. It blocks until the previous pass has called Set, then closes
        /// the gate for this pass before fetching the template channel's random recommendations.
        /// </summary>
        private void LoadRecommendedMusic()
        {
            System.Threading.Thread.Sleep(50);
            this.m_waitHandle.WaitOne();
            this.m_waitHandle.Reset();
            ITemplate template = PbTemplateMgr.GetCurrentTemplate();
            IMusicRandomPage randomRecommendMusic = RecommendMusicStrategy.Instance.RandomMusicRecommend(template.MusicChannelID);
            BindingRecommendedMusicToUI(randomRecommendMusic);
        }

        /// <summary>
        /// Maps the project's audio type to a list item type and returns the first index whose path
        /// and type both match. It returns 0 when nothing matches, including for an empty path.
        /// Example: for a UserAudio project with file X and the list [default, r1, r2, X], it
        /// returns 3; a recommended copy of X would not match because the type differs.
        /// </summary>
        private int GetFocusItemItem()
        {
            string strFile = PbProjectMgr.CurrentProject.AudioFile;
            MusicType audioType = MusicType.DefaultMusic;
            switch (PbProjectMgr.CurrentProject.AudioType)
            {
                case UserAudioType.Default:
                    audioType = MusicType.DefaultMusic;
                    break;
                case UserAudioType.UserHit:
                    audioType = MusicType.RecommendedMusic;
                    break;
                case UserAudioType.UserAudio:
                    audioType = MusicType.SelectedMusic;
                    break;
            }
            int iSelectedItemIndex = 0;
            for (int i = 0; i < bgmCollection.Count; i++)
            {

                if (!string.IsNullOrEmpty(strFile) && strFile.Equals(bgmCollection[i].FilePath) && audioType == bgmCollection[i].MusicType)
                {
                    iSelectedItemIndex = i;
                    break;
                }
            }
            return iSelectedItemIndex;
        }

        /// <summary>
        /// Only for UserHit projects: finds the channel's data object for the project file so that
        /// a recommended slot gets full metadata. Returns null otherwise, or when the channel or
        /// its collection is missing.
        /// </summary>
        private IMusicData CheckRecommendedMusicSelected()
        {
            if (UserAudioType.UserHit != PbProjectMgr.CurrentProject.AudioType)
            {
                return null;
            }

            IMusicData userSelectedMusicData = null;
            string strFile = PbProjectMgr.CurrentProject.AudioFile;
            if (!string.IsNullOrEmpty(strFile) && null != PbChannelMgr.CurrentChannelEx && null != PbChannelMgr.CurrentChannelEx.MusicCollection)
            {
                foreach (IMusicData item in PbChannelMgr.CurrentChannelEx.MusicCollection)
                {
                    if (strFile.Equals(item.Filename))
                    {
                        userSelectedMusicData = item;
                        break;
                    }

                }
            }
            return userSelectedMusicData;
        }

        /// <summary>
        /// Measures a file by adding it to the project as a material, reading Timelength and
        /// removing the material again. Returns 0 when the add yields null.
        /// </summary>
        private ulong ReGetMusicLength(string filePath)
        {
            ulong length = 0;
            IMaterial material = PbProjectMgr.AddAudio(filePath);
            if (null != material)
            {
                length = material.Timelength;
                PbProjectMgr.RemoveAudio(material);
            }
            return length;
        }

        /// <summary>
        /// Prefers channel metadata and falls back to the file's own tags for a missing title,
        /// artist or duration. -1 marks an unknown duration, and the tag duration string is
        /// converted with HHMMSSToMsec, so on that path Length is in milliseconds.
        /// </summary>
        private void GetMusicInfo(string fileName, BgmListItem bgmListItem)
        {
            string tempTitle = string.Empty;
            string tempArtist = string.Empty;
            long tempDuration = -1;
            IMusicData item = PbChannelMgr.GetMusicInfo(fileName);
            if (null != item)
            {
                tempTitle = item.MusicName;
                tempArtist = item.Artist;
                tempDuration = item.Duration;
            }
            if (string.IsNullOrEmpty(tempTitle) || string.IsNullOrEmpty(tempArtist) || -1 == tempDuration)
            {
                using (CMusicInfo content = new CMusicInfo(fileName))
                {
                    tempTitle = string.IsNullOrEmpty(tempTitle) ? content.GetProperty(MusicInfoPropertyID.WM_Title).ToString() : tempTitle;
                    tempArtist = string.IsNullOrEmpty(tempArtist) ? content.GetProperty(MusicInfoPropertyID.WM_Author).ToString() : tempArtist;
                    tempDuration = -1 == tempDuration ? TimeStringConverter.HHMMSSToMsec(content.GetProperty(MusicInfoPropertyID.Info_Duration).ToString()) : tempDuration;
                }
            }

            bgmListItem.FilePath = fileName;
            bgmListItem.MusicName = tempTitle;
            bgmListItem.ArtistName = tempArtist;
            bgmListItem.Length = tempDuration;
        }

        /// <summary>
        /// Any exception while reading metadata or the thumbnail is swallowed. The caller may then
        /// get an item with some fields unset and a null ThumbImage; callers substitute the
        /// no-image picture for the null image.
        /// </summary>
        private BgmListItem ConstructBgmListItem(string filePath, MusicType type, string thumbnailPath)
        {
            BgmListItem item = new BgmListItem();
            try
            {
                GetMusicInfo(filePath, item);
                if (item.Length <= 0)
                {
                    item.Length = (long)ReGetMusicLength(filePath);
                }

                item.MusicFadePlayData = new FadePlayData(filePath, item.Length);
                item.MusicType = type;
                if (!string.IsNullOrEmpty(thumbnailPath) && File.Exists(thumbnailPath))
                {
                    item.ThumbImage = new BitmapImage(new Uri(thumbnailPath));
                }
            }
            catch
            {

            }

            return item;

        }

        /// <summary>
        /// Refreshes the last (selected) entry in place, so its list position and any selection on
        /// it are kept. Returns early when the file is missing or fails IsAudioFile, and changes
        /// nothing when the path is unchanged.
        /// </summary>
        private void UpdateMusicSelected(string filePath)
        {
            if (!File.Exists(filePath) || !this.IsAudioFile(filePath))
            {
                return;
            }
            int selectItemIndex = bgmCollection.Count - 1;
            BgmListItem item = bgmCollection[selectItemIndex];
            string strPath = item.FilePath;
            if (!string.IsNullOrEmpty(filePath) && !filePath.Equals(strPath))
            {
                CMusicInfo musicInfo = new CMusicInfo(filePath);
                string genre = musicInfo.GetProperty(MusicInfoPropertyID.WM_Genre).ToString();
                string strThum = PbChannelMgr.GetMusicThumbnailPath(genre);
                GetMusicInfo(filePath, item);
                if (item.Length <= 0)
                {
                    item.Length = (long)ReGetMusicLength(filePath);
                }

                item.MusicFadePlayData = new FadePlayData(filePath, item.Length);
                try
                {
                    if (File.Exists(strThum))
                    {
                        item.ThumbImage = new BitmapImage(new Uri(strThum));
                    }
                    else
                    {
                        ImageLoader loader = new ImageLoader();
                        item.ThumbImage = loader.GetSource("track_no_image.png") as BitmapImage;
                    }
                }
                catch
                {
                    item.ThumbImage = null;
                }

            }
        }
        #endregion

        #region Events Handling

        #region Music Selection

        #region Music Playing

        /// <summary>
        /// Timer tick. It stops and drops the timer so it fires only once, then plays the pending
        /// item or deals with an unreadable one.
        /// </summary>
        private void PlayTimeTrick(object sender, EventArgs e)
        {
            if (null != playTimer)
            {
                playTimer.Stop();
                playTimer.Tick -= new EventHandler(PlayTimeTrick);
                playTimer = null;
            }

            if (!string.IsNullOrEmpty(itmePlayed.FilePath) && File.Exists(itmePlayed.FilePath))
            {
                if (this.IsAudioFile(itmePlayed.FilePath))
                {
                    musicPlayer.Play(itmePlayed.FilePath, itmePlayed.MusicFadePlayData);
                }
            }
            else
            {
                // The blank selected placeholder has an empty path, so clicking it only stops
                // playback and shows no message. Any other missing or empty file shows the
                // unreadable message and is passed to RemoveItem.
                if (MusicType.SelectedMusic != itmePlayed.MusicType)
                {
                    musicPlayer.Stop();
                    BackMusicCannotReadAndRemove(null, null);
                }
                else
                {
                    musicPlayer.Stop();
                    if (!string.IsNullOrEmpty(itmePlayed.FilePath))
                    {
                        BackMusicCannotReadAndRemove(null, null);
                    }
                }
            }
            this.Cursor = Cursors.Arrow;
        }

        /// <summary>
        /// Re-enters itself on the UI thread when it is called from elsewhere, because it shows a
        /// message box and changes the bound collection.
        /// </summary>
        private void BackMusicCannotReadAndRemove(object sender, EventArgs e)
        {
            //if file does not exist or music is null -> show message
            if (this.Dispatcher.CheckAccess())
            {
                PbMessageBox.ShowBackMusicCannotRead(Application.Current.MainWindow as IMessageBoxParent);
                RemoveItem(itmePlayed);
            }
            else
            {
                this.Dispatcher.Invoke(DispatcherPriority.Send, new EventHandler(BackMusicCannotReadAndRemove), null, null);
            }
        }
        #endregion

        /// <summary>
        /// Resets the cursor and forwards the list's double-click to BgmListAreaDoubleClick
        /// listeners.
        /// </summary>
        private void bgmListView_BgmListDoubleClick(object sender, EventArgs e)
        {
            this.Cursor = Cursors.Arrow;
            if (this.BgmListAreaDoubleClick != null)
            {
                this.BgmListAreaDoubleClick(this, e);
            }
        }

        /// <summary>
        /// A single click is reported to listeners even before loading finishes, but playback waits
        /// for isLoaded. A Length under 10000 shows the unreadable message and over 1800000 shows
        /// the track-limit message. Anything in between schedules a preview 500 ms later at
        /// ApplicationIdle priority, and each new click cancels a pending one.
        /// </summary>
        private void OnItemClicked(object sender, Sony.PELVOVAN.VMC.FrameUI.ItemClickedEventArgs e)
        {
            BgmListItem musicItemClicked = e.MusicItemClicked;
            if (null != musicItemClicked)
            {
                if (this.BgmListAreaSingleClick != null)
                {
                    this.BgmListAreaSingleClick(this, null);
                }
            }

            if (!isLoaded)
            {
                return;
            }

            if (null != musicItemClicked)
            {
                itmePlayed = musicItemClicked;
                if (null != playTimer)
                {
                    playTimer.Stop();
                    playTimer.Tick -= new EventHandler(PlayTimeTrick);
                    playTimer = null;
                }

                if (itmePlayed.Length < 10000)
                {
                    musicPlayer.Stop();
                    PbMessageBox.ShowBackMusicCannotRead(Application.Current.MainWindow as IMessageBoxParent);
                }
                else if (itmePlayed.Length > 1800000)
                {
                    musicPlayer.Stop();
                    PbMessageBox.ShowTrackMaxLimitMessage((IMessageBoxParent)MusicBoxDispacher.GetWindowPart());
                }
                else
                {
                    this.Cursor = Cursors.Wait;
                    playTimer = new DispatcherTimer(DispatcherPriority.ApplicationIdle, this.Dispatcher);
                    playTimer.Interval = TimeSpan.FromMilliseconds(500);
                    playTimer.Tick += new EventHandler(PlayTimeTrick);
                    playTimer.Start();
                }
            }
        }

        /// <summary>
        /// A default entry leaves the list, and a selected entry becomes a blank placeholder so the
        /// list still ends with the selected slot. Recommended items are left as they are.
        /// </summary>
        private void RemoveItem(BgmListItem item)
        {
            if (MusicType.DefaultMusic == item.MusicType)
            {
                this.bgmCollection.Remove(item);
            }
            else if (MusicType.SelectedMusic == item.MusicType)
            {
                item.MusicName = string.Empty;
                item.FilePath = string.Empty;
                item.ArtistName = string.Empty;
                item.Length = 0;
                item.MusicFadePlayData = null;
                ImageLoader loader = new ImageLoader();
                item.ThumbImage = loader.GetSource("track_blank.png") as BitmapImage;
            }
        }

        /// <summary>
        /// Highlights the last entry, stops playback and opens the modal pick dialog with options
        /// taken from PBEnvironment. If the dialog returns OK, the last entry is refilled and
        /// played. The dialog's tab, channel and play options are written back afterwards, whatever
        /// the result.
        /// </summary>
        private void OnMusicSelected(object sender, RoutedEventArgs e)
        {
            this.m_bIsUserSelect = true;
            bgmListView.SelectedIndex = bgmCollection.Count - 1;
            this.StopMusic();
            MusicBoxInitializeParam param = new MusicBoxInitializeParam();
            param.PathLocation = PBEnvironment.FilePathOfMusic;
            param.SelectedChannelNum = PBEnvironment.MusicFileSelectedChannel;
            param.SelectedTabIndex = PBEnvironment.MusicFileSelectedMode;
            param.IsAutoPlay = PBEnvironment.MusicFileAutoPlay;
            param.IsPlaySabi = PBEnvironment.MusicFileChorusPlay;
            MusicBox musicBox = MusicBoxDispacher.GetMusicBox(param);
            musicBox.Owner = Application.Current.MainWindow;

            PbChannelMgr.CheckAllChannelMusicCount();
            bool? result = musicBox.ShowDialog();

            this.m_bIsMusicBoxOKClicked = false;
            // The snapshot is taken after the dialog closes but before the registry value, the
            // last entry and FilePathOfMusic change, so SelectedMusicCanceled can return to the
            // state before the dialog.
            this.PreviewSelectedMusicInfo();
            if (result.HasValue && result.Value)
            {
                this.m_bIsMusicBoxOKClicked = true;
                int selectItemIndex = bgmCollection.Count - 1;
                BgmListItem item = bgmCollection[selectItemIndex];
                // The registry value is only written when the chosen file differs from the current
                // last entry or that entry is blank.
                if (string.IsNullOrEmpty(item.FilePath) || !item.FilePath.Equals(param.SelectedFileName))
                {
                    RegisterManager.RegEntry.SetKey(RegisterEntry.CurrentUserKey, "Software\\Sony Corporation\\PELVOVAN Movie Creator\\1.0\\File\\Selected\\", param.SelectedFileName, "MusicFile");
                }
                this.UpdateMusicSelected(param.SelectedFileName);

                // The music folder is only remembered when the dialog ended on tab index 1.
                if (1 == param.SelectedTabIndex)
                {
                    PBEnvironment.FilePathOfMusic = param.PathLocation;
                }

                // The last entry was highlighted before the dialog opened, and UpdateMusicSelected
                // refreshed it in place, so it is the selected item here.
                BgmListItem selectedMusic = bgmListView.SelectedItem as BgmListItem;
                if (this.IsAudioFile(selectedMusic.FilePath))
                {
                    musicPlayer.Play(selectedMusic.FilePath, selectedMusic.MusicFadePlayData);
                }
            }

            if (this.BgmListAreaSingleClick != null)
            {
                this.BgmListAreaSingleClick(this, null);
            }

            PBEnvironment.MusicFileSelectedMode = param.SelectedTabIndex;
            PBEnvironment.MusicFileSelectedChannel = param.SelectedChannelNum;
            PBEnvironment.MusicFileAutoPlay = param.IsAutoPlay;
            PBEnvironment.MusicFileChorusPlay = param.IsPlaySabi;
        }

        #endregion

        #region Selected Music Restore

        /// <summary>
        /// Reads the same source as GetMusicSelected (the project file for user audio, otherwise
        /// the registry value) together with the current dialog options.
        /// </summary>
        private void PreviewSelectedMusicInfo()
        {
            string strPath = string.Empty;
            if (UserAudioType.UserAudio == PbProjectMgr.CurrentProject.AudioType)
            {
                strPath = PbProjectMgr.CurrentProject.AudioFile.Trim();
            }
            else
            {
                strPath = RegisterManager.RegEntry.GetKey(RegisterEntry.CurrentUserKey, "Software\\Sony Corporation\\PELVOVAN Movie Creator\\1.0\\File\\Selected\\", "MusicFile");
            }

            m_OrignalMusicPath = strPath;
            m_filePathOfMusic = PBEnvironment.FilePathOfMusic;
            m_iMusicFileSelectedMode = PBEnvironment.MusicFileSelectedMode;
            m_iMusicFileSelectedChannel = PBEnvironment.MusicFileSelectedChannel;
            m_bMusicFileAutoPlay = PBEnvironment.MusicFileAutoPlay;
            m_bMusicFileChorusPlay = PBEnvironment.MusicFileChorusPlay;
        }

        /// <summary>
        /// The host calls this when the whole area is cancelled. If the dialog ended with OK, it
        /// restores the registry value, the last entry and the music folder; the entry is refilled
        /// from the original file or replaced with a blank placeholder. The dialog's tab, channel
        /// and play options are restored in every case.
        /// </summary>
        public void SelectedMusicCanceled()
        {
            if (this.m_bIsMusicBoxOKClicked)
            {
                int selectItemIndex = bgmCollection.Count - 1;
                BgmListItem item = bgmCollection[selectItemIndex];
                if (string.IsNullOrEmpty(item.FilePath) || !item.FilePath.Equals(m_OrignalMusicPath))
                {
                    RegisterManager.RegEntry.SetKey(RegisterEntry.CurrentUserKey, "Software\\Sony Corporation\\PELVOVAN Movie Creator\\1.0\\File\\Selected\\", m_OrignalMusicPath, "MusicFile");
                }

                if (!string.IsNullOrEmpty(m_OrignalMusicPath) && File.Exists(m_OrignalMusicPath))
                {
                    this.UpdateMusicSelected(m_OrignalMusicPath);
                }
                else
                {
                    BgmListItem bgmListItem = new BgmListItem();
                    bgmListItem.MusicType = MusicType.SelectedMusic;
                    ImageLoader loader = new ImageLoader();
                    bgmListItem.ThumbImage = loader.GetSource("track_blank.png") as BitmapImage;
                    bgmCollection[selectItemIndex] = bgmListItem;
                }

                PBEnvironment.FilePathOfMusic = m_filePathOfMusic;
            }

            PBEnvironment.MusicFileSelectedMode = m_iMusicFileSelectedMode;
            PBEnvironment.MusicFileSelectedChannel = m_iMusicFileSelectedChannel;
            PBEnvironment.MusicFileAutoPlay = m_bMusicFileAutoPlay;
            PBEnvironment.MusicFileChorusPlay = m_bMusicFileChorusPlay;
        }

        #endregion

        #region Music Change Check
        /// <summary>
        /// Returns true when the highlighted item's path or type differs from the project's audio.
        /// For default-type projects without a file, the template's file is compared instead.
        /// Returns false when nothing is highlighted.
        /// </summary>
        public bool CheckMusicChanged()
        {
            bool bChanged = false;
            string strFile = PbProjectMgr.CurrentProject.AudioFile;
            MusicType audioType = MusicType.DefaultMusic;
            switch (PbProjectMgr.CurrentProject.AudioType)
            {
                case UserAudioType.Default:
                    audioType = MusicType.DefaultMusic;
                    if (string.IsNullOrEmpty(strFile))
                    {
                        try
                        {
                            strFile = PbTemplateMgr.GetCurrentTemplate().AudioFile;
                        }
                        catch { }
                    }
                    break;
                case UserAudioType.UserHit:
                    audioType = MusicType.RecommendedMusic;
                    break;
                case UserAudioType.UserAudio:
                    audioType = MusicType.SelectedMusic;
                    break;
            }

            BgmListItem item = bgmListView.SelectedItem as BgmListItem;
            if (null != item)
            {
                // If the default type lookup fails, strFile stays null and is compared as null.
                if (!string.Equals(strFile, item.FilePath) || audioType != item.MusicType)
                {
                    bChanged = true;
                }
            }
            return bChanged;
        }
        #endregion


        #region Project Music Setting

        /// <summary>
        /// Commits the highlighted item to the project, or the project's own track if nothing is
        /// highlighted. The length limits are checked before the file. A missing file shows the
        /// unreadable message and passes the item to RemoveItem. Returns true only when the project
        /// was changed.
        /// </summary>
        public bool SetCurrentMusicToProject()
        {
            bool result = false;
            BgmListItem musicClicked = bgmListView.SelectedItem as BgmListItem;
            if (null == musicClicked)
            {
                //restore to select current music when click 'OK' but not select any music
                bgmListView.SelectedIndex = GetFocusItemItem();
                musicClicked = bgmListView.SelectedItem as BgmListItem;
                if (null == musicClicked)
                {
                    return result;
                }
            }

            if (musicClicked.Length < 10000)
            {
                PbMessageBox.ShowBackMusicCannotRead(Application.Current.MainWindow as IMessageBoxParent);
            }
            else if (musicClicked.Length > 1800000)
            {
                PbMessageBox.ShowTrackMaxLimitMessage((IMessageBoxParent)MusicBoxDispacher.GetWindowPart());
            }
            else if (!string.IsNullOrEmpty(musicClicked.FilePath) && File.Exists(musicClicked.FilePath))
            {
                PbProjectMgr.CurrentProject.AudioFile = musicClicked.FilePath;
                // This is the reverse of the type mapping in GetFocusItemItem and
                // CheckMusicChanged.
                switch (musicClicked.MusicType)
                {
                    case MusicType.DefaultMusic:
                        PbProjectMgr.CurrentProject.AudioType = UserAudioType.Default;
                        break;
                    case MusicType.RecommendedMusic:
                        PbProjectMgr.CurrentProject.AudioType = UserAudioType.UserHit;
                        break;
                    case MusicType.SelectedMusic:
                        PbProjectMgr.CurrentProject.AudioType = UserAudioType.UserAudio;
                        break;
                }

                result = true;

                //reorder music only when
                // 1) Music list has more than three elements - to avoid overwrite
                // 2) Music selected (theme music or Liked music) is not at the first position
                // 3) Music selected (theme music or Liked music) is not the last item(selected music)
                ReComposeBGMListCollection();

                //clean up the empty recommended music items from the bgm collection.
                RemoveEmptyItem();
            }
            else
            {
                PbMessageBox.ShowBackMusicCannotRead(Application.Current.MainWindow as IMessageBoxParent);
                RemoveItem(musicClicked);
            }

            return result;
        }

        /// <summary>
        /// Moves the highlighted item to index 1, just after the first entry. Example: with 6 items
        /// and index 3 selected, the item becomes index 1 and the old items 1 and 2 shift to 2 and
        /// 3. Lists of three or fewer items are left alone.
        /// </summary>
        public void ReComposeBGMListCollection()
        {
            //resort the background list
            if (bgmCollection.Count > 3 && (bgmListView.SelectedIndex != bgmCollection.Count - 1) && (bgmListView.SelectedIndex != 0))
            {
                bgmCollection.Move(bgmListView.SelectedIndex, 1);
            }
        }

        #endregion

        #region Player Control

        /// <summary>
        /// Cancels any pending delayed preview as well as stopping the player.
        /// </summary>
        public void StopMusic()
        {
            if (null != playTimer)
            {
                playTimer.Stop();
                playTimer.Tick -= new EventHandler(PlayTimeTrick);
                playTimer = null;
            }

            musicPlayer.Stop();
        }

        public void SetMusicPlayerVolume(double volumeValue)
        {
            musicPlayer.CurrentVolume = volumeValue;
        }

        #endregion

        #endregion

        #endregion

        #region Dispose

        /// <summary>
        /// Detaches the two handlers attached in the constructor and disposes the list view.
        /// </summary>
        public void Dispose()
        {
            bgmListView.FolderItemClicked -= new EventHandler<Sony.PELVOVAN.VMC.FrameUI.ItemClickedEventArgs>(OnItemClicked);
            bgmListView.MusicSelectedClicked -= new EventHandler<RoutedEventArgs>(OnMusicSelected);
            bgmListView.Dispose();
        }

        #endregion
    }
}
