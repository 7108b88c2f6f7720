// PbProjectMgr and the program's windows: the window that holds off a Windows shutdown or log-off
// while the project has unsaved changes (the "power manage" window), and the search for a pop-up
// (dialog or message box) shown over a window.
using System;
using System.Collections.Generic;
using System.Windows.Interop;

namespace PbCore
{
    public partial class PbProjectMgr
    {
        private const int WM_QUERYENDSESSION = 0x0011;
        private const string SHUTDOWN_BLOCK_REASON = "The project has unsaved changes.";

        /// <summary>
        /// Holds the hooks apart, so that PbProjectMgr loads without the WPF window types.
        /// </summary>
        private static class PowerManageHooks
        {
            public static readonly Dictionary<IntPtr, HwndSourceHook> Items = new Dictionary<IntPtr, HwndSourceHook>();
        }

        /// <summary>
        /// The pop-up found by the last isHasChildWindowShowing, or zero.
        /// </summary>
        public static IntPtr PopupHwnd { get; private set; }

        /// <summary>
        /// True when a visible, enabled pop-up owned by the window was the last one active there;
        /// PopupHwnd is then that pop-up.
        /// </summary>
        public static bool isHasChildWindowShowing(IntPtr hwnd)
        {
            PopupHwnd = IntPtr.Zero;
            if (IntPtr.Zero == hwnd)
            {
                return false;
            }
            IntPtr popup = APIs.GetLastActivePopup(hwnd);
            if (IntPtr.Zero == popup || popup == hwnd || !APIs.IsWindowVisible(popup) || !APIs.IsWindowEnabled(popup))
            {
                return false;
            }
            PopupHwnd = popup;
            return true;
        }

        /// <summary>
        /// From now on the window refuses to let Windows end the session while the project has
        /// unsaved changes, giving the reason in the shutdown screen.
        /// </summary>
        public static void SetPowerManageWindow(IntPtr hwnd)
        {
            HwndSource source = HwndSource.FromHwnd(hwnd);
            if (null == source || PowerManageHooks.Items.ContainsKey(hwnd))
            {
                return;
            }
            HwndSourceHook hook = delegate(IntPtr window, int msg, IntPtr wParam, IntPtr lParam, ref bool handled)
            {
                if (WM_QUERYENDSESSION == msg)
                {
                    if (IsChanged)
                    {
                        APIs.ShutdownBlockReasonCreate(window, SHUTDOWN_BLOCK_REASON);
                        handled = true;
                        return IntPtr.Zero;
                    }
                    APIs.ShutdownBlockReasonDestroy(window);
                }
                return IntPtr.Zero;
            };
            source.AddHook(hook);
            PowerManageHooks.Items[hwnd] = hook;
        }

        public static void DettachPowerManageWindow(IntPtr hwnd)
        {
            HwndSourceHook hook;
            if (!PowerManageHooks.Items.TryGetValue(hwnd, out hook))
            {
                return;
            }
            PowerManageHooks.Items.Remove(hwnd);
            HwndSource source = HwndSource.FromHwnd(hwnd);
            if (null != source)
            {
                source.RemoveHook(hook);
            }
            APIs.ShutdownBlockReasonDestroy(hwnd);
        }
    }
}
