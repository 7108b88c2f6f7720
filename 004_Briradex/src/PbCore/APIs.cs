// The user32 and dwmapi functions the windows call directly.
using System;
using System.Runtime.InteropServices;

namespace PbCore
{
    public static class APIs
    {
        /// <summary>
        /// CharSet.Unicode marshals both strings as UTF-16 to the wide FindWindowW; a null argument
        /// matches any class or title, and IntPtr.Zero comes back when no window matches, with the
        /// cause readable through Marshal.GetLastWin32Error.
        /// </summary>
        [DllImport("user32.dll", CharSet = CharSet.Unicode, SetLastError = true)]
        public static extern IntPtr FindWindow(string lpClassName, string lpWindowName);

        /// <summary>
        /// Win32 lets only the thread that created the window destroy it.
        /// </summary>
        [DllImport("user32.dll", SetLastError = true)]
        [return: MarshalAs(UnmanagedType.Bool)]
        public static extern bool DestroyWindow(IntPtr hWnd);

        /// <summary>
        /// With bRevert 0 the handle is the window's own copy of its system menu, so EnableMenuItem
        /// changes only that window; nonzero resets the menu to the default instead.
        /// </summary>
        [DllImport("user32.dll")]
        public static extern IntPtr GetSystemMenu(IntPtr hWnd, int bRevert);

        /// <summary>
        /// uEnable: 0 enables the item, 1 grays it (MF_GRAYED); returns the previous state or -1.
        /// </summary>
        [DllImport("user32.dll")]
        public static extern int EnableMenuItem(IntPtr hMenu, int uIDEnableItem, int uEnable);

        /// <summary>
        /// Returns an HRESULT, 0 on success; Win32 requires the structure's size member to be
        /// filled in before the call.
        /// </summary>
        [DllImport("dwmapi.dll")]
        public static extern int DwmGetCompositionTimingInfo(IntPtr hwnd, ref DwmTimingInfo pTimingInfo);

        [DllImport("user32.dll")]
        [return: MarshalAs(UnmanagedType.Bool)]
        public static extern bool SetForegroundWindow(IntPtr hWnd);

        /// <summary>
        /// dwProcessId -1 (ASFW_ANY) lets any process set the foreground window.
        /// </summary>
        [DllImport("user32.dll")]
        [return: MarshalAs(UnmanagedType.Bool)]
        public static extern bool AllowSetForegroundWindow(int dwProcessId);

        /// <summary>
        /// The result tells whether the window was visible before the call, not whether the call
        /// succeeded.
        /// </summary>
        [DllImport("user32.dll")]
        [return: MarshalAs(UnmanagedType.Bool)]
        public static extern bool ShowWindow(IntPtr hWnd, int nCmdShow);

        [DllImport("user32.dll")]
        [return: MarshalAs(UnmanagedType.Bool)]
        public static extern bool IsIconic(IntPtr hWnd);

        [DllImport("user32.dll")]
        [return: MarshalAs(UnmanagedType.Bool)]
        public static extern bool IsWindowVisible(IntPtr hWnd);

        [DllImport("user32.dll")]
        [return: MarshalAs(UnmanagedType.Bool)]
        public static extern bool IsWindowEnabled(IntPtr hWnd);

        /// <summary>
        /// Returns hWnd itself when the window owns no active popup.
        /// </summary>
        [DllImport("user32.dll")]
        public static extern IntPtr GetLastActivePopup(IntPtr hWnd);

        /// <summary>
        /// The reason text is shown by the system at shutdown until ShutdownBlockReasonDestroy
        /// removes it for the same window.
        /// </summary>
        [DllImport("user32.dll", CharSet = CharSet.Unicode)]
        [return: MarshalAs(UnmanagedType.Bool)]
        public static extern bool ShutdownBlockReasonCreate(IntPtr hWnd, string pwszReason);

        [DllImport("user32.dll")]
        [return: MarshalAs(UnmanagedType.Bool)]
        public static extern bool ShutdownBlockReasonDestroy(IntPtr hWnd);

        /// <summary>
        /// The low word of dwVolume is the left channel and the high word the right, each 0 to
        /// 0xFFFF; the result is an MMRESULT, 0 on success.
        /// </summary>
        [DllImport("winmm.dll")]
        public static extern int waveOutSetVolume(IntPtr hwo, uint dwVolume);

        [DllImport("winmm.dll")]
        public static extern int waveOutGetVolume(IntPtr hwo, out uint pdwVolume);
    }
}
