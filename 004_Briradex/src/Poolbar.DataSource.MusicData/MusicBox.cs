/*
 * Builds a modal chooser in code. The constructor lays out the tabs, options and buttons, wires
 * the handlers, and then applies the saved choice, which fills the lists through those handlers. A
 * selection in either track list goes to PlaySelected, which plays through one BgmPlayer while
 * auto play is checked. The parameters object is shared state: Accept writes the chosen track and
 * where it came from, and OnClosed writes the two play options.
 */
using System.Collections.Generic;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using PbCore;
using Poolbar.DataSource.TemplateData;
using Sony.PELVOVAN.VMC.FrameUI;

namespace Poolbar.DataSource.MusicData
{
    /// <summary>
    /// Lets the user choose a track: from the library's music channels (tab 0) or from a folder
    /// (tab 1). With auto play a selected track plays (its chorus only when that is chosen too).
    /// OK writes the choice into the parameters; the two play options are written back on close.
    /// </summary>
    public class MusicBox : Window, IMessageBoxParent
    {
        private static readonly string[] AUDIO_EXTENSIONS = { ".wav", ".mp3", ".wma", ".m4a", ".mp4", ".ac3" };

        private readonly MusicBoxInitializeParam m_Param;
        private readonly TabControl m_Tabs = new TabControl();
        private readonly ComboBox m_Channels = new ComboBox();
        private readonly ListBox m_ChannelTracks = new ListBox();
        private readonly ListBox m_FolderTracks = new ListBox();
        private readonly TextBlock m_Folder = new TextBlock();
        private readonly CheckBox m_AutoPlay = new CheckBox { Content = "_Play a track when it is selected" };
        private readonly CheckBox m_PlaySabi = new CheckBox { Content = "Play only its _chorus" };
        private readonly Border m_Host = new Border();
        private readonly BgmPlayer m_Player;

        public MusicBox(MusicBoxInitializeParam param)
        {
            m_Param = param;
            Title = PbResource.StringLoader.GlobalStringLoader.GetString("PB_CMMN_PROGRAM_NAME");
            Width = 480;
            Height = 400;
            WindowStartupLocation = WindowStartupLocation.CenterOwner;

            // Names are added in GetChannels order, so a combo index is also an index into the
            // channel list that ShowChannel reads.
            foreach (MusicChannel channel in PbTemplateMgr.GetChannels())
            {
                m_Channels.Items.Add(channel.Name);
            }
            m_Channels.SelectionChanged += delegate { ShowChannel(); };
            m_Player = new BgmPlayer(m_Host);
            m_ChannelTracks.SelectionChanged += delegate { PlaySelected(m_ChannelTracks); };
            m_FolderTracks.SelectionChanged += delegate { PlaySelected(m_FolderTracks); };
            m_AutoPlay.IsChecked = param.IsAutoPlay;
            m_PlaySabi.IsChecked = param.IsPlaySabi;
            // Unchecking auto play stops the track that is playing at once, without waiting for
            // the window to close.
            m_AutoPlay.Unchecked += delegate { m_Player.Stop(); };
            Closed += OnClosed;
            DockPanel channelPage = new DockPanel();
            DockPanel.SetDock(m_Channels, Dock.Top);
            channelPage.Children.Add(m_Channels);
            channelPage.Children.Add(m_ChannelTracks);

            Button browse = new Button { Content = "...", Width = 40 };
            browse.Click += delegate { BrowseFolder(); };
            DockPanel folderBar = new DockPanel();
            DockPanel.SetDock(browse, Dock.Right);
            folderBar.Children.Add(browse);
            folderBar.Children.Add(m_Folder);
            DockPanel folderPage = new DockPanel();
            DockPanel.SetDock(folderBar, Dock.Top);
            folderPage.Children.Add(folderBar);
            folderPage.Children.Add(m_FolderTracks);

            m_Tabs.Items.Add(new TabItem { Header = "Music library", Content = channelPage });
            m_Tabs.Items.Add(new TabItem { Header = "Folder", Content = folderPage });

            // IsDefault makes Enter press OK. Cancel, marked IsCancel, closes on Escape without
            // Accept writing anything.
            Button ok = new Button { Content = PbResource.StringLoader.GlobalStringLoader.GetHai(), Width = 80, IsDefault = true };
            ok.Click += delegate { Accept(); };
            Button cancel = new Button { Content = PbResource.StringLoader.GlobalStringLoader.GetIie(), Width = 80, IsCancel = true };
            StackPanel buttons = new StackPanel { Orientation = Orientation.Horizontal, HorizontalAlignment = HorizontalAlignment.Right };
            buttons.Children.Add(ok);
            buttons.Children.Add(cancel);
            StackPanel options = new StackPanel { Margin = new Thickness(0, 6, 0, 6) };
            options.Children.Add(m_AutoPlay);
            options.Children.Add(m_PlaySabi);
            // Docked children claim edges in the order they are added: the buttons take the bottom
            // first, the options sit above them, and the tabs, added last, fill the rest.
            DockPanel root = new DockPanel();
            DockPanel.SetDock(buttons, Dock.Bottom);
            DockPanel.SetDock(options, Dock.Bottom);
            root.Children.Add(buttons);
            root.Children.Add(options);
            root.Children.Add(m_Tabs);
            m_Host.Child = root;
            Content = m_Host;

            // The handlers are already wired, so setting the index here fills the track list. A
            // saved number past the last channel selects none and leaves the list empty.
            m_Channels.SelectedIndex = param.SelectedChannelNum < m_Channels.Items.Count ? param.SelectedChannelNum : -1;
            ShowFolder(param.PathLocation);
            m_Tabs.SelectedIndex = 1 == param.SelectedTabIndex ? 1 : 0;
        }

