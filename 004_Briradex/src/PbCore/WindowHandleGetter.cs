// The Win32 handle of a WPF window (zero when there is no window or it has no handle yet).
using System;
using System.Windows;
using System.Windows.Interop;

namespace PbCore
{
    public static class WindowHandleGetter
    {
        public static IntPtr GetWindowHandle(Window window)
        {
            if (null == window)
            {
                return IntPtr.Zero;
            }
            return new WindowInteropHelper(window).Handle;
        }
    }
}
