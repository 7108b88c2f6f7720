using System.Windows;
using System.Windows.Controls;

namespace Sony.PELVOVAN.VMC.FrameUI
{
    /// <summary>
    /// Delete the state data
    /// </summary>
    public delegate void DeleteStateItem(StateEnum state);
}
