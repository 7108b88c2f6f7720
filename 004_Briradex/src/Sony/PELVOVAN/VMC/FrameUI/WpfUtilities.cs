using System;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Threading;

namespace Sony.PELVOVAN.VMC.FrameUI
{
    /// <summary>
    /// Small WPF helpers of the stage pages: double-tap detection on list items, modal child
    /// detection and a pass of the dispatcher queue.
    /// </summary>
    public static class WpfUtilities
    {
        private static object s_LastClickedItem;
        private static int s_LastClickTime;

        /// <summary>
        /// Records a click or tap on an item, so that a tap on the same item that follows within
        /// the system double-click time counts as a double tap.
        /// </summary>
        public static void CheckIsDoubleClickedItem(object sender, RoutedEventArgs e)
        {
            s_LastClickedItem = sender;
            s_LastClickTime = Environment.TickCount;
        }

        /// <summary>
        /// True when this tap follows a tap on the same item within the double-click time; the
        /// second tap of a pair is not recorded, so a third tap starts a new pair.
        /// </summary>
        public static bool CheckIsTouchDoubleClickedItem(object sender, RoutedEventArgs e)
        {
            if (sender != null && sender == s_LastClickedItem
                && unchecked(Environment.TickCount - s_LastClickTime) <= GetDoubleClickTime())
            {
                s_LastClickedItem = null;
                return true;
            }

            CheckIsDoubleClickedItem(sender, e);
            return false;
        }

        /// <summary>
        /// True while a modal dialog runs on the window's thread (WPF ShowDialog or a native
        /// dialog that disabled the window).
        /// </summary>
        public static bool HasModelSubWindow(MainFrame mainFrame)
        {
            if (ComponentDispatcher.IsThreadModal)
            {
                return true;
            }

            IntPtr handle = new WindowInteropHelper(mainFrame).Handle;
            return handle != IntPtr.Zero && !IsWindowEnabled(handle);
        }

        /// <summary>
        /// Runs the dispatcher queue down to background priority, so pending layout and render
        /// work is done before the caller goes on.
        /// </summary>
        public static void UpdateUiImmediately()
        {
            DispatcherFrame frame = new DispatcherFrame();
            Dispatcher.CurrentDispatcher.BeginInvoke(DispatcherPriority.Background, new DispatcherOperationCallback(
                delegate(object f)
                {
                    ((DispatcherFrame)f).Continue = false;
                    return null;
                }), frame);
            Dispatcher.PushFrame(frame);
        }

        [DllImport("user32.dll")]
        private static extern bool IsWindowEnabled(IntPtr hWnd);

        [DllImport("user32.dll")]
        private static extern int GetDoubleClickTime();
    }
}
