// Stand-in for the driver of the device the program watches through PbCore.PortStateManager
// (BGM, preview and export pause or cancel when it is removed). No device is connected unless a
// caller (a test) connects one; StateChanged comes on the caller's thread, as the driver's own
// notifications come on a thread of its own.
using System;

namespace Briradex.Stubs
{
    public static class PortDevice
    {
        private static bool m_IsConnected;

        public static event EventHandler StateChanged;

        public static bool IsConnected
        {
            get { return m_IsConnected; }
        }

        public static void Connect()
        {
            SetConnected(true);
        }

        public static void Disconnect()
        {
            SetConnected(false);
        }

        private static void SetConnected(bool connected)
        {
            if (m_IsConnected == connected)
            {
                return;
            }
            m_IsConnected = connected;
            EventHandler handler = StateChanged;
            if (null != handler)
            {
                handler(null, EventArgs.Empty);
            }
        }
    }
}
