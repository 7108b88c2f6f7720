// Progress state shown on the task bar button (see Taskbar).
namespace PbControls
{
    public enum TaskbarButtonProgressState
    {
        None,
        Normal,
    }
}
