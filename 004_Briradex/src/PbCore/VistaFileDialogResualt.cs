// The answer of a file dialog; the code compares against both spellings of OK, which are one value.
namespace PbCore
{
    public enum VistaFileDialogResualt
    {
        Cancel = 0,
        OK = 1,
        Ok = OK,
    }
}
