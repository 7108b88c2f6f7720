// A file dialog that names a file to save (see PbCore.OpenFileDialogManager).
namespace Briradex.PoolBar.Dialog.Material
{
    public interface ISaveFileDialog
    {
        string SaveFileName { get; }

        PbCore.VistaFileDialogResualt Show();
    }
}
