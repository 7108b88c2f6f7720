// A file dialog that picks existing files (see PbCore.OpenFileDialogManager).
using System.Collections;

namespace Briradex.PoolBar.Dialog.Material
{
    public interface IOpenFileDialog
    {
        /// <summary>
        /// The chosen paths (strings), in the order the dialog gives them.
        /// </summary>
        ArrayList FileNames { get; }

        PbCore.VistaFileDialogResualt Show();
    }
}
