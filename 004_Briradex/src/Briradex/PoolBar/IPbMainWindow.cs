using System.Windows;
using System.Windows.Controls;

namespace Briradex.PoolBar {
    /// <summary>
    /// PoolBar main window interface
    /// </summary>
    internal interface IPbMainWindow {

        /// <summary>
        /// Read-only through this interface.
        /// </summary>
        bool HasChildDialogShowing {
            get;
        }

    }

}
