// Which button of the play button group gets the focus.
namespace PbCore
{
    public enum ButtonFocusedOption
    {
        Forward,
        Backward,
        Play,
        Pause,
        Mute,
    }
}
