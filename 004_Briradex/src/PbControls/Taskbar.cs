// Progress on the task bar button of a window, through the window's TaskbarItemInfo. The window is
// found from its handle; a handle that belongs to no WPF window is ignored.
using System;
using System.Windows;
using System.Windows.Interop;
using System.Windows.Shell;

namespace PbControls
{
    public class Taskbar
    {
        private static readonly Taskbar s_Instance = new Taskbar();

        private Taskbar()
        {
        }

        public static Taskbar Instance
        {
            get { return s_Instance; }
        }

        public void SetProgressState(IntPtr windowHandle, TaskbarButtonProgressState state)
        {
            TaskbarItemInfo info = GetTaskbarItemInfo(windowHandle);
            if (null == info)
            {
                return;
            }
            info.ProgressState = TaskbarButtonProgressState.Normal == state ? TaskbarItemProgressState.Normal : TaskbarItemProgressState.None;
        }

        /// <summary>
        /// Shows completed/total on the button; a total of zero or less shows no progress.
        /// </summary>
        public void SetProgressValue(IntPtr windowHandle, int completed, int total)
        {
            TaskbarItemInfo info = GetTaskbarItemInfo(windowHandle);
            if (null == info)
            {
                return;
            }
            info.ProgressValue = total > 0 ? Math.Max(0.0, Math.Min(1.0, (double)completed / total)) : 0.0;
        }

        private static TaskbarItemInfo GetTaskbarItemInfo(IntPtr windowHandle)
        {
            if (IntPtr.Zero == windowHandle)
            {
                return null;
            }
            HwndSource source = HwndSource.FromHwnd(windowHandle);
            Window window = null == source ? null : source.RootVisual as Window;
            if (null == window)
            {
                return null;
            }
            if (null == window.TaskbarItemInfo)
            {
                window.TaskbarItemInfo = new TaskbarItemInfo();
            }
            return window.TaskbarItemInfo;
        }
    }
}
