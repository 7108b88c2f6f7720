using System;

namespace PbCore
{
    /// <summary>
    /// Tells whether the watched device has just been connected (true) or removed (false).
    /// </summary>
    public class PortStatusChangedEventArgs : EventArgs
    {
        private readonly bool m_IsConnect;

        public PortStatusChangedEventArgs(bool isConnect)
        {
            m_IsConnect = isConnect;
        }

        public bool IsConnect
        {
            get { return m_IsConnect; }
        }
    }
}