        public Window WPFWindow
        {
            get { return this; }
        }

        private void ShowChannel()
        {
            m_ChannelTracks.Items.Clear();
            // Channels are read again and the index is bounds-checked, so an index of -1 leaves
            // the track list empty. Only files that PbChannelMgr.CheckAudio accepts are shown.
            IList<MusicChannel> channels = PbTemplateMgr.GetChannels();
            if (0 <= m_Channels.SelectedIndex && m_Channels.SelectedIndex < channels.Count)
            {
                foreach (string file in channels[m_Channels.SelectedIndex].Files)
                {
                    if (PbChannelMgr.CheckAudio(file))
                    {
                        m_ChannelTracks.Items.Add(file);
                    }
                }
            }
        }

        private void PlaySelected(ListBox list)
        {
            // Nothing plays unless auto play is checked and a track is selected. Clearing a list
            // makes SelectedItem null, so refilling a list starts no playback.
            string file = list.SelectedItem as string;
            if (true != m_AutoPlay.IsChecked || null == file)
            {
                return;
            }
            // With chorus chosen, a FadePlayData is built from the file and its length, read
            // through the facade; otherwise null is passed.
            m_Player.Play(file, true == m_PlaySabi.IsChecked ? new FadePlayData(file, PbFacadeManager.CreateFacade().GetMediaLength(file)) : null);
        }

        /// <summary>
        /// Runs on every close, so the two options are saved even when the choice is cancelled.
        /// </summary>
        private void OnClosed(object sender, System.EventArgs e)
        {
            m_Player.Stop();
            m_Param.IsAutoPlay = true == m_AutoPlay.IsChecked;
            m_Param.IsPlaySabi = true == m_PlaySabi.IsChecked;
        }

        private void BrowseFolder()
        {
            using (System.Windows.Forms.FolderBrowserDialog dialog = new System.Windows.Forms.FolderBrowserDialog())
            {
                // The dialog opens at the folder now shown; on cancel the list stays as it was.
                dialog.SelectedPath = m_Folder.Text;
                if (System.Windows.Forms.DialogResult.OK == dialog.ShowDialog())
                {
                    ShowFolder(dialog.SelectedPath);
                }
            }
        }

        private void ShowFolder(string folder)
        {
            m_Folder.Text = folder ?? string.Empty;
            m_FolderTracks.Items.Clear();
            // The folder text is shown even for a missing folder, whose list then stays empty.
            if (string.IsNullOrEmpty(folder) || !Directory.Exists(folder))
            {
                return;
            }
            foreach (string file in Directory.GetFiles(folder))
            {
                // Extensions are lower-cased before matching, e.g. Song.MP3 gives .mp3 and is
                // listed. A file without an extension gives an empty string and is skipped.
                if (0 <= System.Array.IndexOf(AUDIO_EXTENSIONS, Path.GetExtension(file).ToLowerInvariant()))
                {
                    m_FolderTracks.Items.Add(file);
                }
            }
        }

        private void Accept()
        {
            ListBox list = 1 == m_Tabs.SelectedIndex ? m_FolderTracks : m_ChannelTracks;
            // With no track selected on the current tab, OK does nothing and the window stays
            // open.
            if (null == list.SelectedItem)
            {
                return;
            }
            m_Param.SelectedTabIndex = m_Tabs.SelectedIndex;
            m_Param.SelectedChannelNum = m_Channels.SelectedIndex;
            // The channel index and the folder are saved from both tabs, whichever tab the track
            // came from.
            m_Param.PathLocation = m_Folder.Text;
            m_Param.SelectedFileName = (string)list.SelectedItem;
            // For a window shown with ShowDialog, setting DialogResult closes it, and OnClosed
            // then saves the play options.
            DialogResult = true;
        }
    }
}
