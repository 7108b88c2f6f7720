// Whether a search-condition toggle (button or menu item) is pressed.
namespace PbCore
{
    public enum ConditionControlStatus
    {
        Release,
        Pressed,
    }
}
