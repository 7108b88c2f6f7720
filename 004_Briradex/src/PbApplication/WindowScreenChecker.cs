/*
 * Screen-size check for the application. It fails only when the screen is narrower or shorter than
 * the program's minimum window and the system DPI is no higher than its default value. At a raised
 * DPI, a screen that is too small still passes. The system-info object is created once in the
 * constructor.
 */
using System.Windows.Forms;

namespace PbApplication
{
    public class WindowScreenChecker : IAppChecker
    {
        private PbCore.ISystemInfo m_systemInfo;

        public WindowScreenChecker()
        {
            m_systemInfo = PbCore.SystemInfoManager.CreateInstance();
        }

        #region IAppChecker

        public bool Check()
        {
            if (AppCheckerHelper.GetPBWinMinWidth() > AppCheckerHelper.GetWindowScreenWidth() ||
                AppCheckerHelper.GetPBWinMinHeight() > AppCheckerHelper.GetWindowScreenHeight())
            {
                // for DPI
                if (m_systemInfo.DefaultDPIValue >= m_systemInfo.DPIValue)
                {
                    return false;
                }
            }
            return true;
        }

        public CheckerType CheckerType
        {
            get
            {
                return CheckerType.WindowScreenChecker;
            }
        }

        #endregion
    }
}
