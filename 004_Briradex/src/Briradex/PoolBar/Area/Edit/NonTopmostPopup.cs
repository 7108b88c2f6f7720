// A Popup that stays above its owner window only: WPF popups are topmost windows, so this one drops
// the topmost flag when it opens and brings itself back up when the owner window is activated.
using System;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Controls.Primitives;
using System.Windows.Interop;

namespace Briradex.PoolBar.Area.Edit
{
    public class NonTopmostPopup : Popup
    {
        /// <summary>
        /// HWND_TOP places the popup above every other non-topmost window, which after
        /// OnOwnerActivated includes the owner that has just come to the front.
        /// </summary>
        private static readonly IntPtr HWND_TOP = IntPtr.Zero;
        /// <summary>
        /// HWND_NOTOPMOST takes the window out of the topmost band and puts it above all
        /// non-topmost windows.
        /// </summary>
        private static readonly IntPtr HWND_NOTOPMOST = new IntPtr(-2);
        private const uint SWP_NOSIZE = 0x0001;
        private const uint SWP_NOMOVE = 0x0002;
        /// <summary>
        /// Without SWP_NOACTIVATE, reordering would take the keyboard focus away from the owner
        /// window.
        /// </summary>
        private const uint SWP_NOACTIVATE = 0x0010;
        private const uint SWP_NOOWNERZORDER = 0x0200;

        [DllImport("user32.dll")]
        private static extern bool SetWindowPos(IntPtr hWnd, IntPtr hWndInsertAfter, int x, int y, int cx, int cy, uint flags);

        /// <summary>
        /// Set at the first Loaded that finds a window and cleared at Unloaded. While it is null,
        /// owner activation has no effect on the popup.
        /// </summary>
        private Window m_Owner;

        public NonTopmostPopup()
        {
            Loaded += OnLoaded;
            Unloaded += OnUnloaded;
        }

        protected override void OnOpened(EventArgs e)
        {
            base.OnOpened(e);
            SetPopupZOrder(HWND_NOTOPMOST);
        }

        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            // Loaded can be raised more than once. This guard keeps Activated from being
            // subscribed twice.
            if (null != m_Owner)
            {
                return;
            }
            m_Owner = Window.GetWindow(this);
            if (null != m_Owner)
            {
                m_Owner.Activated += OnOwnerActivated;
            }
        }

        private void OnUnloaded(object sender, RoutedEventArgs e)
        {
            if (null != m_Owner)
            {
                m_Owner.Activated -= OnOwnerActivated;
                // Clearing it lets a later Loaded find the window again, which may be a different
                // one.
                m_Owner = null;
            }
        }

        private void OnOwnerActivated(object sender, EventArgs e)
        {
            // A closed popup has no window of its own to raise.
            if (IsOpen)
            {
                SetPopupZOrder(HWND_TOP);
            }
        }

        private void SetPopupZOrder(IntPtr insertAfter)
        {
            if (null == Child)
            {
                return;
            }
            // The Child is hosted in the popup's own window, so its HwndSource gives that window's
            // handle, not the owner's.
            HwndSource source = PresentationSource.FromVisual(Child) as HwndSource;
            if (null != source)
            {
                // The zero position and size are ignored because of SWP_NOMOVE and SWP_NOSIZE.
                SetWindowPos(source.Handle, insertAfter, 0, 0, 0, 0, SWP_NOMOVE | SWP_NOSIZE | SWP_NOACTIVATE | SWP_NOOWNERZORDER);
            }
        }
    }
}
