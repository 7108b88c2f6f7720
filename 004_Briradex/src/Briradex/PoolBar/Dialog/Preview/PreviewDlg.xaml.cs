// The preview window of the old PoolBar wizard: the movie player. Opened on the way back from a
// switch out of 3D full screen it starts where the movie was (PLAY_STATUS_STOCK); full screen
// fills the screen with it, and Esc brings the window back.
using System;
using System.Windows;
using System.Windows.Input;
using Briradex.PoolBar.Area.Preview;
using PbCore;
using PbResource;

namespace Briradex.PoolBar.Dialog.Preview
{
    public partial class PreviewDlg : Window, IMessageBoxParent
    {
        private const string WAITHOOK_KEY = "PreviewDlg";
        private bool m_IsReturn = false;
        private bool m_IsFullScreen = false;

        public PreviewDlg()
        {
            InitializeComponent();
            Title = StringLoader.GlobalStringLoader.GetString("PB_CMMN_PROGRAM_NAME");
        }

        public PreviewArea Player
        {
            get { return previewArea; }
        }

        public Window WPFWindow
        {
            get { return this; }
        }

        /// <summary>
        /// isReturn: the preview comes back from elsewhere and starts at the frame kept then.
        /// </summary>
        public void JudgeDefaultPreviewState(bool isReturn)
        {
            m_IsReturn = isReturn;
        }

        public void ShowFullScreenPreview()
        {
            m_IsFullScreen = true;
            WindowStyle = WindowStyle.None;
            ResizeMode = ResizeMode.NoResize;
            WindowState = WindowState.Maximized;
            Activate();
        }

        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            WndWaitHook.RegisteWindow(this, WAITHOOK_KEY);
            previewArea.WinKey = WAITHOOK_KEY;
            previewArea.PlayerWindowType = PlayerWindType.Preview;
            previewArea.CurrentFrame = m_IsReturn ? PbProjectMgr.PLAY_STATUS_STOCK.frame : 0;
            previewArea.playArea.InitPlay();
        }

        private void OnKeyDown(object sender, KeyEventArgs e)
        {
            if (Key.Escape == e.Key && m_IsFullScreen)
            {
                m_IsFullScreen = false;
                PbProjectMgr.PLAY_STATUS_STOCK.isFullScreen = false;
                WindowState = WindowState.Normal;
                WindowStyle = WindowStyle.SingleBorderWindow;
                ResizeMode = ResizeMode.CanResize;
                e.Handled = true;
            }
        }

        private void OnClosed(object sender, EventArgs e)
        {
            previewArea.Release();
            WndWaitHook.UnRegisteWindow(WAITHOOK_KEY);
        }
    }
}
