/*
 * Gives out ISystemInfo objects whose DPI values come from the screen; each CreateInstance call
 * makes a new object that holds no state.
 */
using System;
using System.Drawing;

namespace PbCore
{
    /// <summary>
    /// Hands out the system information of this machine.
    /// </summary>
    public static class SystemInfoManager
    {
        public static ISystemInfo CreateInstance()
        {
            return new SystemInfo();
        }

        private class SystemInfo : ISystemInfo
        {
            private const int DEFAULT_DPI = 96;

            public int DefaultDPIValue
            {
                get { return DEFAULT_DPI; }
            }

            public int DPIValue
            {
                get
                {
                    // A Graphics for handle zero measures the screen. It is made and disposed on
                    // every read, and DpiX is rounded, e.g. 144.0 gives 144.
                    using (Graphics graphics = Graphics.FromHwnd(IntPtr.Zero))
                    {
                        return (int)Math.Round(graphics.DpiX);
                    }
                }
            }
        }
    }
}
