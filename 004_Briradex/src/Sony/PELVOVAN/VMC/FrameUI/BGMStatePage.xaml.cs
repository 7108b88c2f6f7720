/*
 * Runs the background-music page: it fills a folder list and a template list with audio tracks,
 * previews the chosen track through a BgmPlayer, and commits that track to the current project
 * when the page is left for Preview. Folder loading uses two worker threads that share counters.
 * One adds plain items through the dispatcher and then publishes the final count. The other
 * follows behind, fills each item with tag data and thumbnails, and then gives tracks with no art
 * the cover of a track-one item from the same album. Clicks and state transitions store the chosen
 * track in the m_CurrentPlay* fields, and OnLeaving copies those fields into the project, so they
 * must be set before the page is left for Preview. Sorting, template loading and list rebuilding
 * also run off the UI thread and push each item back with Dispatcher.Invoke, and the sort combo
 * boxes stay disabled until the rebuild finishes.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Windows.Controls;
using System.Windows.Media.Imaging;
using System.Threading;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media.Animation;

using PbCore;
using PbControls;
using Briradex.PoolBar.View.TemplateView;
using System.Timers;
using Briradex.PoolBar.Area.TemplateView;
using Poolbar.DataSource.MusicData;
using Poolbar.DataSource.PreviewData;
using Poolbar.DataSource.ProjectData;
using Poolbar.DataSource.TemplateData;
using PbResource;
using BgmListItem = Sony.Pelvovan.MusicProvider.DataClasses.BgmListItem;
using MusicType = Briradex.PoolBar.Area.BackgroundMusic.MusicType;
using BackGroundMusicListCollection = Briradex.PoolBar.Area.BackgroundMusic.BackGroundMusicListCollection;

namespace Sony.PELVOVAN.VMC.FrameUI
{
    /// <summary>
    /// BGMStatePage.xaml の相互作用ロジック
    /// </summary>
    //设置背景音乐界面
    public partial class BGMStatePage : UserControl, StateItem, ILocation, IDisposable, UIInterCmd
    {
        private delegate void LoadRecommendedMusicThumbImageDelegate(RecommendMusicParameters recommendMusic);
        /// <summary>
        /// The list item most recently clicked in either tab. The missing-file and unreadable-file
        /// handlers remove exactly this item, so it must be set before they run.
        /// </summary>
        private BgmListItem itmePlayed;
        /// <summary>
        /// Appended to an item's folder path in GetImage to look for a folder cover image when the
        /// track has no embedded cover art.
        /// </summary>
        const string FOLDERIMAGE = @"\Folder.jpg";
        #region Values
        /// <summary>
        /// Preview player, created in the constructor on MainFrame.bgmBorder. Its start and
        /// progress events drive the slider and the time labels.
        /// </summary>
        BgmPlayer musicPlayer;
        ManualResetEvent m_waitHandle;    //控制线程结束
        private Thread m_loadTempalteBGMInfomation;
        /// <summary>
        /// Running count written by the two counting helpers. It only changes when a matching audio
        /// file is found.
        /// </summary>
        private int DefultInfomationCount = 0;
        /// <summary>
        /// Holds 0 until the current folder load has added its first item, then 1.
        /// SetDefultInfomation clears leftover items from the list only while it is 0.
        /// </summary>
        private int IsFirstAddInfomation = 0;
        /// <summary>
        /// Index of the next folder item the refresher thread will fill with tag data. ClearList
        /// resets it to 0.
        /// </summary>
        private int m_RefershListCount = 0;
        private Thread m_loadDefultMusicInfomation;
        private Thread m_RefershMusicInfomation;
        /// <summary>
        /// Hand-off slots: a click handler stores the clicked item here and the dispatched callback
        /// reads it later. A second click made before that callback runs replaces the item that
        /// will be played.
        /// </summary>
        BgmListItem OnBgmListClickedItem = null;
        BgmListItem OnBgmTmpListClickedItem = null;
        readonly string MusicLengthFormat;
        /// <summary>
        /// Set once the user picks a track on this page, either from a list or from the last-used
        /// entry. While it is true, template changes don't auto-play the template's music, and the
        /// Template-to-BGM transition keeps the current choice. OnEnter clears it only when
        /// returning to a project.
        /// </summary>
        bool IstoBgm = false;
        /// <summary>
        /// Lower-case extensions accepted by the folder loaders. Each candidate's extension is
        /// lowered before the lookup, so ".MP3" also matches. Files that match still have to pass
        /// PbChannelMgr.CheckAudio.
        /// </summary>
        private string[] fileExName = { ".wav", ".mp3", ".wma", ".m4a", ".mp4", ".ac3", ".oma", ".aa3" };
        private String TemplateBGMArtistName = String.Empty;
        private String BGMDefultAlumbName = String.Empty;
        private String DefultArtistName = String.Empty;
        ShowSelectedTemplateOnBGMView showTemplate
            = new ShowSelectedTemplateOnBGMView();
        /// <summary>
        /// Slider tick spacing as a fraction of the slider maximum. PrepareData multiplies it by
        /// the maximum, which gives 20 ticks over the range; a maximum of 1000 gives a tick every
        /// 50.
        /// </summary>
        const double M_VOL_FREQUENCY = 0.05;
        /// <summary>
        /// Upper bound on folder items. When a load reaches exactly this count, the loader shows a
        /// limit message and stops adding.
        /// </summary>
        const int MUSICCOUNT = 5000;
        /// <summary>
        /// Longest prefix GetBGMTrackNUM tries when a track tag isn't a plain number.
        /// </summary>
        const int SEARCHTRACKCOUNT = 5;
        /// <summary>
        /// Used both as the refresher's polling sleep in milliseconds and as the smallest gap
        /// allowed between two accepted button-up events, measured on the input event timestamps.
        /// </summary>
        const int MIN_INTERVAL = 100;
        /// <summary>
        /// Bound to the folder tab in PrepareData. Worker threads add and clear items only through
        /// the dispatcher.
        /// </summary>
        BgmListItemCollection bgmCollection = BackGroundMusicListCollection.BGMListItemContainer;
        /// <summary>
        /// Bound to the template tab. LoadTemplateBGM and the template sort rebuild it.
        /// </summary>
        BgmListItemCollection TemplateBgmCollection = BackGroundMusicListCollection.TemplateBGMListItemContainer;
        /// <summary>
        /// Backs the last-used list. PrepareData adds showLastBGM to it.
        /// </summary>
        BgmLastPalyItemCollection lastbgmCollection = BackGroundMusicListCollection.LastUseBGMListItemContainer;
        /// <summary>
        /// Tracks numbered 1 that carry embedded cover art. GetTrack01ThumbNail copies their art to
        /// tracks of the same album and artist listed in NeedCheckForderJPGBGMList.
        /// </summary>
        List<BgmListItem> Track01List = new List<BgmListItem>();
        /// <summary>
        /// Tracks numbered above 1 that have neither embedded cover art nor a folder image. They
        /// wait for art from a track-one item.
        /// </summary>
        List<BgmListItem> NeedCheckForderJPGBGMList = new List<BgmListItem>();
        /// <summary>
        /// Holds -1 while the folder loader is still adding items, and afterwards the number of
        /// items it added. The refresher uses it to tell when it has caught up.
        /// </summary>
        int m_GetFolderBGMThreadFlag = -1;
        /// <summary>
        /// Project audio path at the last successful commit for Preview. CheckMusicChanged compares
        /// the project's current path against it.
        /// </summary>
        String OldMusicPath = String.Empty;
        /// <summary>
        /// The entry shown in the last-used list. Several transitions and commits update its fields
        /// in place.
        /// </summary>
        public ShowLastUsedBGM showLastBGM = new ShowLastUsedBGM();
        /// <summary>
        /// Track currently previewed and the metadata shown for it. SetCurrentMusicToProject
        /// commits the path to the project and copies all four values into the last-used entry.
        /// </summary>
        String m_CurrentPlayMusicPath = String.Empty;
        String m_CurrentPlayMusicTitle = String.Empty;
        String m_CurrentPlayMusicArtistName = String.Empty;
        String m_CurrentPlayMusicAlumbName = String.Empty;
        /// <summary>
        /// Set once the page has been left from the BGM state. The default transition branch
        /// replays the current track only after that.
        /// </summary>
        bool m_bIsBGM = false;
        /// <summary>
        /// True while the last-used entry, rather than a list row, is the current choice. It is
        /// cleared when a list item is clicked, when the page is entered, and after a commit for
        /// Preview.
        /// </summary>
        bool m_bIsSelectLastPlay = false;
        /// <summary>
        /// Set when the user moves the slider, so the next progress tick doesn't move the thumb
        /// back before the seek takes effect.
        /// </summary>
        bool bIsSeek = false;
        const string STRING_TRUE = "true";
        /// <summary>
        /// Set after the page is reached from Preview or right after a project loads. While it is
        /// set, the Template-to-BGM transition leaves the current track alone.
        /// </summary>
        bool m_bIsCreatedMovie = false;
        /// <summary>
        /// Last frame index the player's progress handler wrote to the slider. A slider value that
        /// differs from it is treated as a user move.
        /// </summary>
        double dSliderValue;
        ITemplate currentTemplate;
        /// <summary>
        /// Track length and current frame reported by the player. m_ulTotleFrame holds the frame
        /// count and is used to convert slider values into times.
        /// </summary>
        ulong m_ulTotalTimelength = 0;
        ulong m_ulCurrentTimelength = 0;
        ulong m_ulTotleFrame = 0;
        ErrorMessager m_BGMMessage;
        /// <summary>
        /// Row to restore in each tab when the page is entered again; -1 means nothing to restore.
        /// Choosing a row in one tab resets the other tab's value to -1.
        /// </summary>
        int m_FolderTabSelectedIndex = -1;
        int m_TemplateTabSelectedIndex = -1;
        /// <summary>
        /// These guards are true only while their message-box call is running, so a re-entrant
        /// check made before that call returns doesn't show a second box.
        /// </summary>
        bool IsShowBackMusicCannotRead = false;
        bool IsShowTrackMaxLimitMessage = false;
        private delegate void BGMLoadSelectFolderMusic(String sMusicPath);
        private delegate void BGMRefrshSelectFolderMusic();
        private delegate void BGMTemplateMusic();
        private TemplateView m_TemplateView;
        /// <summary>
        /// Reset to -1 by the button-up handlers.
        /// </summary>
        int firstTouchId = -1;
        TouchPoint m_TouchDownPoint;
        TouchPoint m_TouchUpPoint;
        /// <summary>
        /// Worker threads for the folder sort and the template sort. A new sort is refused while
        /// the previous one is unstarted or waiting.
        /// </summary>
        Thread m_SortComboBox;
        Thread m_SortTmpComboBox;
        /// <summary>
        /// The item order of both sort combo boxes must match this enum, because the selected index
        /// is converted straight to it.
        /// </summary>
        internal enum SortComboBoxEnum { FileName, MusicName, ArtistName, AlbumName, MusicLength };
        /// <summary>
        /// Sort key shared by both sort threads, the template loader and both comparers.
        /// GetFolderBGM and LoadTemplateBGM reset it to FileName when they start.
        /// </summary>
        internal SortComboBoxEnum SwitchComboBoxInfo;
        public ITemplate CurrentTemplate { get { return currentTemplate; } }
        public event PBottomAreaHandler DetailSettingEvent;
        public event EventHandler BgmListAreaSingleClick;
        public event SetFlickable OnSetFlickable;
        public event BackgroundChanged OnSetMainFrameBackground;
        public event FlickTo OnFlickTo;
        /// <summary>
        /// Set when the port reports a disconnect, so the reconnect handler knows to reload the
        /// current track.
        /// </summary>
        private bool isMissConnect = false;
        private FlickDirection _location;
        private RaiseCommandDelegate RaiseCommandInternal;
        private HTMLHelpContextID _helpID;
        /// <summary>
        /// The list item that received the last left-button press. The release and leave handlers
        /// animate only when they see this same item.
        /// </summary>
        private object sourceLvi;
        private OptionWindow _ownerWindow;
        /// <summary>
        /// Records whether the pressed item was selected at press time, which decides the release
        /// storyboard.
        /// </summary>
        private SetButtonUpLvi setButtonUpLvi;
        /// <summary>
        /// Timestamp of the last accepted button-up event, used to drop a repeat that arrives
        /// within MIN_INTERVAL.
        /// </summary>
        private int _baseEventStamp;
        #endregion
        private enum SetButtonUpLvi { NormalItem, SelectedItem };
        #region Methods
        /// <summary>
        /// Drops every folder-list entry whose FilePath is null or empty. Matches are gathered
        /// first and removed in a second pass, because removing inside the foreach over the same
        /// collection would break the enumeration.
        /// </summary>
        public void RemoveEmptyItem()
        {
            BgmListItemCollection EmptyItemList = new BgmListItemCollection();
            foreach (BgmListItem item in bgmCollection)
            {
                if (String.IsNullOrEmpty(item.FilePath))
                {
                    EmptyItemList.Add(item);
                }
            }
            if (EmptyItemList.Count > 0)
            {
                foreach (BgmListItem item in EmptyItemList)
                {
                    bgmCollection.Remove(item);
                }
            }
        }
        /// <summary>
        /// Returns the index of the first item whose FilePath equals the project's audio file. It
        /// returns 0 when nothing matches or the project has no audio file, so "no match" and
        /// "match at index 0" look the same to a caller.
        /// </summary>
        private int GetFocusItemItem(BgmListItemCollection bgmListItemCollection)
        {
            string MusicFileName = PbProjectMgr.CurrentProject.AudioFile;
            int rtValue = 0;
            for (int i = 0; i < bgmListItemCollection.Count; i++)
            {
                if (!string.IsNullOrEmpty(MusicFileName) &&
                    MusicFileName.Equals(bgmListItemCollection[i].FilePath))
                {
                    rtValue = i;
                    break;
                }
            }
            return rtValue;
        }
        /// <summary>
        /// Looks up the project's audio file in the current channel's music collection by exact
        /// file-name equality. It returns null unless the project audio type is Defined, a file
        /// name is set, and both the channel and its collection exist.
        /// </summary>
        private IMusicData CheckRecommendedMusicSelected()
        {
            if (PbProjectMgr.CurrentProject.AudioType != UserAudioType.Defined)
            {
                return null;
            }
            IMusicData result = null;
            string MusicfileName = PbProjectMgr.CurrentProject.AudioFile;
            if (!string.IsNullOrEmpty(MusicfileName) && PbChannelMgr.CurrentChannelEx != null
                && PbChannelMgr.CurrentChannelEx.MusicCollection != null)
            {
                foreach (IMusicData musicItems in PbChannelMgr.CurrentChannelEx.MusicCollection)
                {
                    if (MusicfileName.Equals(musicItems.Filename))
                    {
                        result = musicItems;
                        break;
                    }
                }
            }
            return result;
        }
        /// <summary>
        /// 重新获取背景音乐的长度
        /// </summary>
        /// <param name="filePath">背景音乐地址</param>
        private ulong ReGetMusicLength(string filePath)
        {
            // Fallback length reader: the file is briefly added to the project to read its
            // Timelength and then removed again. It returns 0 if the project refuses the file.
            ulong Lenth = 0;
            Poolbar.DataSource.ProjectData.IMaterial fileinfo = PbProjectMgr.AddAudio(filePath);
            if (fileinfo != null)
            {
                Lenth = fileinfo.Timelength;
                PbProjectMgr.RemoveAudio(fileinfo);
            }
            return Lenth;
        }
        /// <summary>
        /// 弹出背景音乐打开错误，移除列表中的对应项目
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void BackMusicMissingAndRemove(object sender, EventArgs e)
        {
            // The event-handler signature lets this method queue itself on the dispatcher. When
            // called off the UI thread it re-invokes itself synchronously at Send priority, so the
            // caller waits until the message has been dismissed and the item removed.
            if (this.Dispatcher.CheckAccess())
            {
                PbMessageBox.ShowBackMusicMissing(
                    (Application.Current.MainWindow as IMessageBoxParent));
                // Removes the item from whichever tab is showing, as RemoveItem decides.
                RemoveItem(itmePlayed);
                return;
            }
            this.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Send,
                new EventHandler(BackMusicMissingAndRemove), null, null);
            return;
        }
        /// <summary>
        /// Same marshalling as BackMusicMissingAndRemove, but it shows the unreadable-file message.
        /// </summary>
        private void BackMusicCannotReadAndRemove(object sender, EventArgs e)
        {
            if (this.Dispatcher.CheckAccess())
            {
                PbMessageBox.ShowBackMusicCannotRead(
                    (Application.Current.MainWindow as IMessageBoxParent));
                RemoveItem(itmePlayed);
                return;
            }
            this.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Send,
                new EventHandler(BackMusicCannotReadAndRemove), null, null);
            return;
        }
        /// <summary>
        /// Handles folder-list clicks. The work goes to a short-lived thread that only queues
        /// OnBgmListClickedItemSet at ApplicationIdle. That callback therefore runs on the UI
        /// thread after pending input and layout work, when the list's SelectedIndex already
        /// reflects the click.
        /// </summary>
        private void OnItemClicked(object sender, ItemClickedEventArgs e)
        {
            IstoBgm = true;
            OnBgmListClickedItem = e.MusicItemClicked;
            Thread bgmThread = new Thread(this.OnBgmListClickedItemSet);
            bgmThread.Start();
        }

        private void OnBgmListClickedItemSet()
        {
            this.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.ApplicationIdle, (ThreadStart)delegate()
            {
                // A newer click has already overwritten this field, so only the latest clicked
                // item is processed.
                if (OnBgmListClickedItem != null)
                {
                    itmePlayed = OnBgmListClickedItem;
                    //判断选择的背景音乐是否存在
                    if (string.IsNullOrEmpty(OnBgmListClickedItem.FilePath)
                        || !File.Exists(OnBgmListClickedItem.FilePath))
                    {
                        // A missing file shows the message and drops the item from the visible
                        // tab. No length check or playback follows.
                        this.BackMusicMissingAndRemove(null, null);
                        return;
                    }
                    // An item outside the length limits is rejected with a message, and the
                    // current track and selection stay as they were.
                    if (CheckBGMIsUseful(OnBgmListClickedItem.Length))
                    {
                        // Remembers this tab's row and clears the template tab's row, so OnEnter
                        // restores a selection in one tab only.
                        m_FolderTabSelectedIndex = this.bgmListView.SelectedIndex;
                        m_TemplateTabSelectedIndex = -1;
                        this.TemplatebgmListView.SelectedIndex = -1;
                        m_bIsSelectLastPlay = false;
                        musicplaybtn.Visibility = Visibility.Hidden;
                        musicpausebtn.Visibility = Visibility.Visible;
                        Cursor = Cursors.Wait;
                        SaveClickedItemInTab(OnBgmListClickedItem);
                        PlayClickedItemInTab();
                    }
                }
            });
        }
        /// <summary>
        /// Template-tab counterpart of OnItemClicked, with the same thread and ApplicationIdle
        /// hand-off.
        /// </summary>
        private void OnTemplateBGMItemClicked(object sender, ItemClickedEventArgs e)
        {
            IstoBgm = true;
            OnBgmTmpListClickedItem = e.MusicItemClicked;
            Thread bgmThread = new Thread(this.OnBgmTmpListClickedItemSet);
            bgmThread.Start();
        }

        private void OnBgmTmpListClickedItemSet()
        {
            this.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.ApplicationIdle, (ThreadStart)delegate()
            {
                if (OnBgmTmpListClickedItem != null)
                {
                    itmePlayed = OnBgmTmpListClickedItem;
                    //判断选择的背景音乐是否存在
                    if (string.IsNullOrEmpty(OnBgmTmpListClickedItem.FilePath)
                        || !File.Exists(OnBgmTmpListClickedItem.FilePath))
                    {
                        this.BackMusicMissingAndRemove(null, null);
                        return;
                    }
                    if (CheckBGMIsUseful(OnBgmTmpListClickedItem.Length))
                    {
                        // Clears the folder tab's selection and remembers the template row.
                        this.bgmListView.SelectedIndex = -1;
                        m_FolderTabSelectedIndex = -1;
                        m_TemplateTabSelectedIndex = this.TemplatebgmListView.SelectedIndex;
                        m_bIsSelectLastPlay = false;
                        musicplaybtn.Visibility = Visibility.Hidden;
                        musicpausebtn.Visibility = Visibility.Visible;
                        Cursor = Cursors.Wait;
                        SaveClickedItemInTab(OnBgmTmpListClickedItem);
                        PlayClickedItemInTab();
                    }
                }
            });
        }

        /// <summary>
        /// Copies the item's path and tag fields into the current-track fields, which
        /// SetCurrentMusicToProject later commits, then raises BgmListAreaSingleClick. An item with
        /// an empty path leaves the current track unchanged but still raises the event.
        /// </summary>
        private void SaveClickedItemInTab(BgmListItem item)
        {
            if (!String.IsNullOrEmpty(item.FilePath))
            {
                m_CurrentPlayMusicPath = item.FilePath;
                m_CurrentPlayMusicTitle = item.MusicName;
                m_CurrentPlayMusicArtistName = item.ArtistName;
                m_CurrentPlayMusicAlumbName = item.AlbumName;
            }
            if (item != null && BgmListAreaSingleClick != null)
            {
                BgmListAreaSingleClick(this, null);
            }
        }

        /// <summary>
        /// Returns false for a Length below 10000 or above 1800000; the bounds themselves are
        /// accepted. For example, 9999 shows the cannot-read message, 1800001 shows the track-limit
        /// message, and 10000 passes. Both tests run, but no value can fail both, so at most one
        /// message appears.
        /// </summary>
        private bool CheckBGMIsUseful(long itemlength)
        {
            bool result = true;
            //当音频文件时间过短时
            if (itemlength < 10000)
            {
                if (!IsShowBackMusicCannotRead)
                {
                    IsShowBackMusicCannotRead = true;
                    PbMessageBox.ShowBackMusicCannotRead(
                        (Application.Current.MainWindow as IMessageBoxParent));
                    IsShowBackMusicCannotRead = false;
                }
                result = false;
            }
            //当音频长度过长时
            if (itemlength > 1800000)
            {
                if (!IsShowTrackMaxLimitMessage)
                {
                    IsShowTrackMaxLimitMessage = true;
                    PbMessageBox.ShowTrackMaxLimitMessage(
                        (Application.Current.MainWindow as IMessageBoxParent));
                    IsShowTrackMaxLimitMessage = false;
                }
                result = false;
            }
            return result;
        }
        /// <summary>
        /// Plays itmePlayed if its file still exists and passes the audio check, refreshing the
        /// labels first so they match the new track. A missing file stops playback and, unless the
        /// path is empty, reports and removes the item. An existing file that fails the audio check
        /// changes nothing. The cursor is restored in every case.
        /// </summary>
        private void PlayClickedItemInTab()
        {
            //判断选择的背景音乐是否存在
            if (!string.IsNullOrEmpty(itmePlayed.FilePath) && File.Exists(itmePlayed.FilePath))
            {
                if (this.IsAudioFile(itmePlayed.FilePath))
                {
                    InitalizeMusicInfomation();
                    musicPlayer.Play(itmePlayed.FilePath);
                    musicplaybtn.Visibility = Visibility.Hidden;
                    musicpausebtn.Visibility = Visibility.Visible;
                }
            }
            else
            {
                musicplaybtn.Visibility = Visibility.Visible;
                musicpausebtn.Visibility = Visibility.Hidden;
                musicPlayer.Stop();
                if (!string.IsNullOrEmpty(itmePlayed.FilePath))
                {
                    this.BackMusicCannotReadAndRemove(null, null);
                }
            }
            this.Cursor = Cursors.Arrow;
        }
        /// <summary>
        /// Removes the item from the folder collection when the first tab is showing and from the
        /// template collection otherwise. The choice depends on the visible tab, not on where the
        /// item came from.
        /// </summary>
        private void RemoveItem(BgmListItem item)
        {
            if (bgmTab.SelectedIndex == 0)
            {
                bgmCollection.Remove(item);
            }
            else
            {
                TemplateBgmCollection.Remove(item);
            }
        }
        /// <summary>
        /// Double-click in the folder list. The same existence and length limits apply, but a
        /// rejection is silent. A valid item is stored as current and the page flicks to Preview,
        /// where OnLeaving commits it.
        /// </summary>
        private void bgmListView_BgmListDoubleClick(object sender, ItemClickedEventArgs e)
        {
            //判断选择的背景音乐是否存在
            if (File.Exists(e.MusicItemClicked.FilePath))
            {
                //当音频文件时间过短时
                if (e.MusicItemClicked.Length < 10000)
                {
                    return;
                }
                //当音频长度过长时
                if (e.MusicItemClicked.Length > 1800000)
                {
                    return;
                }
                SaveClickedItemInTab(e.MusicItemClicked);
                this.Cursor = Cursors.Arrow;
                if (OnFlickTo != null)
                {
                    OnFlickTo(StateEnum.Preview);
                }
            }
        }
        /// <summary>
        /// Template-list counterpart of the folder double-click handler.
        /// </summary>
        private void templatebgmListView_BgmListDoubleClick(object sender, ItemClickedEventArgs e)
        {
            //判断选择的背景音乐是否存在
            if (File.Exists(e.MusicItemClicked.FilePath))
            {
                //当音频文件时间过短时
                if (e.MusicItemClicked.Length < 10000)
                {
                    return;
                }
                //当音频长度过长时
                if (e.MusicItemClicked.Length > 1800000)
                {
                    return;
                }
                SaveClickedItemInTab(e.MusicItemClicked);
                this.Cursor = Cursors.Arrow;
                if (OnFlickTo != null)
                {
                    OnFlickTo(StateEnum.Preview);
                }
            }
        }
        /// <summary>
        /// True only when both the last committed path and the project's current audio path are
        /// non-empty and differ. On the first commit OldMusicPath is empty, so the result is false.
        /// </summary>
        public bool CheckMusicChanged()
        {
            bool rtValue = false;
            string newMusicPath = PbProjectMgr.CurrentProject.AudioFile;
            if (!string.IsNullOrEmpty(OldMusicPath) && !(string.IsNullOrEmpty(newMusicPath)))
            {
                if (newMusicPath.Equals(OldMusicPath))
                {
                    rtValue = false;
                }
                else
                {
                    rtValue = true;
                }
            }
            return rtValue;
        }

        /// <summary>
        /// Commits the current track to the project. Checks run in this order: the audio check
        /// (reports an unreadable file), the protection check (fails silently), then existence
        /// (reports an unreadable file). On success the last-used entry gets the current metadata,
        /// the project audio becomes the path with type Defined, and a usage event records whether
        /// the path belongs to a template. Empty folder entries are then purged.
        /// </summary>
        public bool SetCurrentMusicToProject()
        {
            bool result = true;
            if (!IsCanUsedAudioFile(m_CurrentPlayMusicPath))
            {
                PbMessageBox.ShowBackMusicCannotRead((Application.Current.MainWindow as IMessageBoxParent));
                return false;
            }
            if (CheckIsProtectedAtExplorer(m_CurrentPlayMusicPath))
            {
                return false;
            }
            if (File.Exists(m_CurrentPlayMusicPath))
            {
                showLastBGM.LastUsedMusicPath = m_CurrentPlayMusicPath;
                showLastBGM.LastUsedMusicName = m_CurrentPlayMusicTitle;
                showLastBGM.LastUsedArtistName = m_CurrentPlayMusicArtistName;
                showLastBGM.LastUsedAlumbName = m_CurrentPlayMusicAlumbName;
                PbProjectMgr.CurrentProject.AudioFile = m_CurrentPlayMusicPath;
                PbProjectMgr.CurrentProject.AudioType = UserAudioType.Defined;
                // GetTemplateBGMAudioTitle returns a non-empty title only when some template's
                // AudioFile equals this path.
                if (!String.IsNullOrEmpty(GetTemplateBGMAudioTitle(m_CurrentPlayMusicPath)))
                {
                    PbFacadeManager.CreateHelperFacde().SubmitEventEntry((uint)KPIEventID.ResetBackgroundMusicToTplBGM);
                }
                else
                {
                    PbFacadeManager.CreateHelperFacde().SubmitEventEntry((uint)KPIEventID.ResetBackgroundMusicToUserBGM);
                }
                result = true;
                RemoveEmptyItem();
            }
            else
            {
                PbMessageBox.ShowBackMusicCannotRead((Application.Current.MainWindow as IMessageBoxParent));
                return false;
            }
            return result;
        }
        /// <summary>
        /// Returns the audio check result for filePath. As a side step, the project's current audio
        /// file is added to the project again through AddAudio when it exists and passes the same
        /// check.
        /// </summary>
        public bool IsCanUsedAudioFile(String filePath)
        {
            String str = PbProjectMgr.CurrentProject.AudioFile;
            bool IsLoadAudioFile = PbChannelMgr.CheckAudio(filePath);
            if (!string.IsNullOrEmpty(str) && File.Exists(str))
            {
                if (PbChannelMgr.CheckAudio(str))
                {
                    PbProjectMgr.AddAudio(str);
                }
            }
            return IsLoadAudioFile;
        }
        /// <summary>
        /// Reads the Protected property and compares it case-insensitively with GetHai(). Any
        /// exception, including a property that can't be read, gives false. The info object is
        /// disposed in finally on every path.
        /// </summary>
        private bool CheckIsProtectedAtExplorer(string fileName)
        {
            bool rtValue = false;
            CMusicInfo proInfo = null;
            try
            {
                proInfo = new CMusicInfo(fileName);
                String strHai = PbResource.StringLoader.GlobalStringLoader.GetHai().ToLower();
                String Protect = proInfo.GetProperty(MusicInfoPropertyID.Protected).ToString().ToLower();
                if (!string.IsNullOrEmpty(Protect) && Protect.Equals(strHai))
                {
                    rtValue = true;
                }
                else
                {
                    rtValue = false;
                }
            }
            catch
            {
            }
            finally
            {
                if (proInfo != null)
                {
                    proInfo.Dispose();
                    proInfo = null;
                }
            }
            return rtValue;
        }

        /// <summary>
        /// Makes the last-used path the project's audio with type Defined, without any existence or
        /// audio check.
        /// </summary>
        private void SetLastPlayMusicToProject()
        {
            PbProjectMgr.CurrentProject.AudioFile = showLastBGM.LastUsedMusicPath;
            PbProjectMgr.CurrentProject.AudioType = UserAudioType.Defined;
        }
        /// <summary>
        /// Sets the template's audio as the project audio, and copies the template title with the
        /// template artist and default album into the last-used entry. Nothing happens when there
        /// is no current template.
        /// </summary>
        private void SetCurrentTemplateToProject()
        {
            if (currentTemplate != null)
            {
                showLastBGM.LastUsedMusicName = currentTemplate.AudioTitle;
                showLastBGM.LastUsedArtistName = TemplateBGMArtistName;
                showLastBGM.LastUsedAlumbName = BGMDefultAlumbName;
                PbProjectMgr.CurrentProject.AudioFile = currentTemplate.AudioFile;
                PbProjectMgr.CurrentProject.AudioType = UserAudioType.Defined;
            }
        }
        /// <summary>
        /// The existence check is made on selectedItem's file, but the project audio is taken from
        /// m_CurrentPlayMusicPath. SaveClickedItemInTab must therefore have run for the same item
        /// first. A missing file is reported and its item is removed from the visible tab.
        /// </summary>
        private bool SetSelectItemToProject(BgmListItem selectedItem)
        {
            bool result = false;
            if (!string.IsNullOrEmpty(selectedItem.FilePath) && File.Exists(selectedItem.FilePath))
            {
                showLastBGM.LastUsedMusicName = selectedItem.MusicName;
                showLastBGM.LastUsedArtistName = selectedItem.ArtistName;
                showLastBGM.LastUsedAlumbName = selectedItem.AlbumName;
                PbProjectMgr.CurrentProject.AudioFile = m_CurrentPlayMusicPath;
                PbProjectMgr.CurrentProject.AudioType = UserAudioType.Defined;
                result = true;
                RemoveEmptyItem();
            }
            else
            {
                PbMessageBox.ShowBackMusicCannotRead((Application.Current.MainWindow as IMessageBoxParent));
                this.RemoveItem(selectedItem);
                return result;
            }

            return result;
        }
        /// <summary>
        /// Stops playback and shows the play button, so the buttons match the stopped player.
        /// </summary>
        public void StopMusic()
        {
            musicplaybtn.Visibility = Visibility.Visible;
            musicpausebtn.Visibility = Visibility.Hidden;
            musicPlayer.Stop();
        }
        //设置音乐播放器音量
        public void SetMusicPlayerVolume(double volumeValue)
        {
            musicPlayer.CurrentVolume = volumeValue;
        }

        /// <summary>
        /// Interrupts the loader threads (they end at their next wait) before detaching handlers,
        /// so no worker dispatches into disposed views.
        /// </summary>
        public void Dispose()
        {
            if (m_loadDefultMusicInfomation != null)
            {
                m_loadDefultMusicInfomation.Interrupt();
            }
            if (m_RefershMusicInfomation != null)
            {
                m_RefershMusicInfomation.Interrupt();
            }
            if (m_loadTempalteBGMInfomation != null)
            {
                m_loadTempalteBGMInfomation.Interrupt();
            }
            PbCore.SimpleLog.LogNormal("BGM");
            this.bgmListView.FolderItemClicked -= new System.EventHandler<ItemClickedEventArgs>(this.OnItemClicked);
            this.bgmListView.FolderItemDoubleClicked -= new System.EventHandler<ItemClickedEventArgs>(this.bgmListView_BgmListDoubleClick);
            this.bgmListView.TemplateItemClicked -= new System.EventHandler<ItemClickedEventArgs>(this.OnItemClicked);
            this.bgmListView.TemplateItemDoubleClicked -= new System.EventHandler<ItemClickedEventArgs>(this.bgmListView_BgmListDoubleClick);
            this.TemplatebgmListView.FolderItemClicked -= new System.EventHandler<ItemClickedEventArgs>(this.OnItemClicked);
            this.TemplatebgmListView.FolderItemDoubleClicked -= new System.EventHandler<ItemClickedEventArgs>(this.bgmListView_BgmListDoubleClick);
            this.TemplatebgmListView.TemplateItemClicked -= new System.EventHandler<ItemClickedEventArgs>(this.OnItemClicked);
            this.TemplatebgmListView.TemplateItemDoubleClicked -= new System.EventHandler<ItemClickedEventArgs>(this.bgmListView_BgmListDoubleClick);
            // The list views are disposed only after their handlers have been detached.
            this.TemplatebgmListView.Dispose();
            this.bgmListView.Dispose();
        }

        /// <summary>
        /// A null view is ignored, so a previously set view stays.
        /// </summary>
        public void SetTemplateView(TemplateView view)
        {
            if (view != null)
            {
                m_TemplateView = view;
            }
        }

        /// <summary>
        /// Opens the movie settings dialog. The settings page is seeded from the project, and the
        /// change handler is attached only while the dialog is open, writing each change into the
        /// project as it happens. Music is paused while the modal dialog is open and playback
        /// resumes afterwards.
        /// </summary>
        private void MovieSetting_Click(object sender, RoutedEventArgs e)
        {
            if (DetailSettingEvent != null)
            {
                DetailSettingEvent(this, new BottomAreaEventArgs());
            }
            // Values are pushed before the dialog is created, so it opens showing the project's
            // current settings.
            MovieConfigureBasePage.SetValue(MovieConfigureValueOption.Aspect,
                MovieAspectConverter.AspectTypeConvertString(PbProjectMgr.CurrentProject.Aspect));
            MovieConfigureBasePage.SetValue(MovieConfigureValueOption.MovieLength, PbProjectMgr.CurrentProject.MovieLength);
            MovieConfigureBasePage.SetValue(MovieConfigureValueOption.VoiceChoice, PbProjectMgr.CurrentProject.VoiceChoice);
            MovieConfigureBasePage.SetValue(MovieConfigureValueOption.TacticOrder, PbProjectMgr.CurrentProject.TacticOrder);
            MovieConfigureBasePage.SetValue(MovieConfigureValueOption.MixRate, PbProjectMgr.CurrentProject.MixRate);
            MovieConfigureBasePage.MovieConfigureValueChanged += new MovieConfigureValueChangedEventHandler(MovieConfigureBasePage_MovieConfigureValueChanged);
            MovieSetterMain movieSetter = new MovieSetterMain();
            movieSetter.Owner = WPFWindow;
            movieSetter.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            // 3D templates get IsAspectOnly16R9 set on the dialog.
            if (PbProjectMgr.IsCurrent3DTemplate)
            {
                movieSetter.IsAspectOnly16R9 = true;
            }
            musicplaybtn.Visibility = Visibility.Visible;
            musicpausebtn.Visibility = Visibility.Hidden;
            musicPlayer.Pause();
            // ShowDialog blocks here until the dialog closes.
            movieSetter.ShowDialog();
            musicplaybtn.Visibility = Visibility.Hidden;
            musicpausebtn.Visibility = Visibility.Visible;
            // Playback resumes after the dialog whether or not music was playing when it opened.
            musicPlayer.MusicPlay();
            // Removing a new delegate for the same method and target detaches the one added above,
            // so later changes on the settings page no longer reach this project.
            MovieConfigureBasePage.MovieConfigureValueChanged -= new MovieConfigureValueChangedEventHandler(MovieConfigureBasePage_MovieConfigureValueChanged);
            PbFacadeManager.CreateHelperFacde().SubmitEventEntry((uint)KPIEventID.OpenMovieSetting);
        }

        /// <summary>
        /// Null while the page isn't in a window. Used as the owner of the settings dialog.
        /// </summary>
        public Window WPFWindow
        {
            get
            {
                return Window.GetWindow(this);
            }
        }

        /// <summary>
        /// Applies one changed setting to the project. Each cast expects NewValue to have the
        /// matching type for its option, and unknown options are ignored.
        /// </summary>
        private void MovieConfigureBasePage_MovieConfigureValueChanged(object sender, MovieConfigureValueChangedEventArgs e)
        {
            switch (e.ValueOption)
            {
                case MovieConfigureValueOption.MovieLength:
                    PbProjectMgr.CurrentProject.MovieLength = (long)e.NewValue;
                    break;
                case MovieConfigureValueOption.Aspect:
                    PbProjectMgr.CurrentProject.Aspect = MovieAspectConverter.ConvertAspectType((string)e.NewValue);
                    break;
                case MovieConfigureValueOption.VoiceChoice:
                    PbProjectMgr.CurrentProject.VoiceChoice = (VoiceType)e.NewValue;
                    break;
                case MovieConfigureValueOption.TacticOrder:
                    PbProjectMgr.CurrentProject.TacticOrder = (TacticOrderOfMaterials)e.NewValue;
                    break;
                case MovieConfigureValueOption.MixRate:
                    PbProjectMgr.CurrentProject.MixRate = Convert.ToUInt32(e.NewValue);
                    break;
                default:
                    break;
            }
        }

        private void bgmListView_Loaded(object sender, RoutedEventArgs e)
        {
        }

        /// <summary>
        /// Previews the template's music 700 ms after a template selection changes, unless the user
        /// has already chosen a track on this page. The timer fires once on a thread-pool thread,
        /// so the work is posted to the UI thread. Each call creates its own timer, so several
        /// quick changes each start playback in turn.
        /// </summary>
        public void OnTemplateSelectionChanged(string tempDefaultBGMPath)
        {
            if (!IstoBgm && !string.IsNullOrWhiteSpace(tempDefaultBGMPath))
            {
                System.Timers.Timer playTimer = new System.Timers.Timer(700);
                playTimer.AutoReset = false;
                playTimer.Elapsed += delegate(object sender, ElapsedEventArgs ee)
                {
                    this.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.ApplicationIdle, (ThreadStart)delegate()
                    {
                        musicplaybtn.Visibility = Visibility.Hidden;
                        musicpausebtn.Visibility = Visibility.Visible;
                        m_CurrentPlayMusicPath = tempDefaultBGMPath;
                        m_CurrentPlayMusicTitle = GetTemplateBGMAudioTitle(tempDefaultBGMPath);
                        m_CurrentPlayMusicArtistName = TemplateBGMArtistName;
                        m_CurrentPlayMusicAlumbName = BGMDefultAlumbName;
                        InitalizeMusicInfomation();
                        musicPlayer.Play(tempDefaultBGMPath);
                    });
                };
                playTimer.Start();
            }
        }

        #endregion

        /// <summary>
        /// Resource strings are read once here and the wait handle starts signaled. The player is
        /// attached to MainFrame.bgmBorder, and its start and progress events drive the slider and
        /// labels.
        /// </summary>
        public BGMStatePage()
        {
            InitializeComponent();
            MusicLengthFormat = PbResource.StringLoader.GlobalStringLoader.GetString("M_BGM_STR_10");
            DefultArtistName = PbResource.StringLoader.GlobalStringLoader.GetString("M_BGM_STR_13_1");
            TemplateBGMArtistName = PbResource.StringLoader.GlobalStringLoader.GetString("PB_CMMN_PROGRAM_NAME");
            m_waitHandle = new ManualResetEvent(true);
            this.musicPlayer = new BgmPlayer(MainFrame.bgmBorder);
            this.musicPlayer.OnMusicPlay += new BgmPlayer.MusicPlayProgress(this.musicPlayer_OnMusicPlay);
            this.musicPlayer.OnMusicStartPlay += new BgmPlayer.MusicPlayProgress(this.musicPlayer_OnMusicStartPlay);
        }

        /// <summary>
        /// A single click in either tab clears the last-used list's selection, so only one list
        /// shows a selection at a time.
        /// </summary>
        private void Page_Loaded(object sender, RoutedEventArgs e)
        {
            if (bgmListView != null)
            {
                bgmListView.BgmSingleClick += new BgmListView.BgmSingleClickHandler(bgmListView_BgmSingleClick);
            }
            if (this.TemplatebgmListView != null)
            {
                TemplatebgmListView.TmpSingleClick += new TemplateBgmListView.BgmSingleClickHandler(TemplatebgmListView_TmpSingleClick);
            }
        }

        void TemplatebgmListView_TmpSingleClick(bool isclick)
        {
            if (isclick)
            {
                this.lastusedplayBGMlistview.SelectedIndex = -1;
            }
        }

        void bgmListView_BgmSingleClick(bool isclick)
        {
            if (isclick)
            {
                this.lastusedplayBGMlistview.SelectedIndex = -1;
            }
        }

        /// <summary>
        /// Starts the folder loader and refresher threads, preferring the saved folder over My
        /// Music. ClearList first interrupts any earlier pair and empties the lists. Nothing starts
        /// when both paths are empty, and exceptions from starting threads are swallowed.
        /// </summary>
        private void GetDefultForderBGM()
        {
            try
            {
                ClearList();
                if (!String.IsNullOrEmpty(PBEnvironment.MyMusicFolder))
                {
                    // The loader and the refresher run at the same time, and the refresher trails
                    // the loader using the shared cursor and count.
                    this.m_loadDefultMusicInfomation = new Thread(this.GetFolderBGM);
                    if (!String.IsNullOrEmpty(PBEnvironment.BgmHistoryFilePath))
                    {
                        this.m_loadDefultMusicInfomation.Start(PBEnvironment.BgmHistoryFilePath);
                    }
                    else
                    {
                        this.m_loadDefultMusicInfomation.Start(PBEnvironment.MyMusicFolder);
                    }
                    this.m_RefershMusicInfomation = new Thread(this.RefreshInfoamtion);
                    this.m_RefershMusicInfomation.Start();
                }
                else if (!String.IsNullOrEmpty(PBEnvironment.BgmHistoryFilePath))
                {
                    this.m_loadDefultMusicInfomation = new Thread(this.GetFolderBGM);
                    this.m_loadDefultMusicInfomation.Start(PBEnvironment.BgmHistoryFilePath);
                    this.m_RefershMusicInfomation = new Thread(this.RefreshInfoamtion);
                    this.m_RefershMusicInfomation.Start();
                }
            }
            catch
            {
            }
        }
        /// <summary>
        /// Called when the user picks another folder. The path is saved as the folder for later
        /// visits, and a fresh loader and refresher pair reloads the list.
        /// </summary>
        void OnFolderChange(string strPath)
        {
            try
            {
                ClearList();
                PBEnvironment.BgmHistoryFilePath = strPath;
                this.m_loadDefultMusicInfomation = new Thread(this.GetFolderBGM);
                this.m_loadDefultMusicInfomation.Start(strPath);
                this.m_RefershMusicInfomation = new Thread(this.RefreshInfoamtion);
                this.m_RefershMusicInfomation.Start();
            }
            catch
            {
            }
        }
        /// <summary>
        /// Interrupts both folder threads (they end at their next wait) before clearing, so no
        /// worker adds to lists that are being emptied. Resetting the flag to -1 and the cursor to 0 makes a new refresher start from
        /// scratch.
        /// </summary>
        private void ClearList()
        {
            if (m_RefershMusicInfomation != null)
            {
                m_RefershMusicInfomation.Interrupt();
            }
            if (this.m_loadDefultMusicInfomation != null)
            {
                m_loadDefultMusicInfomation.Interrupt();
            }
            if (0 < Track01List.Count)
            {
                try
                {
                    Track01List.Clear();
                }
                catch
                {
                }
            }
            if (0 < NeedCheckForderJPGBGMList.Count)
            {
                try
                {
                    NeedCheckForderJPGBGMList.Clear();
                }
                catch
                {
                }
            }
            m_GetFolderBGMThreadFlag = -1;
            m_RefershListCount = 0;
            try
            {
                // The shared thumbnail cache is keyed by file path. Clearing it lets
                // SetDefultInfomation add default entries again for the new folder.
                PbCore.PbMaterialMgr.GetBGMThumbnails().Clear();
            }
            catch
            {
            }
            if (0 < bgmCollection.Count)
            {
                try
                {
                    bgmCollection.Clear();
                }
                catch
                {
                    bgmCollection.Clear();
                }
            }
        }
        /// <summary>
        /// Counts the entries of a string array that exist, have a listed extension and pass the
        /// audio check. The count is stored only when a match is found, so zero matches leave
        /// DefultInfomationCount unchanged. An argument that isn't a string array ends in a
        /// swallowed exception.
        /// </summary>
        private void GetSetDefultInfomationCount(Object asfiles)
        {
            try
            {
                int searchfiles = 0;
                string[] files = asfiles as string[];
                foreach (string fi in files)
                {
                    if (File.Exists(fi))
                    {
                        string extensionName = Path.GetExtension(fi);
                        if (fileExName.Contains(extensionName.ToLower())
                            && IsAudioFile(fi))
                        {
                            searchfiles++;
                            this.DefultInfomationCount = searchfiles;
                        }
                    }
                }
            }
            catch
            {
            }
        }
        /// <summary>
        /// Same count, for a MaterialArrayList of paths.
        /// </summary>
        private void GetSetTmpDefultInfomationCount(Object asfiles)
        {
            try
            {
                int searchfiles = 0;
                MaterialArrayList files = asfiles as MaterialArrayList;
                foreach (string fi in files)
                {
                    if (File.Exists(fi))
                    {
                        string extensionName = Path.GetExtension(fi);
                        if (fileExName.Contains(extensionName.ToLower())
                            && IsAudioFile(fi))
                        {
                            searchfiles++;
                            this.DefultInfomationCount = searchfiles;
                        }
                    }
                }
            }
            catch
            {
            }
        }
        /// <summary>
        /// Loader thread body. It sorts the folder's files with myCompare, keeps existing files
        /// with a listed extension that pass the audio check, and adds each one synchronously on
        /// the UI thread. When the list reaches MUSICCOUNT it shows the limit message and stops.
        /// Finally it publishes the item count in m_GetFolderBGMThreadFlag, which lets the
        /// refresher finish. A missing folder or any exception leaves the flag at -1, and the
        /// refresher keeps polling until it is interrupted.
        /// </summary>
        private void GetFolderBGM(Object Path)
        {
            try
            {
                String str = (String)Path;
                // Resets the shared sort key, so the list appears in path order until the user
                // sorts again.
                SwitchComboBoxInfo = SortComboBoxEnum.FileName;
                if ((!String.IsNullOrEmpty(str)) &&
                    (System.IO.Directory.Exists(str)))
                {
                    // A non-zero CracbBGMReg switches to FileFinder with
                    // DirectoryLevel.SecondDirecory. Otherwise only files directly inside the
                    // folder are read.
                    if (0 != PBEnvironment.CracbBGMReg)
                    {
                        string[] folders = { str };
                        FileFinder finder = new FileFinder();
                        finder.FoundFile(folders, DirectoryLevel.SecondDirecory);
                        MaterialArrayList sfiles = finder.MaterialList;
                        // Reset before the first add, so SetDefultInfomation clears items left
                        // over from an earlier load.
                        IsFirstAddInfomation = 0;
                        IComparer myComparer = new myCompare();
                        sfiles.Sort(myComparer);
                        foreach (String sfile in sfiles)
                        {
                            if (File.Exists(sfile))
                            {
                                string extensionName = System.IO.Path.GetExtension(sfile);
                                if (fileExName.Contains(extensionName.ToLower())
                                    && IsAudioFile(sfile))
                                {
                                    SetDefultInfomation(sfile);
                                    // Safe to set right after the add, because SetDefultInfomation
                                    // uses a synchronous Invoke and the first add has already seen
                                    // 0.
                                    IsFirstAddInfomation = 1;
                                    // The equality test works because items are added one at a
                                    // time. The message box is shown synchronously on the UI
                                    // thread before the loop breaks.
                                    if (bgmCollection.Count == MUSICCOUNT)
                                    {
                                        this.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.ApplicationIdle, (ThreadStart)delegate()
                                        {
                                            PbMessageBox.ShowMusicMaxNumberInfo(
                                                (Application.Current.MainWindow as IMessageBoxParent));
                                            return;
                                        });
                                        break;
                                    }
                                }
                            }
                        }
                    }
                    else
                    {
                        String[] sfiles = Directory.GetFiles(str);
                        IsFirstAddInfomation = 0;
                        ArrayList Sortsfiles = new ArrayList(sfiles);
                        IComparer myComparer = new myCompare();
                        Sortsfiles.Sort(myComparer);
                        // The sorted ArrayList is copied back into a typed array, so the loop
                        // reads the files in sorted order.
                        sfiles = (String[])(Sortsfiles.ToArray(typeof(String)));
                        foreach (String sfile in sfiles)
                        {
                            if (File.Exists(sfile))
                            {
                                string extensionName = System.IO.Path.GetExtension(sfile);
                                if (fileExName.Contains(extensionName.ToLower())
                                    && IsAudioFile(sfile))
                                {
                                    SetDefultInfomation(sfile);
                                    IsFirstAddInfomation = 1;
                                    if (bgmCollection.Count == MUSICCOUNT)
                                    {
                                        this.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.ApplicationIdle, (ThreadStart)delegate()
                                        {
                                            PbMessageBox.ShowMusicMaxNumberInfo(
                                                (Application.Current.MainWindow as IMessageBoxParent));
                                            return;
                                        });
                                        break;
                                    }
                                }
                            }
                        }
                    }
                    // Publishing the count is the signal the refresher waits for, so it must
                    // follow the last add.
                    m_GetFolderBGMThreadFlag = bgmCollection.Count;
                }
            }
            catch
            {
            }
        }
        /// <summary>
        /// Builds a plain list item for one file on the UI thread. It uses the default artist and
        /// album, and takes the name from between the last backslash and the last dot, so
        /// C:\Music\song.mp3 gives song. The length comes from the file's Duration property,
        /// falling back to ReGetMusicLength when that gives 0. The refresher later replaces these
        /// values with tag data.
        /// </summary>
        private void SetDefultInfomation(String sfile)
        {
            this.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.ApplicationIdle, (ThreadStart)delegate()
            {
                // The folder sort box stays disabled until the refresher has finished.
                if (SortSelectBGMComboBox.IsEnabled)
                    SortSelectBGMComboBox.IsEnabled = false;
                BgmListItem BGMItem = new BgmListItem();
                BGMItem.AlbumName = BGMDefultAlumbName;
                BGMItem.ArtistName = this.DefultArtistName;
                BGMItem.FilePath = sfile;
                int indexFirst = sfile.LastIndexOf("\\");
                int indexSecond = sfile.LastIndexOf(".");
                // A path with no dot after its last backslash leaves MusicName unset.
                if (indexFirst < indexSecond)
                {
                    BGMItem.MusicName = sfile.Substring(indexFirst + 1, indexSecond - indexFirst - 1);
                }
                CMusicInfo musicInfo = new CMusicInfo(sfile);
                BGMItem.Length = TimeStringConverter.HHMMSSToMsec(musicInfo.GetProperty(MusicInfoPropertyID.Duration).ToString());
                if (0 == BGMItem.Length)
                {
                    BGMItem.Length = (long)ReGetMusicLength(sfile);
                }

                ImageLoader imageloader = new ImageLoader();
                BitmapSource thumbnail = imageloader.GetSource(@"FrameUI\music_defaultThumb.png");
                // The default thumbnail is cached under the path only when the path has no entry
                // yet, so an entry from earlier work is kept.
                if (!PbCore.PbMaterialMgr.GetBGMThumbnails().ContainsKey(BGMItem.FilePath))
                {
                    PbCore.PbMaterialMgr.GetBGMThumbnails().Add(BGMItem.FilePath, thumbnail);
                }
                // On the first item of a new load, anything left in the list is cleared before
                // adding.
                if (IsFirstAddInfomation == 0 && bgmCollection.Count > 0)
                {
                    try
                    {
                        bgmCollection.Clear();
                    }
                    catch
                    {
                        bgmCollection.Clear();
                    }
                }
                bgmCollection.Add(BGMItem);
            });
        }
        /// <summary>
        /// Refresher thread body: fills folder items with tag data in list order. It handles the
        /// item at the cursor whenever the loader has added one not yet processed, and otherwise
        /// sleeps MIN_INTERVAL. It ends once the loader has published its count and the cursor
        /// equals that count; with 3 files it processes indexes 0, 1 and 2 and stops when the flag
        /// reads 3. It then re-enables the sort box and fills album art from track-one items. An
        /// interrupt from ClearList or Dispose ends the thread through the
        /// ThreadInterruptedException catch.
        /// </summary>
        private void RefreshInfoamtion()
        {
            try
            {
            do
            {
                if (m_RefershListCount < bgmCollection.Count)
                {
                    // While the loader is still running (-1), any added item may be processed.
                    // Once it has finished, only items below its count are processed.
                    if (-1 == m_GetFolderBGMThreadFlag ||
                        m_RefershListCount < m_GetFolderBGMThreadFlag)
                    {
                        this.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.ApplicationIdle, (ThreadStart)delegate()
                        {
                            // The list can be cleared or shrink between the check on the worker
                            // thread and this dispatched call, for example when the folder changes.
                            // The cursor is therefore checked again on the UI thread before indexing.
                            if (m_RefershListCount < bgmCollection.Count)
                            {
                                BgmListItem BGMItem = bgmCollection[m_RefershListCount];
                                // Tag data comes from GetMusicInfo through the helper facade and
                                // is read on the UI thread inside this Invoke.
                                IMusicInfo BGMInfo = PbFacadeManager.CreateHelperFacde().GetMusicInfo(BGMItem.FilePath);
                                //取音频文件的信息
                                if (!String.IsNullOrEmpty(BGMInfo.Track))
                                {
                                    // A tag with no usable number gives -1; see GetBGMTrackNUM.
                                    BGMItem.TrackNum = this.GetBGMTrackNUM(BGMInfo.Track);
                                }
                                else
                                {
                                    BGMItem.TrackNum = -1;
                                }
                                if (!String.IsNullOrEmpty(BGMInfo.AlbumName))
                                {
                                    BGMItem.AlbumName = BGMInfo.AlbumName;
                                }
                                // A missing artist falls back to the same default artist string
                                // that SetDefultInfomation used.
                                if (String.IsNullOrEmpty(BGMInfo.Artist))
                                {
                                    BGMItem.ArtistName = PbResource.StringLoader.GlobalStringLoader.GetString("M_BGM_STR_13_1");
                                }
                                else
                                {
                                    BGMItem.ArtistName = BGMInfo.Artist;
                                }
                                if (!String.IsNullOrEmpty(BGMInfo.Title))
                                {
                                    BGMItem.MusicName = BGMInfo.Title;
                                }

                                // Album, artist and title must be set before GetImage runs,
                                // because its track-one and missing-art lists accept only items
                                // that have real tag album and artist values.
                                BGMItem.MusicType = MusicType.RecommendedMusic;
                                BitmapSource thumbnail = GetImage(BGMInfo, BGMItem);
                                if (null != BGMItem.ThumbImage)
                                {
                                    BGMItem.ThumbImage = thumbnail;
                                }
                                // The shared cache entry for this path is replaced when the new
                                // thumbnail differs from the cached one.
                                if (PbCore.PbMaterialMgr.GetBGMThumbnails().ContainsKey(BGMItem.FilePath)
                                    && thumbnail != PbCore.PbMaterialMgr.GetBGMThumbnails()[BGMItem.FilePath])
                                {
                                    PbCore.PbMaterialMgr.GetBGMThumbnails()[BGMItem.FilePath] = thumbnail;
                                }
                            }
                        });
                        // Incremented on the worker after the synchronous Invoke, so the next pass
                        // moves on even when the UI-side check skipped this index. The continue
                        // jumps straight to the loop condition without sleeping.
                        m_RefershListCount++;
                        continue;
                    }
                }
                // Thread.Sleep is where an Interrupt from ClearList or Dispose usually lands,
                // raising ThreadInterruptedException.
                Thread.Sleep(MIN_INTERVAL);
            }
            while (-1 == m_GetFolderBGMThreadFlag || m_GetFolderBGMThreadFlag != m_RefershListCount);
            // Both lists are complete at this point, so sorting is allowed again.
            this.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.ApplicationIdle, (ThreadStart)delegate()
            {
                if (!SortSelectBGMComboBox.IsEnabled)
                    SortSelectBGMComboBox.IsEnabled = true;
                return;
            });
            GetTrack01ThumbNail();
            }
            catch (ThreadInterruptedException)
            {
            }
        }
        /// <summary>
        /// For each waiting item, looks for a track-one item with the same album and artist, then
        /// copies that item's cached cover art into the list item and into the cache entry for the
        /// waiting item's path. This runs on the UI thread at Send priority. Items removed from the
        /// list in the meantime are skipped, because IndexOf returns -1 for them.
        /// </summary>
        private void GetTrack01ThumbNail()
        {
            if (0 < NeedCheckForderJPGBGMList.Count)
            {
                this.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Send, (ThreadStart)delegate()
                {
                    foreach (BgmListItem needCheckJPG in NeedCheckForderJPGBGMList)
                    {
                        foreach (BgmListItem has01Track in Track01List)
                        {
                            // A waiting item takes art from every matching track-one item in turn,
                            // so the last match wins.
                            if (needCheckJPG.AlbumName.Equals(has01Track.AlbumName)
                                && needCheckJPG.ArtistName.Equals(has01Track.ArtistName))
                            {
                                int needItemIndex = bgmCollection.IndexOf(needCheckJPG);
                                if (-1 < needItemIndex && PbCore.PbMaterialMgr.GetBGMThumbnails().ContainsKey(has01Track.FilePath))
                                {
                                    bgmCollection[needItemIndex].ThumbImage = PbCore.PbMaterialMgr.GetBGMThumbnails()[has01Track.FilePath];
                                    if (PbCore.PbMaterialMgr.GetBGMThumbnails().ContainsKey(bgmCollection[needItemIndex].FilePath))
                                    {
                                        PbCore.PbMaterialMgr.GetBGMThumbnails()[bgmCollection[needItemIndex].FilePath] = bgmCollection[needItemIndex].ThumbImage;
                                    }
                                }
                            }
                        }
                    }
                });
            }
        }
        /// <summary>
        /// Get BGM image
        /// </summary>
        /// <param name="musicdata">Music Data</param>
        /// <param name="bgmitem">Music view item</param>
        /// <returns>thumbnail image</returns>
        private BitmapSource GetImage(IMusicInfo musicdata, BgmListItem bgmitem)
        {
            BitmapSource tempThumb = null;
            bool hasThumbnail = true;
            // Sources are tried in order: embedded cover art, then Folder.jpg in the item's
            // folder, then the default image. A track with embedded art and track number 1 is
            // remembered as an art source. A track with neither art nor folder image and a number
            // above 1 is queued to wait for one.
            if (null == musicdata.CoverArt)
            {
                int index = bgmitem.FilePath.LastIndexOf("\\");
                // A path with no backslash, or with one only at position 0, has no usable folder
                // and gets the default image.
                if (0 < index)
                {
                    string folderPath = bgmitem.FilePath.Substring(0, index);
                    string folder_jpgpath = folderPath + FOLDERIMAGE;
                    if (File.Exists(folder_jpgpath))
                    {
                        // The folder image is loaded as a BitmapImage straight from its full path.
                        Uri uriFolder_jpgpath = new Uri(folder_jpgpath, UriKind.RelativeOrAbsolute);
                        BitmapImage biFolderJPG = new BitmapImage(uriFolder_jpgpath);
                        tempThumb = biFolderJPG;
                    }
                    else
                    {
                        AddNoFolderJPGBGMToList(bgmitem, musicdata.Track, NeedCheckForderJPGBGMList);
                        hasThumbnail = false;
                    }
                }
                else
                {
                    hasThumbnail = false;
                }
            }
            else
            {
                tempThumb = musicdata.CoverArt;
                AddTrackFirstBGMToList(bgmitem, musicdata.Track, Track01List);
            }
            if (!hasThumbnail)
            {
                ImageLoader imageloader = new ImageLoader();
                tempThumb = imageloader.GetSource(@"FrameUI\music_defaultThumb.png");
            }
            return tempThumb;
        }
        /// <summary>
        /// Turns a track tag into a number. A plain number is returned as is. Otherwise the longest
        /// parsable leading prefix of at most SEARCHTRACKCOUNT characters wins, and -1 means no
        /// prefix parses or the tag is empty. For example, "3/12" tries "3/12", "3/1", "3/" and
        /// then "3", giving 3; "12/15 disc" tries only its first five characters and shorter,
        /// giving 12; "A1" gives -1.
        /// </summary>
        private Int64 GetBGMTrackNUM(string strack)
        {
            Int64 trckNum = 0;
            bool convertResult = Int64.TryParse(strack, out trckNum);
            if (convertResult)
            {
                return trckNum;
            }
            if (!String.IsNullOrEmpty(strack))
            {
                try
                {
                    if (!convertResult)
                    {
                        if (SEARCHTRACKCOUNT < strack.Length)
                        {
                            for (int i = SEARCHTRACKCOUNT; i > 0; i--)
                            {
                                string temp = strack.Substring(0, i);
                                convertResult = Int64.TryParse(temp, out trckNum);
                                if (convertResult)
                                {
                                    return trckNum;
                                }
                            }
                        }
                        else
                        {
                            for (int i = strack.Length; i > 0; i--)
                            {
                                string temp = strack.Substring(0, i);
                                convertResult = Int64.TryParse(temp, out trckNum);
                                if (convertResult)
                                {
                                    return trckNum;
                                }
                            }
                        }
                        if (!convertResult)
                        {
                            trckNum = -1;
                        }
                    }
                }
                catch
                {
                }
            }
            else
            {
                trckNum = -1;
            }
            return trckNum;
        }

        /// <summary>
        /// Queues the item as waiting for art only when its album and artist are real tag values
        /// (neither the defaults nor empty), its track tag is non-empty, and the tag parses to a
        /// number above 1.
        /// </summary>
        private void AddNoFolderJPGBGMToList(BgmListItem bgmitem, string track, List<BgmListItem> lsit)
        {
            if (!bgmitem.AlbumName.Equals(BGMDefultAlumbName)
                && !bgmitem.ArtistName.Equals(DefultArtistName)
                && !string.IsNullOrEmpty(bgmitem.AlbumName)
                && !string.IsNullOrEmpty(bgmitem.ArtistName)
                && !string.IsNullOrEmpty(track))
            {
                if (1 < GetBGMTrackNUM(track))
                {
                    lsit.Add(bgmitem);
                }
            }
        }
        /// <summary>
        /// Adds the item as an art source under the same tag conditions when its track number is
        /// exactly 1.
        /// </summary>
        private void AddTrackFirstBGMToList(BgmListItem bgmitem, string track, List<BgmListItem> lsit)
        {
            if (!bgmitem.AlbumName.Equals(BGMDefultAlumbName)
                && !bgmitem.ArtistName.Equals(DefultArtistName)
                && !string.IsNullOrEmpty(bgmitem.AlbumName)
                && !string.IsNullOrEmpty(bgmitem.ArtistName)
                && !string.IsNullOrEmpty(track))
            {
                if (1 == GetBGMTrackNUM(track))
                {
                    lsit.Add(bgmitem);
                }
            }
        }
        /// <summary>
        /// Builds a template-tab item for an audio file that exists. It uses the template's
        /// thumbnail when that file exists and the default image otherwise. The artist is the
        /// program-name string, and the length is read the same way as for a folder item. Missing
        /// audio files are skipped.
        /// </summary>
        private void AddBGMItemToTemplateTab(String FilePath, String MusicName, String thumbnailPath)
        {
            if (File.Exists(FilePath))
            {
                BgmListItem BGMItem = new BgmListItem();
                BGMItem.MusicType = MusicType.RecommendedMusic;
                if (File.Exists(thumbnailPath))
                {
                    Uri uriFolder_jpgpath = new Uri(thumbnailPath, UriKind.RelativeOrAbsolute);
                    BitmapImage biFolderJPG = new BitmapImage(uriFolder_jpgpath);
                    BGMItem.ThumbImage = biFolderJPG;
                }
                else
                {
                    ImageLoader imageloader = new ImageLoader();
                    BGMItem.ThumbImage = imageloader.GetSource(@"FrameUI\music_defaultThumb.png");
                }
                BGMItem.ArtistName = PbResource.StringLoader.GlobalStringLoader.GetString("PB_CMMN_PROGRAM_NAME");
                BGMItem.MusicName = MusicName;
                BGMItem.AlbumName = BGMDefultAlumbName;
                BGMItem.FilePath = FilePath;
                CMusicInfo musicInfo = new CMusicInfo(FilePath);
                BGMItem.Length = TimeStringConverter.HHMMSSToMsec(musicInfo.GetProperty(MusicInfoPropertyID.Duration).ToString());
                if (0 == BGMItem.Length)
                {
                    BGMItem.Length = (long)ReGetMusicLength(FilePath);
                }
                TemplateBgmCollection.Add(BGMItem);
            }
        }
        /// <summary>
        /// Template loader thread body. It empties the template list, sorts the templates by audio
        /// path, and adds each one synchronously on the UI thread at SystemIdle. The template sort
        /// box is disabled while adding and re-enabled when the counter reaches the template count.
        /// Templates whose audio file is missing are still counted, so the box is re-enabled even
        /// when the last template is skipped.
        /// </summary>
        private void LoadTemplateBGM()
        {
            try
            {
                if (this.TemplateBgmCollection.Count != 0)
                {
                    try
                    {
                        this.TemplateBgmCollection.Clear();
                    }
                    catch
                    {
                    }
                }
                // The comparer reads this shared key, so it must be FileName before the sort.
                this.SwitchComboBoxInfo = SortComboBoxEnum.FileName;
                if (this.TemplateBgmCollection.Count == 0)
                {
                    TemplateAdvanceCollection temAdvanceCol = PbTemplateMgr.GetTemplateCollection();
                    List<TemplateAdvance> temAdvacneSort = temAdvanceCol.ToList();
                    temAdvacneSort.Sort(new Comparison<TemplateAdvance>(InitTemplateBGMLoad));
                    if (temAdvanceCol.Count != 0)
                    {
                        int temAdvanceColCount = 0;
                        foreach (TemplateAdvance tem in temAdvacneSort)
                        {
                            temAdvanceColCount++;
                            // The closure reads temAdvanceColCount and tem. Because the Invoke is
                            // synchronous, both still hold this iteration's values when it runs.
                            this.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.SystemIdle, (ThreadStart)delegate()
                            {
                                if (SortTemBGMComboBox.IsEnabled)
                                    SortTemBGMComboBox.IsEnabled = false;
                                this.AddBGMItemToTemplateTab(tem.AudioFile, tem.AudioTitle, tem.ThumbnailPath);
                                // The counter equals the collection count only on the last
                                // template, so the box is re-enabled exactly once.
                                if (temAdvanceColCount >= temAdvanceCol.Count)
                                    SortTemBGMComboBox.IsEnabled = true;
                            });
                        }
                    }
                }
            }
            catch
            {
            }
        }
        /// <summary>
        /// Sorts templates by audio path, and only for the FileName key. Nulls come first, then
        /// deeper paths, then CompareFilePath decides segment by segment. Every other key treats
        /// all templates as equal, as does any exception.
        /// </summary>
        internal int InitTemplateBGMLoad(TemplateAdvance pre, TemplateAdvance behind)
        {
            try
            {
                if (pre == null)
                {
                    if (behind == null)
                        return 0;
                    else
                        return -1;
                }
                if (behind == null)
                {
                    return 1;
                }
                switch (this.SwitchComboBoxInfo)
                {
                    case SortComboBoxEnum.FileName:
                        char[] charPre = { '\\' };
                        String[] strPre = pre.AudioFile.Split(charPre);
                        String[] strBehind = behind.AudioFile.Split(charPre);
                        if (strPre.Count() - 1 == strBehind.Count() - 1)
                        {
                            return this.CompareFilePath(strPre, strBehind, 0);
                        }
                        else if (strPre.Count() - 1 > strBehind.Count() - 1)
                        {
                            return -1;
                        }
                        else
                        {
                            return 1;
                        }
                    case SortComboBoxEnum.MusicName:
                    case SortComboBoxEnum.ArtistName:
                    case SortComboBoxEnum.AlbumName:
                    case SortComboBoxEnum.MusicLength:
                    default:
                        return 0;
                }
            }
            catch (System.Exception)
            {
                return 0;
            }
        }
        private void Page_Unloaded(object sender, RoutedEventArgs e)
        {
        }
        /// <summary>
        /// Binds the three lists to their collections and attaches the list events. Both list views
        /// forward preview key presses to OnKeyDown, so the play keys work while a list has focus.
        /// The tick frequency uses the slider maximum at the moment this runs.
        /// </summary>
        public void PrepareData()
        {
            this.bgmListView.ItemsSource = bgmCollection;
            this.bgmListView.FolderItemClicked += new System.EventHandler<ItemClickedEventArgs>(this.OnItemClicked);
            this.bgmListView.FolderItemDoubleClicked += new System.EventHandler<ItemClickedEventArgs>(this.bgmListView_BgmListDoubleClick);
            this.bgmListView.On_PreviewKeyDown += new EventHandler<KeyEventArgs>(On_PreviewKeyDown);
            this.TemplatebgmListView.ItemsSource = TemplateBgmCollection;
            this.TemplatebgmListView.TemplateItemClicked += new System.EventHandler<ItemClickedEventArgs>(this.OnTemplateBGMItemClicked);
            this.TemplatebgmListView.TemplateItemDoubleClicked += new System.EventHandler<ItemClickedEventArgs>(this.templatebgmListView_BgmListDoubleClick);
            this.TemplatebgmListView.On_PreviewKeyDown += new EventHandler<KeyEventArgs>(On_TemplatePreviewKeyDown);
            this.musicslider.TickFrequency = M_VOL_FREQUENCY * this.musicslider.Maximum;
            this.lastusedplayBGMlistview.ItemsSource = lastbgmCollection;
            // showLastBGM itself becomes the entry in the last-used list, so later changes to its
            // fields apply to that entry.
            this.lastbgmCollection.Add(showLastBGM);
        }
        /// <summary>
        /// The format check is delegated to PbChannelMgr.CheckAudio. The loaders check the
        /// extension list separately.
        /// </summary>
        private bool IsAudioFile(string filePath)
        {
            return PbChannelMgr.CheckAudio(filePath);
        }

        #region Action methods
        private void On_CboSortTypeSelectionChanged(object sender,
            SelectionChangedEventArgs e)
        {
        }

        /// <summary>
        /// Plays the last-used track, or reports it if the file is gone. Both tab selections and
        /// their remembered rows are cleared, so OnEnter won't restore a list row over this choice.
        /// GetBGMInfomation fills title, artist and album from the template or the file's tags
        /// before the labels are refreshed.
        /// </summary>
        private void OnlastusedBGM_Click(object sender, RoutedEventArgs e)
        {
            IstoBgm = true;
            if (!File.Exists(showLastBGM.LastUsedMusicPath))
            {
                PbMessageBox.ShowBackMusicMissing(
                    (Application.Current.MainWindow as IMessageBoxParent));
                return;
            }
            m_FolderTabSelectedIndex = -1;
            m_TemplateTabSelectedIndex = -1;
            bgmListView.SelectedIndex = -1;
            TemplatebgmListView.SelectedIndex = -1;
            m_bIsSelectLastPlay = true;
            m_CurrentPlayMusicPath = showLastBGM.LastUsedMusicPath;
            GetBGMInfomation(showLastBGM.LastUsedMusicPath);
            if (musicPlayer != null)
            {
                Cursor = Cursors.Wait;
                InitalizeMusicInfomation();
                musicPlayer.Play(showLastBGM.LastUsedMusicPath);
                musicplaybtn.Visibility = Visibility.Hidden;
                musicpausebtn.Visibility = Visibility.Visible;
                Cursor = Cursors.Arrow;
            }
        }
        /// <summary>
        /// Starts a folder sort after the sort box closes, unless the loader, the refresher or a
        /// previous sort thread is unstarted or waiting. Any other thread state lets the sort
        /// start.
        /// </summary>
        void OnSortComboBoxDropDownClosed(object sender, EventArgs e)
        {
            try
            {
                if (m_loadDefultMusicInfomation != null)
                {
                    if (m_loadDefultMusicInfomation.ThreadState == ThreadState.Unstarted
                        || m_loadDefultMusicInfomation.ThreadState == ThreadState.WaitSleepJoin)
                    {
                        return;
                    }
                }
                if (this.m_RefershMusicInfomation != null)
                {
                    if (m_RefershMusicInfomation.ThreadState == ThreadState.Unstarted
                        || m_RefershMusicInfomation.ThreadState == ThreadState.WaitSleepJoin)
                    {
                        return;
                    }
                }
                if (m_SortComboBox != null)
                {
                    if (m_SortComboBox.ThreadState == ThreadState.Unstarted
                        || m_SortComboBox.ThreadState == ThreadState.WaitSleepJoin)
                    {
                        return;
                    }
                }
                // The selected index maps straight onto SortComboBoxEnum; for example, index 2
                // gives ArtistName.
                SwitchComboBoxInfo = (SortComboBoxEnum)Enum.ToObject(typeof(SortComboBoxEnum),
                    this.SortSelectBGMComboBox.SelectedIndex);
                // The sort itself runs off the UI thread. Only the rebuild of the list is
                // marshalled.
                m_SortComboBox = new Thread(this.SortComboBoxDropDown);
                m_SortComboBox.Start();
            }
            catch
            {
            }
        }

        /// <summary>
        /// Sort thread body. It copies the folder list into a plain list, sorts the copy, and
        /// rebuilds the collection one item per synchronous Invoke. The first Invoke clears the
        /// collection, so the list is briefly empty. The box is re-enabled once the collection
        /// holds as many items as the copy.
        /// </summary>
        private void SortComboBoxDropDown()
        {
            try
            {
                // This only names the same collection. The copy that gets sorted is the List built
                // next.
                BgmListItemCollection templist = bgmCollection;
                System.Collections.Generic.List<BgmListItem> tempBgmList = new System.Collections.Generic.List<BgmListItem>();

                for (int i = 0; i < templist.Count; i++)
                {
                    tempBgmList.Add(templist[i]);
                }
                tempBgmList.Sort(new Comparison<BgmListItem>(CompareBgmListItemInfo));
                int IsgmCollectionClear = 0;
                foreach (BgmListItem item in tempBgmList)
                {
                    this.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.ApplicationIdle, (ThreadStart)delegate()
                    {
                        if (SortSelectBGMComboBox.IsEnabled)
                            SortSelectBGMComboBox.IsEnabled = false;
                        if (IsgmCollectionClear == 0)
                        {
                            try
                            {
                                bgmCollection.Clear();
                            }
                            catch
                            {
                                bgmCollection.Clear();
                            }
                            IsgmCollectionClear = 1;
                        }
                        bgmCollection.Add(item);
                        // Compared with the copy's count, so the box is enabled once the last item
                        // is back in the list.
                        if (bgmCollection.Count >= tempBgmList.Count)
                            SortSelectBGMComboBox.IsEnabled = true;
                    });
                }
            }
            catch
            {
            }
        }
        //模板背景音乐排序
        void OnSortTmpComboBoxDropDownClosed(object sender, EventArgs e)
        {
            try
            {
                if (m_loadTempalteBGMInfomation != null)
                {
                    if (m_loadTempalteBGMInfomation.ThreadState == ThreadState.Unstarted
                        || m_loadTempalteBGMInfomation.ThreadState == ThreadState.WaitSleepJoin)
                    {
                        return;
                    }
                }
                if (this.m_SortTmpComboBox != null)
                {
                    if (m_SortTmpComboBox.ThreadState == ThreadState.Unstarted
                        || m_SortTmpComboBox.ThreadState == ThreadState.WaitSleepJoin)
                    {
                        return;
                    }
                }
                SwitchComboBoxInfo = (SortComboBoxEnum)Enum.ToObject(typeof(SortComboBoxEnum),
                    this.SortTemBGMComboBox.SelectedIndex);
                m_SortTmpComboBox = new Thread(this.SortTmpComboBoxDropDown);
                m_SortTmpComboBox.Start();
            }
            catch
            {
            }
        }

        /// <summary>
        /// Template counterpart of SortComboBoxDropDown. It sorts a copy of the template list with
        /// CompareTmpBgmListItemInfo.
        /// </summary>
        private void SortTmpComboBoxDropDown()
        {
            try
            {
                BgmListItemCollection templist = bgmCollection;
                templist = TemplateBgmCollection;
                System.Collections.Generic.List<BgmListItem> tempBgmList = new System.Collections.Generic.List<BgmListItem>();

                for (int i = 0; i < templist.Count; i++)
                {
                    tempBgmList.Add(templist[i]);
                }
                tempBgmList.Sort(new Comparison<BgmListItem>(CompareTmpBgmListItemInfo));
                int IsgmCollectionClear = 0;
                foreach (BgmListItem item in tempBgmList)
                {
                    this.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.ApplicationIdle, (ThreadStart)delegate()
                    {
                        if (SortTemBGMComboBox.IsEnabled)
                            SortTemBGMComboBox.IsEnabled = false;
                        if (IsgmCollectionClear == 0)
                        {
                            try
                            {
                                TemplateBgmCollection.Clear();
                            }
                            catch
                            {
                            }
                            IsgmCollectionClear = 1;
                        }
                        TemplateBgmCollection.Add(item);
                        if (TemplateBgmCollection.Count >= tempBgmList.Count)
                            SortTemBGMComboBox.IsEnabled = true;
                    });
                }
            }
            catch
            {
            }
        }
        /// <summary>
        /// Comparison used by the folder sort, keyed by SwitchComboBoxInfo, with nulls first. By
        /// name, ties go to artist, then length, then album. By artist: name, length, album. By
        /// album: track number, then artist. By length: name, artist, album. FileName puts deeper
        /// paths first and then orders by path segments. An exception makes the pair compare equal.
        /// </summary>
        internal int CompareBgmListItemInfo(BgmListItem pre, BgmListItem behind)
        {
            int i = 0;
            try
            {
                if (pre == null)
                {
                    if (behind == null)
                        return 0;
                    else
                        return -1;
                }
                if (behind == null)
                {
                    return 1;
                }
                switch (this.SwitchComboBoxInfo)
                {
                    case SortComboBoxEnum.FileName:
                        char[] charPre = { '\\' };
                        String[] strPre = pre.FilePath.Split(charPre);
                        String[] strBehind = behind.FilePath.Split(charPre);
                        if (strPre.Count() - 1 == strBehind.Count() - 1)
                        {
                            return this.CompareFilePath(strPre, strBehind, 0);
                        }
                        else if (strPre.Count() - 1 > strBehind.Count() - 1)
                        {
                            return -1;
                        }
                        else
                        {
                            return 1;
                        }
                    case SortComboBoxEnum.MusicName:
                        if ((i = CompareMusicName(pre, behind)) == 0)
                        {
                            if ((i = CompareArtistName(pre, behind)) == 0)
                            {
                                if ((i = this.CompareMusicLength(pre, behind)) == 0)
                                {
                                    return CompareAlbumName(pre, behind);
                                }
                                else
                                {
                                    return i;
                                }
                            }
                            else
                            {
                                return i;
                            }
                        }
                        else
                        {
                            return i;
                        }
                    case SortComboBoxEnum.ArtistName:
                        if ((i = CompareArtistName(pre, behind)) == 0)
                        {
                            if ((i = CompareMusicName(pre, behind)) == 0)
                            {
                                if ((i = this.CompareMusicLength(pre, behind)) == 0)
                                {
                                    return CompareAlbumName(pre, behind);
                                }
                                else
                                {
                                    return i;
                                }
                            }
                            else
                            {
                                return i;
                            }
                        }
                        else
                        {
                            return i;
                        }
                    case SortComboBoxEnum.AlbumName:
                        if ((i = CompareAlbumName(pre, behind)) == 0)
                        {
                            if ((i = CompareAlbumNumber(pre, behind)) == 0)
                            {
                                return CompareArtistName(pre, behind);
                            }
                            else
                            {
                                return i;
                            }
                        }
                        else
                        {
                            return i;
                        }
                    case SortComboBoxEnum.MusicLength:
                        if ((i = CompareMusicLength(pre, behind)) == 0)
                        {
                            if ((i = CompareMusicName(pre, behind)) == 0)
                            {
                                if ((i = CompareArtistName(pre, behind)) == 0)
                                {
                                    return CompareAlbumName(pre, behind);
                                }
                                else
                                {
                                    return i;
                                }
                            }
                            else
                            {
                                return i;
                            }
                        }
                        else
                        {
                            return i;
                        }
                    default:
                        return 0;
                }
            }
            catch (System.Exception)
            {
                return 0;
            }
        }
        //模板背景音乐排序
        internal int CompareTmpBgmListItemInfo(BgmListItem pre, BgmListItem behind)
        {
            // Same ordering rules as CompareBgmListItemInfo, applied to the template list.
            int i = 0;
            try
            {
                if (pre == null)
                {
                    if (behind == null)
                        return 0;
                    else
                        return -1;
                }
                if (behind == null)
                {
                    return 1;
                }
                switch (this.SwitchComboBoxInfo)
                {
                    case SortComboBoxEnum.FileName:
                        char[] charPre = { '\\' };
                        String[] strPre = pre.FilePath.Split(charPre);
                        String[] strBehind = behind.FilePath.Split(charPre);
                        if (strPre.Count() - 1 == strBehind.Count() - 1)
                        {
                            return this.CompareFilePath(strPre, strBehind, 0);
                        }
                        else if (strPre.Count() - 1 > strBehind.Count() - 1)
                        {
                            return -1;
                        }
                        else
                        {
                            return 1;
                        }
                    case SortComboBoxEnum.MusicName:
                        if ((i = CompareMusicName(pre, behind)) == 0)
                        {
                            if ((i = CompareArtistName(pre, behind)) == 0)
                            {
                                if ((i = this.CompareMusicLength(pre, behind)) == 0)
                                {
                                    return CompareAlbumName(pre, behind);
                                }
                                else
                                {
                                    return i;
                                }
                            }
                            else
                            {
                                return i;
                            }
                        }
                        else
                        {
                            return i;
                        }
                    case SortComboBoxEnum.ArtistName:
                        if ((i = CompareArtistName(pre, behind)) == 0)
                        {
                            if ((i = CompareMusicName(pre, behind)) == 0)
                            {
                                if ((i = this.CompareMusicLength(pre, behind)) == 0)
                                {
                                    return CompareAlbumName(pre, behind);
                                }
                                else
                                {
                                    return i;
                                }
                            }
                            else
                            {
                                return i;
                            }
                        }
                        else
                        {
                            return i;
                        }
                    case SortComboBoxEnum.AlbumName:
                        if ((i = CompareAlbumName(pre, behind)) == 0)
                        {
                            if ((i = CompareAlbumNumber(pre, behind)) == 0)
                            {
                                return CompareArtistName(pre, behind);
                            }
                            else
                            {
                                return i;
                            }
                        }
                        else
                        {
                            return i;
                        }
                    case SortComboBoxEnum.MusicLength:
                        if ((i = CompareMusicLength(pre, behind)) == 0)
                        {
                            if ((i = CompareMusicName(pre, behind)) == 0)
                            {
                                if ((i = CompareArtistName(pre, behind)) == 0)
                                {
                                    return CompareAlbumName(pre, behind);
                                }
                                else
                                {
                                    return i;
                                }
                            }
                            else
                            {
                                return i;
                            }
                        }
                        else
                        {
                            return i;
                        }
                    default:
                        return 0;
                }
            }
            catch (System.Exception)
            {
                return 0;
            }
        }
        /// <summary>
        /// Orders paths for the folder loaders. Paths with more backslash-separated segments come
        /// first, and paths of equal depth are compared segment by segment with CompareFilePath.
        /// For example, C:\A\B\y.mp3 sorts before C:\A\x.mp3 because it has four segments against
        /// three. Non-string input or any exception compares equal.
        /// </summary>
        public class myCompare : IComparer
        {
            int IComparer.Compare(object x, object y)
            {
                try
                {
                    char[] chars = { '\\' };
                    string a = x as string;
                    string b = y as string;
                    String[] strPre = a.Split(chars);
                    String[] strBehind = b.Split(chars);
                    if (strPre.Count() - 1 == strBehind.Count() - 1)
                    {
                        return CompareFilePath(strPre, strBehind, 0);
                    }
                    else if (strPre.Count() - 1 > strBehind.Count() - 1)
                    {
                        return -1;
                    }
                    else
                    {
                        return 1;
                    }
                }
                catch (System.Exception)
                {
                    return 0;
                }
            }
            /// <summary>
            /// Recursive segment comparison for paths of equal depth, starting at position. Earlier
            /// segments compare as whole strings under the invariant culture, and the first
            /// difference decides. At the last segment only the part before the last dot is
            /// compared, so song.mp3 and song.wma are equal. A name without a dot becomes null,
            /// which sorts before any non-null name.
            /// </summary>
            internal int CompareFilePath(String[] aList, String[] bList, int position)
            {
                try
                {
                    if (position == aList.Count() - 1
                        || position == bList.Count() - 1)
                    {
                        int startIndex = aList[position].LastIndexOf(@"\");
                        int temEnd = aList[position].LastIndexOf(".");
                        String temStringOne = null;
                        String temStringTwo = null;
                        if (startIndex < temEnd)
                        {
                            temStringOne = aList[position].Substring(startIndex + 1, temEnd - startIndex - 1);
                        }
                        startIndex = bList[position].LastIndexOf(@"\");
                        temEnd = bList[position].LastIndexOf(".");
                        if (startIndex < temEnd)
                        {
                            temStringTwo = bList[position].Substring(startIndex + 1, temEnd - startIndex - 1);
                        }
                        return String.Compare(temStringOne, temStringTwo, StringComparison.InvariantCulture);
                    }
                    else
                    {
                        int i;
                        if ((i = String.Compare(aList[position], bList[position], StringComparison.InvariantCulture)) == 0)
                        {
                            return CompareFilePath(aList, bList, position + 1);
                        }
                        else
                        {
                            return i;
                        }
                    }
                }
                catch (System.Exception)
                {
                    return 0;
                }
            }
        }

        /// <summary>
        /// Instance version of myCompare.CompareFilePath with the same rules, used by the item and
        /// template comparers.
        /// </summary>
        internal int CompareFilePath(String[] aList, String[] bList, int position)
        {
            try
            {
                if (position == aList.Count() - 1
                    || position == bList.Count() - 1)
                {
                    int startIndex = aList[position].LastIndexOf(@"\");
                    int temEnd = aList[position].LastIndexOf(".");
                    String temStringOne = null;
                    String temStringTwo = null;
                    if (startIndex < temEnd)
                    {
                        temStringOne = aList[position].Substring(startIndex + 1, temEnd - startIndex - 1);
                    }
                    startIndex = bList[position].LastIndexOf(@"\");
                    temEnd = bList[position].LastIndexOf(".");
                    if (startIndex < temEnd)
                    {
                        temStringTwo = bList[position].Substring(startIndex + 1, temEnd - startIndex - 1);
                    }
                    return String.Compare(temStringOne, temStringTwo, StringComparison.InvariantCulture);
                }
                else
                {
                    int i;
                    if ((i = String.Compare(aList[position], bList[position], StringComparison.InvariantCulture)) == 0)
                    {
                        return CompareFilePath(aList, bList, position + 1);
                    }
                    else
                    {
                        return i;
                    }
                }
            }
            catch (System.Exception)
            {
                return 0;
            }
        }
        internal int CompareMusicName(BgmListItem pre, BgmListItem behind)
        {
            return String.Compare(pre.MusicName, behind.MusicName, StringComparison.InvariantCulture);
        }
        internal int CompareArtistName(BgmListItem pre, BgmListItem behind)
        {
            return String.Compare(pre.ArtistName, behind.ArtistName, StringComparison.InvariantCulture);
        }
        internal int CompareAlbumName(BgmListItem pre, BgmListItem behind)
        {
            return String.Compare(pre.AlbumName, behind.AlbumName, StringComparison.InvariantCulture);
        }
        /// <summary>
        /// Splits each item's MusicLength text on spaces, compares field 0 as an integer, and on a
        /// tie compares field 2. For example, fields "3", x, "05" sort before "3", x, "40". Too few
        /// fields, or a field that doesn't parse, makes the pair compare equal.
        /// </summary>
        internal int CompareMusicLength(BgmListItem pre, BgmListItem behind)
        {
            try
            {
                char[] split = { ' ' };
                String[] timePre = pre.MusicLength.Split(split, StringSplitOptions.RemoveEmptyEntries);
                String[] timeBehind = behind.MusicLength.Split(split, StringSplitOptions.RemoveEmptyEntries);
                if (int.Parse(timePre[0].Trim()) < int.Parse(timeBehind[0].Trim()))
                {
                    return -1;
                }
                else if (int.Parse(timePre[0].Trim())
                    == int.Parse(timeBehind[0].Trim()))
                {
                    if (int.Parse(timePre[2].Trim())
                        < int.Parse(timeBehind[2].Trim()))
                    {
                        return -1;
                    }
                    else if (int.Parse(timePre[2].Trim())
                        == int.Parse(timeBehind[2].Trim()))
                    {
                        return 0;
                    }
                    else
                    {
                        return 1;
                    }
                }
                else
                {
                    return 1;
                }
            }
            catch (System.Exception)
            {
                return 0;
            }
        }
        /// <summary>
        /// Compares track numbers by the sign of their difference, so an item with track -1 (no
        /// tag) sorts before track 1.
        /// </summary>
        internal int CompareAlbumNumber(BgmListItem pre, BgmListItem behind)
        {
            try
            {
                if ((pre.TrackNum - behind.TrackNum) > 0)
                {
                    return 1;
                }
                else if ((pre.TrackNum - behind.TrackNum) == 0)
                {
                    return 0;
                }
                else
                {
                    return -1;
                }
            }
            catch (System.Exception)
            {
                return 0;
            }
        }
        #endregion

        private void TabControl_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {

        }

        /// <summary>
        /// Called before the page is left. Leaving for Preview first commits the current track; if
        /// that fails, false is returned. On success, the project is marked changed when the track
        /// differs from the last commit, OldMusicPath is updated, and any existing timeline is
        /// destroyed.
        /// </summary>
        public bool OnLeaving(StateEnum nextState)
        {
            if (nextState == StateEnum.Preview)
            {
                bool IsSetCurSucceed = false;
                IsSetCurSucceed = SetCurrentMusicToProject();
                if (IsSetCurSucceed)
                {

                    if (CheckMusicChanged())
                    {
                        PbProjectMgr.SetProjectChanged(WindowHandleGetter.GetWindowHandle(Application.Current.MainWindow));
                    }
                    // Assigned after CheckMusicChanged, so the check compares against the previous
                    // commit.
                    OldMusicPath = PbProjectMgr.CurrentProject.AudioFile;
                    if (PbProjectMgr.CurrentProject != null)
                    {
                        if (PbProjectMgr.CurrentProject.TimelineObject != null)
                        {
                            PbSourceMgr.ClearOldCollection();
                            PbSourceMgr.StopAttachImage();
                            PbProjectMgr.DestroyTimeline();
                        }
                    }
                }
                else
                {
                    return false;
                }
                // Selections are cleared only after a successful commit for Preview.
                m_bIsSelectLastPlay = false;
                this.bgmListView.SelectedIndex = -1;
                this.TemplatebgmListView.SelectedIndex = -1;
            }
            // Returning to BGM keeps the lists. Any other destination interrupts the loader threads
            // and empties both collections.
            if (nextState != StateEnum.BGM)
            {
                //断开Port状态监听
                PortStateManager.GetPortStateManager().UnregisterWindow();
                // Detaching with new delegates removes the handlers OnEnter attached, so port
                // events no longer reach a page that isn't shown.
                PortStateManager.GetPortStateManager().PortStatusChanged -= new PortStatusChangedEventHandler(m_PortStateManager_PortStatusChanged);
                PortStateManager.GetPortStateManager().ShowDisconnectMessage -= new RoutedEventHandler(m_PortStateManager_ShowDisconnectMessage);
                SelectFolder.FolderChange -= new SelectFolderUserControl.FolderChangeDelegate(OnFolderChange);
                // ClearList interrupts the folder threads and empties the folder list, its helper
                // lists and the thumbnail cache before the template thread is interrupted.
                ClearList();
                if (this.m_loadTempalteBGMInfomation != null)
                {
                    m_loadTempalteBGMInfomation.Interrupt();
                }
                if (this.TemplateBgmCollection.Count != 0)
                {
                    try
                    {
                        this.TemplateBgmCollection.Clear();
                    }
                    catch
                    {
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// Keeps playback in step with the port connection. A disconnect stops the player. A
        /// reconnect after a disconnect reloads the current track and pauses it at once, leaving it
        /// ready but silent. Calls from other threads are re-posted asynchronously to the UI
        /// thread.
        /// </summary>
        private void m_PortStateManager_PortStatusChanged(object sender, PortStatusChangedEventArgs e)
        {
            if (this.Dispatcher.CheckAccess())
            {
                if (!e.IsConnect)
                {
                    this.isMissConnect = true;
                    this.musicplaybtn.Visibility = Visibility.Visible;
                    this.musicpausebtn.Visibility = Visibility.Hidden;
                    this.musicPlayer.Stop();
                }
                else
                {
                    // The track is reloaded only if the previous event was a disconnect and the
                    // file still exists. isMissConnect is cleared on every connect event.
                    if (this.isMissConnect
                        && File.Exists(m_CurrentPlayMusicPath))
                    {
                        InitalizeMusicInfomation();
                        this.musicPlayer.Play(m_CurrentPlayMusicPath);
                        this.musicplaybtn.Visibility = Visibility.Visible;
                        this.musicpausebtn.Visibility = Visibility.Hidden;
                        this.musicPlayer.Pause();
                    }
                    this.isMissConnect = false;
                }
                return;
            }
            this.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Send,
                new PortStatusChangedEventHandler(m_PortStateManager_PortStatusChanged), sender, e);
            return;
        }

        /// <summary>
        /// Switches to the UI thread before showing the disconnect information.
        /// </summary>
        private void m_PortStateManager_ShowDisconnectMessage(object sender, RoutedEventArgs e)
        {
            if (this.Dispatcher.CheckAccess())
            {
                PortStateManager.GetPortStateManager().ShowDisconnectInfo();
                return;
            }
            this.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Send,
                new RoutedEventHandler(m_PortStateManager_ShowDisconnectMessage), sender, e);
            return;
        }

        /// <summary>
        /// Reacts only to user moves. The progress handler stores each frame it writes in
        /// dSliderValue before setting Value, so its own updates compare equal here. A user move
        /// seeks, sets bIsSeek, and converts the frame to a time: frame 150 of 300 with a total of
        /// 200000 gives 150 × 200000 / 300 / 1000 = 100, shown as 01:40.
        /// </summary>
        private void musicslider_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            if (Math.Abs(this.musicslider.Value - dSliderValue) > 0.000001)
            {
                //表示从外到内
                if (this.musicPlayer != null)
                {
                    // The seek uses the slider value as a frame index, the same unit the progress
                    // handler writes.
                    this.musicPlayer.Seek((ulong)this.musicslider.Value);
                    bIsSeek = true;
                }

                ulong tempVal = (ulong)(this.musicslider.Value * m_ulTotalTimelength / m_ulTotleFrame / 1000d);
                ulong min = tempVal / 60;
                tempVal %= 60;
                this.playtime.Text = String.Format(CultureInfo.CurrentUICulture, "{0:00}:{1:00}", min, tempVal);
            }
        }
        /// <summary>
        /// Sets the slider range from 1 to the track's frame count and shows the total length. For
        /// example, 185000 divided by 1000 is 185, shown as 03:05.
        /// </summary>
        private void musicPlayer_OnMusicStartPlay(IPreviewEventArgs param)
        {
            // The minimum is 1, which matches the value set when playback starts.
            musicslider.Minimum = 1;
            musicslider.Maximum = param.TotalFrames;
            musicslider.Value = 1;
            ulong tempVal = param.TotalTimelength / 1000;
            ulong min = tempVal / 60;
            tempVal %= 60;
            m_ulTotalTimelength = param.TotalTimelength;
            this.BGMlength.Text = String.Format(CultureInfo.CurrentUICulture, "{0:00}:{1:00}", min, tempVal);
        }

        /// <summary>
        /// 音乐进度同步更新
        /// </summary>
        /// <param name="param"></param>
        private void musicPlayer_OnMusicPlay(IPreviewEventArgs param)
        {
            // Right after a user seek, one progress tick leaves the slider alone, so the thumb
            // stays where the user dropped it.
            if (bIsSeek)
            {
                bIsSeek = false;
            }
            else
            {
                dSliderValue = param.CurrentFrameIndex;
                //表示从内到外
                this.musicslider.Value = param.CurrentFrameIndex;
            }
            m_ulCurrentTimelength = param.CurrentFrameIndex;
            m_ulTotleFrame = param.TotalFrames;
            m_ulTotalTimelength = param.TotalTimelength;
            // Multiplies before dividing so integer division doesn't drop the fraction early.
            // Frame 450 of 900 with a total of 240000 gives 450 × 240000 / 900 = 120000, then 120,
            // shown as 02:00.
            ulong tempVal = (param.CurrentFrameIndex * param.TotalTimelength / param.TotalFrames) / 1000ul;

            ulong min = tempVal / 60;
            tempVal %= 60;
            this.playtime.Text = String.Format(CultureInfo.CurrentUICulture, "{0:00}:{1:00}", min, tempVal);
        }

        /// <summary>
        /// 手机连接时，设置窗体可以flick
        /// </summary>
        /// <param name="canFlick"></param>
        private void SetFlickable(bool canFlick)
        {
            if (OnSetFlickable != null)
            {
                OnSetFlickable(StateEnum.BGM, canFlick);
            }
        }

        private void FlickToTemplate(object sender, RoutedEventArgs e)
        {
            if (OnFlickTo != null)
            {
                OnFlickTo(StateEnum.Template);
            }
        }
        private void FlickToCreatMovie(object sender, RoutedEventArgs e)
        {
            if (OnFlickTo != null)
            {
                OnFlickTo(StateEnum.Preview);
            }
        }
        #region ILocation Members

        public FlickDirection Location
        {
            get
            {
                return _location;
            }
            set
            {
                _location = value;
            }
        }

        #endregion

        #region StateItem Members
        public void OnAnimationEnded(StateEnum oldState)
        {
        }
        /// <summary>
        /// Returns the title of the last template whose AudioFile equals the path, or an empty
        /// string. Callers use a non-empty result to tell template music from user music.
        /// </summary>
        private string GetTemplateBGMAudioTitle(string sAudioFile)
        {
            String sAudioTitle = String.Empty;
            TemplateAdvanceCollection temAdvanceCol = PbTemplateMgr.GetTemplateCollection();
            if (temAdvanceCol.Count != 0)
            {
                if (!String.IsNullOrEmpty(sAudioFile))
                {
                    foreach (TemplateAdvance tem in temAdvanceCol)
                    {
                        if (tem.AudioFile.Equals(sAudioFile))
                        {
                            sAudioTitle = tem.AudioTitle;
                        }
                    }
                }
            }
            return sAudioTitle;
        }
        /// <summary>
        /// Reacts to page transitions. Indexes become StateEnum values by adding 100, so index 0
        /// maps to the member whose value is 100. Arriving on this page decides which track becomes
        /// current (the project's audio, the template's audio, or the existing choice), and leaving
        /// it pauses or stops the player.
        /// </summary>
        public void OnStateChanged(int oldIndex, int newIndex)
        {
            StateEnum oldStateEnum = (StateEnum)(oldIndex + 100);
            StateEnum newStateEnum = (StateEnum)(newIndex + 100);

            switch (oldStateEnum)
            {
                case StateEnum.Template:
                    switch (newStateEnum)
                    {
                        case StateEnum.BGM:
                            // Template to BGM: the current template is fetched again and shown.
                            currentTemplate = PbTemplateMgr.GetCurrentTemplate();
                            ShowSelectedTemplateInfomation();
                            // After a movie has been created or a project loaded, the existing
                            // choice is kept when coming from Template.
                            if (m_bIsCreatedMovie)
                            {
                                break;
                            }
                            if (null != currentTemplate)
                            {
                                // The template's audio becomes the current track only when the
                                // user hasn't picked one on this page. The last-used area shows
                                // the template audio in either case.
                                if (!IstoBgm)
                                {
                                    m_CurrentPlayMusicPath = currentTemplate.AudioFile;
                                    m_CurrentPlayMusicTitle = currentTemplate.AudioTitle;
                                    m_CurrentPlayMusicArtistName = TemplateBGMArtistName;
                                    m_CurrentPlayMusicAlumbName = BGMDefultAlumbName;
                                }
                                showLastBGM.LastUsedMusicPath = currentTemplate.AudioFile;
                                InitalizeLastPlayArea(currentTemplate.AudioTitle,
                                     TemplateBGMArtistName, BGMDefultAlumbName,
                                     currentTemplate.AudioFile, PbResource.StringLoader.GlobalStringLoader.GetString("M_BGM_STR_11_1"));
                            }
                            break;
                        default:
                            if (musicPlayer != null)
                            {
                                musicplaybtn.Visibility = Visibility.Visible;
                                musicpausebtn.Visibility = Visibility.Hidden;
                                musicPlayer.Pause();
                            }
                            break;
                    }
                    break;
                case StateEnum.BGM:
                    // Marks the page as visited, so the default branch below replays the current
                    // track on a later return.
                    m_bIsBGM = true;
                    switch (newStateEnum)
                    {
                        case StateEnum.Template:
                            break;
                        default:
                            if (musicPlayer != null)
                            {
                                musicplaybtn.Visibility = Visibility.Visible;
                                musicpausebtn.Visibility = Visibility.Hidden;
                                musicPlayer.Pause();
                            }
                            break;
                    }
                    break;
                case StateEnum.Preview:
                    switch (newStateEnum)
                    {
                        case StateEnum.Template:
                        case StateEnum.BGM:
                            // Preview back to Template or BGM: the project's audio file wins if it
                            // still exists. Otherwise the template's audio becomes current and
                            // fills the last-used entry. InitalizeBGMInfomation then shows and
                            // plays the track.
                            currentTemplate = PbTemplateMgr.GetCurrentTemplate();
                            m_bIsCreatedMovie = true;
                            //判断输出后如更换了音乐，保存入工程文件的BGM
                            //继续判断是否 应打开这个音乐，还是打开模版提供的音乐
                            try
                            {
                                if (File.Exists(PbProjectMgr.CurrentProject.AudioFile))
                                {
                                    m_bIsCreatedMovie = true;
                                    m_CurrentPlayMusicPath = PbProjectMgr.CurrentProject.AudioFile;
                                    showLastBGM.LastUsedMusicPath = PbProjectMgr.CurrentProject.AudioFile;
                                    GetBGMInfomation(PbProjectMgr.CurrentProject.AudioFile);
                                }
                                else
                                {
                                    if (null != currentTemplate)
                                    {
                                        m_CurrentPlayMusicPath = currentTemplate.AudioFile;
                                        m_CurrentPlayMusicTitle = currentTemplate.AudioTitle;
                                        m_CurrentPlayMusicArtistName = TemplateBGMArtistName;
                                        m_CurrentPlayMusicAlumbName = BGMDefultAlumbName;
                                        showLastBGM.LastUsedMusicPath = currentTemplate.AudioFile;
                                        showLastBGM.LastUsedMusicName = currentTemplate.AudioTitle;
                                        showLastBGM.LastUsedArtistName = TemplateBGMArtistName;
                                        showLastBGM.LastUsedAlumbName = BGMDefultAlumbName;
                                    }
                                }
                            }
                            catch (System.Exception)
                            {
                            }
                            InitalizeBGMInfomation();
                            break;
                        // Preview to Material picks the track the same way but only updates the
                        // displays, without playing.
                        case StateEnum.Material:
                            currentTemplate = PbTemplateMgr.GetCurrentTemplate();
                            m_bIsCreatedMovie = true;
                            //判断输出后如更换了音乐，保存入工程文件的BGM
                            //继续判断是否 应打开这个音乐，还是打开模版提供的音乐
                            try
                            {
                                if (File.Exists(PbProjectMgr.CurrentProject.AudioFile))
                                {
                                    m_bIsCreatedMovie = true;
                                    m_CurrentPlayMusicPath = PbProjectMgr.CurrentProject.AudioFile;
                                    showLastBGM.LastUsedMusicPath = PbProjectMgr.CurrentProject.AudioFile;
                                    GetBGMInfomation(PbProjectMgr.CurrentProject.AudioFile);
                                }
                                else
                                {
                                    if (null != currentTemplate)
                                    {
                                        m_CurrentPlayMusicPath = currentTemplate.AudioFile;
                                        m_CurrentPlayMusicTitle = currentTemplate.AudioTitle;
                                        m_CurrentPlayMusicArtistName = TemplateBGMArtistName;
                                        m_CurrentPlayMusicAlumbName = BGMDefultAlumbName;
                                        showLastBGM.LastUsedMusicPath = currentTemplate.AudioFile;
                                        showLastBGM.LastUsedMusicName = currentTemplate.AudioTitle;
                                        showLastBGM.LastUsedArtistName = TemplateBGMArtistName;
                                        showLastBGM.LastUsedAlumbName = BGMDefultAlumbName;
                                    }
                                }
                            }
                            catch (System.Exception)
                            {
                            }
                            if (File.Exists(m_CurrentPlayMusicPath))
                            {
                                ShowSelectedTemplateInfomation();
                                InitalizeLastPlayArea(showLastBGM.LastUsedMusicName,
                                    showLastBGM.LastUsedArtistName, showLastBGM.LastUsedAlumbName,
                                    m_CurrentPlayMusicPath, PbResource.StringLoader.GlobalStringLoader.GetString("M_BGM_STR_11"));
                            }
                            break;
                        // Any other target reached from Preview stops playback rather than pausing
                        // it.
                        default:
                            if (musicPlayer != null)
                            {
                                musicplaybtn.Visibility = Visibility.Visible;
                                musicpausebtn.Visibility = Visibility.Hidden;
                                musicPlayer.Stop();
                            }
                            break;
                    }
                    break;
                case StateEnum.Material:
                    switch (newStateEnum)
                    {
                        case StateEnum.Template:
                            // Posted at SystemIdle, so playback starts after the transition's own
                            // work has run.
                            this.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.SystemIdle, (ThreadStart)delegate()
                            {
                                PlayDefultMusic();
                            });
                            break;
                    }
                    break;
                case StateEnum.None:
                    switch (newStateEnum)
                    {
                        // Entering this page right after a project loads: the missing-audio flag
                        // is cleared and the track is chosen the same way as after Preview.
                        case StateEnum.BGM:
                            PbProjectMgr.IsLoadProjectMissAudio = false;
                            currentTemplate = PbTemplateMgr.GetCurrentTemplate();
                            m_bIsCreatedMovie = true;
                            try
                            {
                                if (File.Exists(PbProjectMgr.CurrentProject.AudioFile))
                                {
                                    m_bIsCreatedMovie = true;
                                    m_CurrentPlayMusicPath = PbProjectMgr.CurrentProject.AudioFile;
                                    showLastBGM.LastUsedMusicPath = PbProjectMgr.CurrentProject.AudioFile;
                                    GetBGMInfomation(PbProjectMgr.CurrentProject.AudioFile);
                                }
                                else
                                {
                                    if (null != currentTemplate)
                                    {
                                        m_CurrentPlayMusicPath = currentTemplate.AudioFile;
                                        m_CurrentPlayMusicTitle = currentTemplate.AudioTitle;
                                        m_CurrentPlayMusicArtistName = TemplateBGMArtistName;
                                        m_CurrentPlayMusicAlumbName = BGMDefultAlumbName;
                                        showLastBGM.LastUsedMusicPath = currentTemplate.AudioFile;
                                        showLastBGM.LastUsedMusicName = currentTemplate.AudioTitle;
                                        showLastBGM.LastUsedArtistName = TemplateBGMArtistName;
                                        showLastBGM.LastUsedAlumbName = BGMDefultAlumbName;
                                    }
                                }
                            }
                            catch (System.Exception)
                            {
                            }
                            InitalizeBGMInfomation();
                            break;
                    }
                    break;
                default:
                    switch (newStateEnum)
                    {
                        case StateEnum.Template:
                        case StateEnum.BGM:
                            // Replays only when the page has been left before and a player exists.
                            if (m_bIsBGM && musicPlayer != null)
                            {
                                GetBGMInfomation(this.m_CurrentPlayMusicPath);
                                InitalizeMusicInfomation();
                                musicPlayer.Play(this.m_CurrentPlayMusicPath);
                                musicplaybtn.Visibility = Visibility.Hidden;
                                musicpausebtn.Visibility = Visibility.Visible;
                            }
                            break;
                    }
                    break;
            }
        }
        /// <summary>
        /// Shows the template and last-used areas and starts playing the current track when its
        /// file exists. Exceptions are swallowed.
        /// </summary>
        private void InitalizeBGMInfomation()
        {
            try
            {
                if (File.Exists(this.m_CurrentPlayMusicPath))
                {
                    ShowSelectedTemplateInfomation();
                    InitalizeLastPlayArea(showLastBGM.LastUsedMusicName,
                        showLastBGM.LastUsedArtistName, showLastBGM.LastUsedAlumbName,
                        m_CurrentPlayMusicPath, PbResource.StringLoader.GlobalStringLoader.GetString("M_BGM_STR_11"));
                    if (musicPlayer != null)
                    {
                        musicplaybtn.Visibility = Visibility.Hidden;
                        musicpausebtn.Visibility = Visibility.Visible;
                        this.InitalizeMusicInfomation();
                        musicPlayer.Play(this.m_CurrentPlayMusicPath);
                    }
                }
            }
            catch (System.Exception)
            {
            }
        }

        /// <summary>
        /// Fills the current-track and last-used fields for a path. If a template's AudioFile
        /// equals the path and a template is current, the template's title with the default artist
        /// and album are used; otherwise tag data is read. When there are no templates at all,
        /// nothing is filled. When several templates share the file, the last one wins.
        /// </summary>
        private void GetBGMInfomation(string sBGMPath)
        {
            try
            {
                if (File.Exists(sBGMPath))
                {
                    bool istemplate = false;
                    TemplateAdvanceCollection temAdvanceCol = PbTemplateMgr.GetTemplateCollection();
                    if (temAdvanceCol.Count != 0)
                    {
                        foreach (TemplateAdvance tem in temAdvanceCol)
                        {
                            if (tem.AudioFile.Equals(sBGMPath))
                            {
                                if (null != currentTemplate)
                                {
                                    istemplate = true;
                                    m_CurrentPlayMusicPath = tem.AudioFile;
                                    m_CurrentPlayMusicTitle = tem.AudioTitle;
                                    m_CurrentPlayMusicArtistName = TemplateBGMArtistName;
                                    m_CurrentPlayMusicAlumbName = BGMDefultAlumbName;
                                    showLastBGM.LastUsedMusicPath = tem.AudioFile;
                                    showLastBGM.LastUsedMusicName = tem.AudioTitle;
                                    showLastBGM.LastUsedArtistName = TemplateBGMArtistName;
                                    showLastBGM.LastUsedAlumbName = BGMDefultAlumbName;
                                }
                            }
                        }
                        if (!istemplate)
                        {
                            GetFolderBGMInfomation(sBGMPath);
                        }
                    }
                }
            }
            catch (System.Exception)
            {
            }
        }
        /// <summary>
        /// Fills the current-track fields from the file's tags. It uses the default artist when
        /// none is tagged and the file name without extension when there is no title. An empty
        /// album tag keeps the previous album.
        /// </summary>
        private void GetCurrentUsedAudioInfomation(string sFilePath)
        {
            IMusicInfo musicInfo = PbFacadeManager.CreateHelperFacde().GetMusicInfo(sFilePath);
            if (!String.IsNullOrEmpty(musicInfo.AlbumName))
            {
                m_CurrentPlayMusicAlumbName = musicInfo.AlbumName;
            }
            if (String.IsNullOrEmpty(musicInfo.Artist))
            {
                m_CurrentPlayMusicArtistName = PbResource.StringLoader.GlobalStringLoader.GetString("M_BGM_STR_13_1");
            }
            else
            {
                m_CurrentPlayMusicArtistName = musicInfo.Artist;
            }
            if (!String.IsNullOrEmpty(musicInfo.Title))
            {
                m_CurrentPlayMusicTitle = musicInfo.Title;
            }
            else
            {
                m_CurrentPlayMusicTitle = Path.GetFileNameWithoutExtension(sFilePath);
            }
        }
        /// <summary>
        /// Like GetCurrentUsedAudioInfomation, but it also updates the last-used entry and the
        /// current path, and it copies the album even when it is empty.
        /// </summary>
        private void GetFolderBGMInfomation(string sFilePath)
        {
            try
            {
                if (File.Exists(sFilePath))
                {
                    m_CurrentPlayMusicPath = sFilePath;
                    showLastBGM.LastUsedMusicPath = sFilePath;
                    IMusicInfo musicInfo = PbFacadeManager.CreateHelperFacde().GetMusicInfo(sFilePath);
                    showLastBGM.LastUsedAlumbName = musicInfo.AlbumName;
                    m_CurrentPlayMusicAlumbName = musicInfo.AlbumName;
                    if (String.IsNullOrEmpty(musicInfo.Artist))
                    {
                        showLastBGM.LastUsedArtistName = PbResource.StringLoader.GlobalStringLoader.GetString("M_BGM_STR_13_1");
                        m_CurrentPlayMusicArtistName = PbResource.StringLoader.GlobalStringLoader.GetString("M_BGM_STR_13_1");
                    }
                    else
                    {
                        showLastBGM.LastUsedArtistName = musicInfo.Artist;
                        m_CurrentPlayMusicArtistName = musicInfo.Artist;
                    }
                    if (!String.IsNullOrEmpty(musicInfo.Title))
                    {
                        showLastBGM.LastUsedMusicName = musicInfo.Title;
                        m_CurrentPlayMusicTitle = musicInfo.Title;
                    }
                    else
                    {
                        showLastBGM.LastUsedMusicName = Path.GetFileNameWithoutExtension(sFilePath);
                        m_CurrentPlayMusicTitle = Path.GetFileNameWithoutExtension(sFilePath);
                    }
                }
            }
            catch (System.Exception)
            {
            }
        }

        private void OnTouchDownBgmListView(object sender, TouchEventArgs e)
        {
            m_TouchDownPoint = e.GetTouchPoint(this);

        }
        private void OnTouchLeaveBgmListView(object sender, TouchEventArgs e)
        {
            e.Handled = true;
        }

        private void OnTouchMoveBgmListView(object sender, TouchEventArgs e)
        {
            e.Handled = true;
        }

        /// <summary>
        /// Marks the touch as handled when the two X positions are equal or differ by more than
        /// 0.000001.
        /// </summary>
        private void OnTouchUpBgmListView(object sender, TouchEventArgs e)
        {
            m_TouchUpPoint = e.GetTouchPoint(this);
            if (m_TouchUpPoint.Position.X == m_TouchDownPoint.Position.X
                || Math.Abs(m_TouchUpPoint.Position.X - m_TouchDownPoint.Position.X) > 0.000001)
            {
                e.Handled = true;
            }
        }

        /// <summary>
        /// Shows the current template's picture, name and description. Each value is overwritten
        /// only when the new one is present, so a missing value keeps the previous template's
        /// value.
        /// </summary>
        private void ShowSelectedTemplateInfomation()
        {
            if (this.showTemplate != null)
            {
                if (null != currentTemplate)
                {
                    selectedtemplate.DataContext = showTemplate;
                    if (!string.IsNullOrEmpty(currentTemplate.PictureFile)
                        && File.Exists(currentTemplate.PictureFile))
                    {
                        this.showTemplate.TemplateImageSource = new BitmapImage(new Uri(currentTemplate.PictureFile));
                    }
                    if (!string.IsNullOrEmpty(currentTemplate.Name))
                    {
                        this.showTemplate.TemplateName = currentTemplate.Name;
                    }
                    if (!string.IsNullOrEmpty(currentTemplate.Description))
                    {
                        this.showTemplate.TemplateDescription = currentTemplate.Description;
                    }
                }
            }
        }
        /// <summary>
        /// Formats the file name without its extension into a resource format string. An empty path
        /// gives an empty string.
        /// </summary>
        private string GetFileName(string sFilePath)
        {
            String sResult = String.Empty;
            if (!String.IsNullOrEmpty(sFilePath))
            {
                sResult = System.IO.Path.GetFileNameWithoutExtension(sFilePath);
                sResult = String.Format(System.Globalization.CultureInfo.CurrentUICulture,
                    PbResource.StringLoader.GlobalStringLoader.GetString("M_BGM_STR_8"), sResult);
            }
            return sResult;
        }

        /// <summary>
        /// Fills the title, artist and album labels from the current-track fields. The title falls
        /// back to the formatted file name, the artist to the template artist, and the album to the
        /// default album.
        /// </summary>
        private void InitalizeMusicInfomation()
        {
            if (!string.IsNullOrEmpty(m_CurrentPlayMusicTitle))
            {
                this.musictitle.Text = String.Format(System.Globalization.CultureInfo.CurrentUICulture,
                        PbResource.StringLoader.GlobalStringLoader.GetString("M_BGM_STR_4_3"), m_CurrentPlayMusicTitle);
            }
            else
            {
                this.musictitle.Text = GetFileName(m_CurrentPlayMusicPath);
            }
            if (!string.IsNullOrEmpty(m_CurrentPlayMusicArtistName))
            {
                this.artistname.Text = String.Format(System.Globalization.CultureInfo.CurrentUICulture,
                        PbResource.StringLoader.GlobalStringLoader.GetString("M_BGM_STR_5_5"), m_CurrentPlayMusicArtistName);
            }
            else
            {
                this.artistname.Text = String.Format(System.Globalization.CultureInfo.CurrentUICulture,
                        PbResource.StringLoader.GlobalStringLoader.GetString("M_BGM_STR_5_5"), TemplateBGMArtistName);
            }
            if (!string.IsNullOrEmpty(m_CurrentPlayMusicAlumbName))
            {
                this.albumname.Text = String.Format(System.Globalization.CultureInfo.CurrentUICulture,
                        PbResource.StringLoader.GlobalStringLoader.GetString("M_BGM_STR_10_2"), m_CurrentPlayMusicAlumbName);
            }
            else
            {
                this.albumname.Text = String.Format(System.Globalization.CultureInfo.CurrentUICulture,
                        PbResource.StringLoader.GlobalStringLoader.GetString("M_BGM_STR_10_2"), BGMDefultAlumbName);
            }
        }
        /// <summary>
        /// Updates the last-used entry. An empty title, artist or album keeps the previous value,
        /// the mode is always written, and a non-empty path also sets the length from the file's
        /// Duration property.
        /// </summary>
        private void InitalizeLastPlayArea(string sMusicTitle, string sArtistName,
            string sAlbumName, string sMusicPath, string sMusicMode)
        {
            if (!string.IsNullOrEmpty(sMusicTitle))
            {
                showLastBGM.LastUsedMusicName = sMusicTitle;
            }
            if (!string.IsNullOrEmpty(sArtistName))
            {
                showLastBGM.LastUsedArtistName = sArtistName;
            }
            if (!string.IsNullOrEmpty(sAlbumName))
            {
                showLastBGM.LastUsedAlumbName = sAlbumName;
            }
            showLastBGM.LastUsedMusicMode = sMusicMode;
            if (!string.IsNullOrEmpty(sMusicPath))
            {
                CMusicInfo proInfo = new CMusicInfo(sMusicPath);
                showLastBGM.LastUsedMusicPath = sMusicPath;
                showLastBGM.Length = TimeStringConverter.HHMMSSToMsec(proInfo.GetProperty(MusicInfoPropertyID.Duration).ToString());
            }
        }
        /// <summary>
        /// Prepares the page each time it is entered. When returning to a project, earlier choices
        /// and remembered rows are reset. It then loads the folder and template lists on worker
        /// threads, restores any remembered row, and starts listening to port changes. OnLeaving
        /// detaches those handlers again unless the next state is BGM.
        /// </summary>
        public void OnEnter(StateEnum oldState)
        {
            //解决修改模板后背景音乐还是以前状态的bug
            if (PbMaterialMgr.m_IsBackToProject)
            {
                PbMaterialMgr.m_IsBackToProject = false;
                m_bIsCreatedMovie = false;
                IstoBgm = false;
                m_FolderTabSelectedIndex = -1;
                m_TemplateTabSelectedIndex = -1;
                bgmListView.SelectedIndex = -1;
                TemplatebgmListView.SelectedIndex = -1;
            }

            m_bIsSelectLastPlay = false;
            PbCore.SimpleLog.LogNormal("OnEnter");
            this.creatmoviebtn.Focus();
            // The description tooltip is removed when no trimming is applied, since the full text
            // is then already visible. The page may not have been laid out yet, so the button's
            // template is applied first.
            selectedtemplate.ApplyTemplate();
            TextBlock template_textblock = selectedtemplate.Template.FindName("templatedescription", selectedtemplate) as TextBlock;
            if (template_textblock.TextTrimming == TextTrimming.None)
            {
                template_textblock.ToolTip = null;
            }
            if (null != OnSetMainFrameBackground)
            {
                OnSetMainFrameBackground(PbTemplateMgr.GetCurrentTemplate().MovieFile);
            }
            // Attached here and detached in OnLeaving, so the folder picker reloads the list only
            // while the page is active.
            SelectFolder.FolderChange += this.OnFolderChange;
            ((FrameworkElement)SelectFolder.SelectButton).DataContext = string.Format(System.Globalization.CultureInfo.CurrentUICulture,
                PbResource.StringLoader.GlobalStringLoader.GetString("M_BGM_STR_7_2"), "My Music");
            // Uses the saved folder first, and otherwise the user's My Music folder.
            if (!String.IsNullOrEmpty(PBEnvironment.BgmHistoryFilePath))
            {
                SelectFolder.StrPath = PBEnvironment.BgmHistoryFilePath;
            }
            else
            {
                SelectFolder.StrPath = System.Environment.GetFolderPath(Environment.SpecialFolder.MyMusic);
            }
            this.GetDefultForderBGM();
            if (-1 < m_FolderTabSelectedIndex)
            {
                this.bgmListView.SelectedIndex = m_FolderTabSelectedIndex;
            }
            // The template list loads on its own thread, which OnLeaving interrupts when the page
            // is left.
            m_loadTempalteBGMInfomation = new Thread(this.LoadTemplateBGM);
            m_loadTempalteBGMInfomation.Start();
            if (-1 < m_TemplateTabSelectedIndex)
            {
                this.TemplatebgmListView.SelectedIndex = m_TemplateTabSelectedIndex;
            }

            //准备Port状态监听
            PortStateManager.GetPortStateManager().RegisterWindow(Application.Current.MainWindow);
            PortStateManager.GetPortStateManager().PortStatusChanged += new PortStatusChangedEventHandler(m_PortStateManager_PortStatusChanged);
            PortStateManager.GetPortStateManager().ShowDisconnectMessage += new RoutedEventHandler(m_PortStateManager_ShowDisconnectMessage);
        }

        //保存背景音乐时，当音乐没有播放时开始播放
        private void PlayDefultMusic()
        {
            try
            {
                // Falls back to the current template's audio when the chosen file is gone or the
                // user is returning to a project, then refreshes the labels and plays.
                if (!File.Exists(m_CurrentPlayMusicPath)
                    || PbCore.PbMaterialMgr.m_IsBackToProject)
                {
                    if (PbTemplateMgr.GetCurrentTemplate() != null)
                    {
                        m_CurrentPlayMusicPath = PbTemplateMgr.GetCurrentTemplate().AudioFile;
                        m_CurrentPlayMusicTitle = PbTemplateMgr.GetCurrentTemplate().AudioTitle;
                        m_CurrentPlayMusicArtistName = TemplateBGMArtistName;
                        m_CurrentPlayMusicAlumbName = BGMDefultAlumbName;
                    }
                }
                if (musicPlayer != null)
                {
                    this.InitalizeMusicInfomation();
                    musicPlayer.Play(this.m_CurrentPlayMusicPath);
                    musicplaybtn.Visibility = Visibility.Hidden;
                    musicpausebtn.Visibility = Visibility.Visible;
                }
            }
            catch (System.Exception)
            {
            }
        }

        public void OnLeave(StateEnum newState)
        {
        }
        #endregion

        #region MusicPlayControl Methods
        /// <summary>
        /// Marks touch down on the slider as handled so it doesn't reach the parent. The later
        /// touch events are left unhandled.
        /// </summary>
        private void musicslider_TouchDown(object sender, TouchEventArgs e)
        {
            e.Handled = true;
        }

        private void musicslider_TouchLeave(object sender, TouchEventArgs e)
        {
            e.Handled = false;
        }

        private void musicslider_TouchMove(object sender, TouchEventArgs e)
        {
            e.Handled = false;
        }

        private void musicslider_TouchUp(object sender, TouchEventArgs e)
        {
            e.Handled = false;
        }

        /// <summary>
        /// Resumes playback with MusicPlay and moves focus to the pause button, which is now the
        /// visible one.
        /// </summary>
        private void OnMusicPlayButton_Click(object sender, RoutedEventArgs e)
        {
            musicplaybtn.Visibility = Visibility.Hidden;
            musicpausebtn.Visibility = Visibility.Visible;
            if (musicPlayer != null)
            {
                musicplaybtn.Visibility = Visibility.Hidden;
                musicpausebtn.Visibility = Visibility.Visible;
                musicPlayer.MusicPlay();
                musicpausebtn.Focus();
            }
        }

        private void OnMusicPauseButton_Click(object sender, RoutedEventArgs e)
        {
            musicpausebtn.Visibility = Visibility.Hidden;
            musicplaybtn.Visibility = Visibility.Visible;
            if (musicPlayer != null)
            {
                musicplaybtn.Visibility = Visibility.Visible;
                musicpausebtn.Visibility = Visibility.Hidden;
                musicPlayer.Pause();
                musicplaybtn.Focus();
            }
        }

        private void OnMusicPlayKeyDown(object sender, KeyEventArgs e)
        {

        }

        /// <summary>
        /// Ctrl+P, F6, Return and Space toggle playback. The visible button shows whether music is
        /// playing, and focus moves to the button that becomes visible.
        /// </summary>
        protected override void OnKeyDown(KeyEventArgs e)
        {
            if ((Keyboard.Modifiers == ModifierKeys.Control
                && e.Key == Key.P)
                || e.Key == Key.F6 || e.Key == Key.Return || e.Key == Key.Space)
            {
                if (!this.musicplaybtn.IsVisible
                    && this.musicpausebtn.IsVisible)
                {
                    musicpausebtn.Visibility = Visibility.Hidden;
                    musicplaybtn.Visibility = Visibility.Visible;
                    if (musicPlayer != null)
                    {
                        musicPlayer.Pause();
                        this.musicplaybtn.Focus();
                    }
                }
                else if (this.musicplaybtn.IsVisible
                    && !this.musicpausebtn.IsVisible)
                {
                    if (musicPlayer != null)
                    {
                        musicplaybtn.Visibility = Visibility.Hidden;
                        musicpausebtn.Visibility = Visibility.Visible;
                        musicPlayer.MusicPlay();
                        musicpausebtn.Focus();
                    }
                }
            }
        }
        #endregion
        /// <summary>
        /// Forwards preview key presses from the lists so the play keys work there too.
        /// </summary>
        void On_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            this.OnKeyDown(e);
        }
        void On_TemplatePreviewKeyDown(object sender, KeyEventArgs e)
        {
            this.OnKeyDown(e);
        }

        /// <summary>
        /// Plays or pauses on request from outside. Other commands are ignored, and true is
        /// returned in every case.
        /// </summary>
        public bool HandleCommand(UIInterCmdArgs args)
        {
            switch (args.CmdType)
            {
                case CommandType.SetPlayBGM:
                    if (musicPlayer != null)
                    {
                        musicplaybtn.Visibility = Visibility.Hidden;
                        musicpausebtn.Visibility = Visibility.Visible;
                        musicPlayer.MusicPlay();
                    }
                    break;
                case CommandType.SetPauseBGM:
                    if (musicPlayer != null)
                    {
                        musicplaybtn.Visibility = Visibility.Visible;
                        musicpausebtn.Visibility = Visibility.Hidden;
                        musicPlayer.Pause();
                    }
                    break;
                default:
                    break;
            }
            return true;
        }

        #region UIInterCmd Members

        /// <summary>
        /// Explicit accessors store handlers in RaiseCommandInternal, which RaiseCommand invokes.
        /// </summary>
        public event RaiseCommandDelegate RaiseCommandEvent
        {
            add
            {
                RaiseCommandInternal += value;
            }
            remove
            {
                RaiseCommandInternal -= value;
            }
        }

        /// <summary>
        /// Nothing is raised for null args or when no handler is attached.
        /// </summary>
        private void RaiseCommand(UIInterCmdArgs args)
        {
            if (RaiseCommandInternal != null && args != null)
            {
                RaiseCommandInternal(args);
            }
            return;
        }

        #endregion

        #region IGuidance Members

        public HTMLHelpContextID HelpID
        {
            get
            {
                return _helpID;
            }
            set
            {
                _helpID = value;
            }
        }

        #endregion

        /// <summary>
        /// Press on a last-used list item. It remembers the item and whether it was selected, plays
        /// the matching press storyboard while the pointer is over the item's content border, then
        /// plays the last-used track. Every return inside the try leaves the whole method, so
        /// playback and the double-click check run only after the storyboard step finishes or
        /// throws.
        /// </summary>
        private void OnPreviewMouseLeftButtonDownLvi(object sender, RoutedEventArgs e)
        {
            try
            {
                ListViewItem lvi = sender as ListViewItem;
                if (lvi == null)
                {
                    return;
                }
                this.sourceLvi = sender;
                System.Windows.Media.Animation.Storyboard sb = null;
                if (!lvi.IsSelected)
                {
                    this.setButtonUpLvi = BGMStatePage.SetButtonUpLvi.NormalItem;
                    sb = (sender as ListViewItem).Template.Resources["StoryboardOnMouseDownNormalItem"] as Storyboard;
                }
                else
                {
                    this.setButtonUpLvi = BGMStatePage.SetButtonUpLvi.SelectedItem;
                    sb = (sender as ListViewItem).Template.Resources["StoryboardOnMouseDownSelectedItem"] as Storyboard;
                }
                if (sb == null)
                {
                    return;
                }
                Border b = VisualTreeUtilities.FindNodeByNameFromVisualTree(
                    (sender as ListViewItem), "contentBorder") as Border;
                if (!b.IsMouseOver && !b.IsStylusOver)
                {
                    return;
                }
                Grid g = VisualTreeUtilities.FindNodeByNameFromVisualTree((sender as ListViewItem), "rootGrid") as Grid;
                if (g != null)
                    g.BeginStoryboard(sb);
            }
            catch (Exception)
            {
            }
            // A missing last-used file is reported and nothing is played.
            if (!File.Exists(showLastBGM.LastUsedMusicPath))
            {
                PbMessageBox.ShowBackMusicMissing(
                    (Application.Current.MainWindow as IMessageBoxParent));
                return;
            }
            m_FolderTabSelectedIndex = -1;
            m_TemplateTabSelectedIndex = -1;
            bgmListView.SelectedIndex = -1;
            TemplatebgmListView.SelectedIndex = -1;
            m_bIsSelectLastPlay = true;
            m_CurrentPlayMusicPath = showLastBGM.LastUsedMusicPath;
            GetBGMInfomation(showLastBGM.LastUsedMusicPath);
            if (musicPlayer != null)
            {
                Cursor = Cursors.Wait;
                InitalizeMusicInfomation();
                musicPlayer.Play(showLastBGM.LastUsedMusicPath);
                musicplaybtn.Visibility = Visibility.Hidden;
                musicpausebtn.Visibility = Visibility.Visible;
                Cursor = Cursors.Arrow;
            }
            // Double-click detection for the list item is delegated to WpfUtilities.
            WpfUtilities.CheckIsDoubleClickedItem(sender, e);
        }

        #region IWindow Members

        public OptionWindow OwnerWindow
        {
            get
            {
                return _ownerWindow;
            }
            set
            {
                _ownerWindow = value;
            }
        }

        #endregion
        /// <summary>
        /// Release on a list item. A release within MIN_INTERVAL of the previous accepted one is
        /// ignored. Otherwise, if it is the same item that was pressed and the pointer is still
        /// over its content border, the release storyboard for the press state plays and the item
        /// is selected.
        /// </summary>
        private void OnPreviewMouseLeftButtonUpLvi(object sender, RoutedEventArgs e)
        {
            try
            {
                MouseButtonEventArgs mbe = e as MouseButtonEventArgs;
                TouchEventArgs tue = e as TouchEventArgs;
                if (firstTouchId != -1)
                {
                    firstTouchId = -1;
                }
                if (mbe != null)
                {
                    // Timestamps are in milliseconds, so two releases 60 apart give 60 < 100 and
                    // the second one is dropped.
                    if (mbe.Timestamp - this._baseEventStamp < MIN_INTERVAL)
                    {
                        return;
                    }
                    this._baseEventStamp = mbe.Timestamp;
                }
                else if (tue != null)
                {

                    if (tue.Timestamp - this._baseEventStamp < MIN_INTERVAL)
                    {
                        return;
                    }
                    this._baseEventStamp = tue.Timestamp;
                }
                if (this.sourceLvi == sender)
                {
                    ListViewItem lvi = sender as ListViewItem;
                    if (lvi != null)
                    {
                        Border b = VisualTreeUtilities.FindNodeByNameFromVisualTree(
                            (sender as ListViewItem), "contentBorder") as Border;
                        if (!b.IsMouseOver && !b.IsStylusOver)
                        {
                            return;
                        }
                        System.Windows.Media.Animation.Storyboard sb = null;
                        // Both branches pick the storyboard the same way, from the state recorded
                        // at press time.
                        if (lvi.IsSelected)
                        {
                            if (this.setButtonUpLvi == BGMStatePage.SetButtonUpLvi.NormalItem)
                            {
                                sb = ((ListViewItem)sender).Template.Resources["StoryboardOnMouseUpNormalItem"] as Storyboard;
                            }
                            else
                            {
                                sb = ((ListViewItem)sender).Template.Resources["StoryboardOnMouseUpSelectedItem"] as Storyboard;
                            }
                        }
                        else
                        {
                            if (this.setButtonUpLvi == BGMStatePage.SetButtonUpLvi.NormalItem)
                            {
                                sb = ((ListViewItem)sender).Template.Resources["StoryboardOnMouseUpNormalItem"] as Storyboard;
                            }
                            else
                            {
                                sb = ((ListViewItem)sender).Template.Resources["StoryboardOnMouseUpSelectedItem"] as Storyboard;
                            }
                        }
                        if (sb != null)
                        {
                            Grid g = VisualTreeUtilities.FindNodeByNameFromVisualTree(
                                (sender as ListViewItem), "rootGrid") as Grid;
                            if (g != null)
                                g.BeginStoryboard(sb);
                            (sender as ListViewItem).IsSelected = true;
                        }
                    }
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Touch down on a last-used item. A double tap flicks to Preview when the last-used file
        /// exists, while a single tap makes the last-used track current and plays it. The event is
        /// always marked handled.
        /// </summary>
        private void OnPreviewTouchDownLvi(object sender, RoutedEventArgs e)
        {
            try
            {
                if (WpfUtilities.CheckIsTouchDoubleClickedItem(sender, e))
                {
                    // A double tap continues to Preview only when the last-used file still exists.
                    if (this.lastbgmCollection.Count != 0
                        && File.Exists(this.lastbgmCollection[0].LastUsedMusicPath))
                    {
                        if (OnFlickTo != null)
                        {
                            OnFlickTo(StateEnum.Preview);
                        }
                    }
                }
                else if (musicPlayer != null)
                {
                    m_FolderTabSelectedIndex = -1;
                    m_TemplateTabSelectedIndex = -1;
                    bgmListView.SelectedIndex = -1;
                    TemplatebgmListView.SelectedIndex = -1;
                    m_bIsSelectLastPlay = true;
                    m_CurrentPlayMusicPath = showLastBGM.LastUsedMusicPath;
                    GetBGMInfomation(showLastBGM.LastUsedMusicPath);
                    Cursor = Cursors.Wait;
                    InitalizeMusicInfomation();
                    musicPlayer.Play(showLastBGM.LastUsedMusicPath);
                    musicplaybtn.Visibility = Visibility.Hidden;
                    musicpausebtn.Visibility = Visibility.Visible;
                    Cursor = Cursors.Arrow;
                }
                e.Handled = true;
            }
            catch (Exception)
            {
            }
        }
        /// <summary>
        /// Touch-release counterpart of OnPreviewMouseLeftButtonUpLvi, with the same debounce and
        /// storyboard choice. firstTouchId is reset afterwards.
        /// </summary>
        private void OnPreviewTouchUpLvi(object sender, RoutedEventArgs e)
        {
            try
            {
                MouseButtonEventArgs mbe = e as MouseButtonEventArgs;
                TouchEventArgs tue = e as TouchEventArgs;
                if (mbe != null)
                {
                    if (mbe.Timestamp - this._baseEventStamp < MIN_INTERVAL)
                    {
                        return;
                    }
                    this._baseEventStamp = mbe.Timestamp;
                }
                else if (tue != null)
                {

                    if (tue.Timestamp - this._baseEventStamp < MIN_INTERVAL)
                    {
                        return;
                    }
                    this._baseEventStamp = tue.Timestamp;
                }
                if (this.sourceLvi == sender)
                {
                    ListViewItem lvi = sender as ListViewItem;
                    if (lvi != null)
                    {
                        Border b = VisualTreeUtilities.FindNodeByNameFromVisualTree(
                            (sender as ListViewItem), "contentBorder") as Border;
                        if (!b.IsMouseOver && !b.IsStylusOver)
                        {
                            return;
                        }
                        System.Windows.Media.Animation.Storyboard sb = null;
                        if (lvi.IsSelected)
                        {
                            if (this.setButtonUpLvi == BGMStatePage.SetButtonUpLvi.NormalItem)
                            {
                                sb = ((ListViewItem)sender).Template.Resources["StoryboardOnMouseUpNormalItem"] as Storyboard;
                            }
                            else
                            {
                                sb = ((ListViewItem)sender).Template.Resources["StoryboardOnMouseUpSelectedItem"] as Storyboard;
                            }
                        }
                        else
                        {
                            if (this.setButtonUpLvi == BGMStatePage.SetButtonUpLvi.NormalItem)
                            {
                                sb = ((ListViewItem)sender).Template.Resources["StoryboardOnMouseUpNormalItem"] as Storyboard;
                            }
                            else
                            {
                                sb = ((ListViewItem)sender).Template.Resources["StoryboardOnMouseUpSelectedItem"] as Storyboard;
                            }
                        }
                        if (sb != null)
                        {
                            Grid g = VisualTreeUtilities.FindNodeByNameFromVisualTree(
                                (sender as ListViewItem), "rootGrid") as Grid;
                            if (g != null)
                                g.BeginStoryboard(sb);
                            (sender as ListViewItem).IsSelected = true;
                        }
                    }
                }
                if (firstTouchId != -1)
                {
                    firstTouchId = -1;
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// When the pointer leaves the pressed item, the release storyboard runs and the item is
        /// selected, so the press animation doesn't stay on.
        /// </summary>
        private void OnMouseLeaveLvi(object sender, RoutedEventArgs e)
        {
            try
            {
                if (this.sourceLvi == sender)
                {
                    ListViewItem lvi = sender as ListViewItem;
                    if (lvi != null)
                    {
                        System.Windows.Media.Animation.Storyboard sb = null;
                        if (lvi.IsSelected)
                        {
                            if (this.setButtonUpLvi == BGMStatePage.SetButtonUpLvi.NormalItem)
                            {
                                sb = ((ListViewItem)sender).Template.Resources["StoryboardOnMouseUpNormalItem"] as Storyboard;
                            }
                            else
                            {
                                sb = ((ListViewItem)sender).Template.Resources["StoryboardOnMouseUpSelectedItem"] as Storyboard;
                            }
                        }
                        else
                        {
                            if (this.setButtonUpLvi == BGMStatePage.SetButtonUpLvi.NormalItem)
                            {
                                sb = ((ListViewItem)sender).Template.Resources["StoryboardOnMouseUpNormalItem"] as Storyboard;
                            }
                            else
                            {
                                sb = ((ListViewItem)sender).Template.Resources["StoryboardOnMouseUpSelectedItem"] as Storyboard;
                            }
                        }
                        if (sb != null)
                        {
                            Grid g = VisualTreeUtilities.FindNodeByNameFromVisualTree(
                                (sender as ListViewItem), "rootGrid") as Grid;
                            if (g != null)
                                g.BeginStoryboard(sb);
                            (sender as ListViewItem).IsSelected = true;
                        }
                    }
                }
            }
            catch (Exception)
            {
            }
        }
        /// <summary>
        /// These handlers swallow touch events so they don't reach parent elements.
        /// </summary>
        private void StopTouchDown(object sender, TouchEventArgs e)
        {
            e.Handled = true;
        }
        private void StopTouchUp(object sender, TouchEventArgs e)
        {
            e.Handled = true;
        }
        private void StopTouchMove(object sender, TouchEventArgs e)
        {
            e.Handled = true;
        }
        private void StopTouchLeave(object sender, TouchEventArgs e)
        {
            e.Handled = true;
        }

        /// <summary>
        /// Double-click on the last-used list makes its first entry current, then flicks to
        /// Preview, where OnLeaving commits it. Nothing happens when the list is empty or the file
        /// is gone.
        /// </summary>
        private void lastusedplayBGMlistview_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            if (this.lastbgmCollection.Count != 0
                && File.Exists(this.lastbgmCollection[0].LastUsedMusicPath))
            {
                m_CurrentPlayMusicPath = this.lastbgmCollection[0].LastUsedMusicPath;
                m_CurrentPlayMusicTitle = this.lastbgmCollection[0].LastUsedMusicName;
                m_CurrentPlayMusicArtistName = this.lastbgmCollection[0].LastUsedArtistName;
                m_CurrentPlayMusicAlumbName = this.lastbgmCollection[0].LastUsedAlumbName;
                if (OnFlickTo != null)
                {
                    OnFlickTo(StateEnum.Preview);
                }
            }
        }

        /// <summary>
        /// Swallows the arrow keys so the keyboard can't move the slider.
        /// </summary>
        private void musicslider_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            try
            {
                if (Key.Up == e.Key)
                {
                    e.Handled = true;
                }
                else if (Key.Down == e.Key)
                {
                    e.Handled = true;
                }
                else if (Key.Left == e.Key)
                {
                    e.Handled = true;
                }
                else if (Key.Right == e.Key)
                {
                    e.Handled = true;
                }
            }
            catch
            {
            }
        }
    }
}
