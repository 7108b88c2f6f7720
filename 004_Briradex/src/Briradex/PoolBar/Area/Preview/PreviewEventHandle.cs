using System.Windows;
using System.Windows.Controls;

namespace Briradex.PoolBar.Area.Preview
{
    /// <summary>
    /// Handlers receive PlayEventArgs.
    /// </summary>
    public delegate void PreviewEventHandler(
        //Editor Source object
        object sender,
        //Event Args
        PlayEventArgs e
        );
}
