// The two looks of a ChangeButtonBase (play/pause, expand/close).
namespace PbControls
{
    public enum ChangeStatus
    {
        Normal,
        Close,
    }
}
