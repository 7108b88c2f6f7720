/*
 * Abstract WPF user control base whose subclasses implement SetItemSelected for a ulong item
 * index; the protected Raise methods take new and old indexes and, for clicks, a Windows Forms
 * mouse button.
 */
using System.Windows.Controls;
using System.Windows.Forms;

namespace Briradex.PoolBar.Area.Preview
{
    public abstract class StoryBoradArea : System.Windows.Controls.UserControl
    {
        public abstract void SetItemSelected(ulong index);
        protected void RaiseItemDBClickEvent(ulong newIndex, ulong oldIndex, MouseButtons mouseButton)
        {}

        protected void RaiseItemMouseClickEvent(ulong newIndex, ulong oldIndex, MouseButtons mouseButton)
        { }

        protected void RaiseItemSelectChangedEvent(ulong newIndex, ulong oldIndex)
        { }
    }
}
