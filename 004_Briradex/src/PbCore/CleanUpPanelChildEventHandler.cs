using System.Windows.Controls;

namespace PbCore
{
    // Raised by VirtualizingWrapPanel when it removes an item container that scrolled out of view.
    public delegate void CleanUpPanelChildEventHandler(Control changeControl, int childIndex);
}
