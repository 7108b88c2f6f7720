// A button that works in two modes: with a Click handler it is a plain button (its context menu, if
// any, opens with the right button); with a context menu and no Click handler it is a menu button
// whose menu drops down below it on a click.
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace PbControls
{
    public class PolyModeButton : Button
    {
        private int m_ClickHandlerCount;

        public new event RoutedEventHandler Click
        {
            add
            {
                base.Click += value;
                m_ClickHandlerCount++;
            }
            remove
            {
                base.Click -= value;
                m_ClickHandlerCount--;
            }
        }

        public bool IsContextMenuOpen
        {
            get { return null != ContextMenu && ContextMenu.IsOpen; }
            set
            {
                if (null == ContextMenu)
                {
                    return;
                }
                if (value)
                {
                    ContextMenu.PlacementTarget = this;
                    ContextMenu.Placement = PlacementMode.Bottom;
                }
                ContextMenu.IsOpen = value;
            }
        }

        protected override void OnClick()
        {
            base.OnClick();
            if (0 >= m_ClickHandlerCount && null != ContextMenu)
            {
                IsContextMenuOpen = !ContextMenu.IsOpen;
            }
        }
    }
}
