// Brings a window (a WPF Window or a Win32 handle) to the front, restoring it when minimised.
using System;
using System.Windows;

namespace PbCore
{
    public static class ForegroundSetter
    {
        private const int SW_RESTORE = 9;

        public static void ActiveForeWindow(Window window)
        {
            ActiveForeWindow(WindowHandleGetter.GetWindowHandle(window));
        }

        public static void ActiveForeWindow(IntPtr hwnd)
        {
            if (IntPtr.Zero == hwnd)
            {
                return;
            }
            if (APIs.IsIconic(hwnd))
            {
                APIs.ShowWindow(hwnd, SW_RESTORE);
            }
            APIs.SetForegroundWindow(hwnd);
        }
    }
}
