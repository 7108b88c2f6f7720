using System.Windows.Controls;

namespace PbCore
{
    // Raised by VirtualizingWrapPanel each time it places a realized item container.
    public delegate void ArrangePanelChildEventHandler(Control changeControl, int childIndex, double posX, double posY, double childWidth, double childHeight);
}
