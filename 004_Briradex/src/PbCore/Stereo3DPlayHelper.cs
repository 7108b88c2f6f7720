using Briradex.Stubs;

namespace PbCore
{
    /// <summary>
    /// What 3D play needs on the selected 3D display. A 3D TV gets its picture only while the
    /// full-screen window is active, and leaving 3D there means restoring the display mode and
    /// closing the full-screen UI.
    /// </summary>
    public class Stereo3DPlayHelper
    {
        private readonly S3DDeviceType m_Device;

        public Stereo3DPlayHelper(S3DDeviceType device)
        {
            m_Device = device;
        }

        public int DisplayOption
        {
            get { return (int)m_Device; }
        }

        public bool IsNeedAlwaysKeepActive
        {
            get { return S3DDeviceType.Hdmi3DTV == m_Device; }
        }

        public bool IsNeedCloseUI
        {
            get { return S3DDeviceType.Hdmi3DTV == m_Device; }
        }

        public void RestoreDisplaySettingFor3DPlay()
        {
            Stereo3DDisplay.RestoreDisplaySetting();
        }
    }
}
