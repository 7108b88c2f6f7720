// Wait cursors by key: a page registers its window under a key and the areas inside it switch the
// wait cursor through the key. A key with no registered window gets a hook that sets the wait
// cursor on the main window (for the whole program while there is none).
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Input;
using System.Windows.Threading;

namespace PbCore
{
    public class WndWaitHook : IWndWaitHook
    {
        private static readonly Dictionary<string, WndWaitHook> s_hooks = new Dictionary<string, WndWaitHook>();

        private readonly Window m_window;
        private bool m_isAwaysWait;

        private WndWaitHook(Window window)
        {
            m_window = window;
        }

        public static IWndWaitHook RegisteWindow(Window window, string key)
        {
            UnRegisteWindow(key);
            WndWaitHook hook = new WndWaitHook(window);
            lock (s_hooks)
            {
                s_hooks[key ?? string.Empty] = hook;
            }
            return hook;
        }

        /// <summary>
        /// Drops the key; a wait cursor it still shows is taken away.
        /// </summary>
        public static void UnRegisteWindow(string key)
        {
            WndWaitHook hook;
            lock (s_hooks)
            {
                if (!s_hooks.TryGetValue(key ?? string.Empty, out hook))
                {
                    return;
                }
                s_hooks.Remove(key ?? string.Empty);
            }
            hook.m_isAwaysWait = false;
            hook.ChangeWaitCursor(false);
        }

        public static IWndWaitHook GetWaitHook(string key)
        {
            lock (s_hooks)
            {
                WndWaitHook hook;
                if (!s_hooks.TryGetValue(key ?? string.Empty, out hook))
                {
                    hook = new WndWaitHook(null);
                    s_hooks[key ?? string.Empty] = hook;
                }
                return hook;
            }
        }

        public bool IsAwaysWait
        {
            get { return m_isAwaysWait; }
            set { m_isAwaysWait = value; }
        }

        public void ChangeWaitCursor(bool isWait)
        {
            if (!isWait && m_isAwaysWait)
            {
                return;
            }
            Dispatcher dispatcher = (null != m_window) ? m_window.Dispatcher : (null != Application.Current ? Application.Current.Dispatcher : null);
            if (null == dispatcher)
            {
                return;
            }
            if (!dispatcher.CheckAccess())
            {
                dispatcher.Invoke(new Action<bool>(ChangeWaitCursor), isWait);
                return;
            }
            Cursor cursor = isWait ? Cursors.Wait : null;
            // A key with no window of its own waits on the main window, so a dialog opened over it
            // (the scene adjust) keeps the normal cursor.
            Window window = (null != m_window) ? m_window : Application.Current.MainWindow;
            if (null != window)
            {
                window.Cursor = cursor;
                window.ForceCursor = isWait;
            }
            else
            {
                Mouse.OverrideCursor = cursor;
            }
        }
    }
}
