// Stand-in for the 3D display driver the program plays 3D previews through: no 3D display is
// connected unless a caller (a test) connects one. It keeps whether the display mode is switched
// for 3D play (SetFor3DPlay) or back to the desktop's (RestoreDisplaySetting).
using PbCore;

namespace Briradex.Stubs
{
    public static class Stereo3DDisplay
    {
        private static S3DDeviceType m_Device = S3DDeviceType.None;
        private static bool m_IsSetFor3DPlay;

        public static S3DDeviceType ConnectedDevice
        {
            get { return m_Device; }
        }

        public static bool IsSetFor3DPlay
        {
            get { return m_IsSetFor3DPlay; }
        }

        public static void Connect(S3DDeviceType device)
        {
            m_Device = device;
        }

        public static void Disconnect()
        {
            m_Device = S3DDeviceType.None;
            m_IsSetFor3DPlay = false;
        }

        /// <summary>
        /// Switches the display to 3D play; false when no 3D display is connected.
        /// </summary>
        public static bool SetFor3DPlay()
        {
            m_IsSetFor3DPlay = S3DDeviceType.None != m_Device;
            return m_IsSetFor3DPlay;
        }

        public static void RestoreDisplaySetting()
        {
            m_IsSetFor3DPlay = false;
        }
    }
}
