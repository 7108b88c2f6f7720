using System;
using System.Windows;
using Briradex.Stubs;
using PbResource;

namespace PbCore
{
    /// <summary>
    /// Watches the connected device (PortDevice) for the window that registered: a removal
    /// raises PortStatusChanged(false) and then ShowDisconnectMessage, a reconnection
    /// PortStatusChanged(true). The events may come from the device's thread. SuspendMonitor
    /// stops them until a window registers again.
    /// </summary>
    public class PortStateManager
    {
        private static PortStateManager m_Instance;
        private Window m_Window;
        private bool m_IsSuspended;
        private bool m_IsExit;

        public event PortStatusChangedEventHandler PortStatusChanged;
        public event RoutedEventHandler ShowDisconnectMessage;

        private PortStateManager()
        {
            PortDevice.StateChanged += OnDeviceStateChanged;
        }

        public static PortStateManager GetPortStateManager()
        {
            if (null == m_Instance)
            {
                m_Instance = new PortStateManager();
            }
            return m_Instance;
        }

        /// <summary>
        /// True while the device is away: it was connected and has been removed.
        /// </summary>
        public bool IsExit
        {
            get { return m_IsExit; }
        }

        public void RegisterWindow(Window window)
        {
            m_Window = window;
            m_IsSuspended = false;
        }

        public void UnregisterWindow()
        {
            m_Window = null;
        }

        public void SuspendMonitor()
        {
            m_IsSuspended = true;
        }

        /// <summary>
        /// Tells the user, over the registered window, that the device is away; nothing when it is
        /// back by now.
        /// </summary>
        public void ShowDisconnectInfo()
        {
            if (!m_IsExit)
            {
                return;
            }
            string text = StringLoader.GlobalStringLoader.GetString("PB_DEVICE_DISCONNECTED_MSG");
            string caption = StringLoader.GlobalStringLoader.GetString("PB_CMMN_PROGRAM_NAME");
            if (null != m_Window)
            {
                MessageBox.Show(m_Window, text, caption, MessageBoxButton.OK, MessageBoxImage.Warning);
            }
            else
            {
                MessageBox.Show(text, caption, MessageBoxButton.OK, MessageBoxImage.Warning);
            }
        }

        private void OnDeviceStateChanged(object sender, EventArgs e)
        {
            bool isConnect = PortDevice.IsConnected;
            m_IsExit = !isConnect;
            if (null == m_Window || m_IsSuspended)
            {
                return;
            }
            PortStatusChangedEventHandler statusChanged = PortStatusChanged;
            if (null != statusChanged)
            {
                statusChanged(this, new PortStatusChangedEventArgs(isConnect));
            }
            RoutedEventHandler showMessage = ShowDisconnectMessage;
            if (!isConnect && null != showMessage)
            {
                showMessage(this, new RoutedEventArgs());
            }
        }
    }
}
