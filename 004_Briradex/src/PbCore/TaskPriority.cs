// The order in which ThreadTaskManager runs waiting tasks: higher first, equal ones as added.
namespace PbCore
{
    public enum TaskPriority
    {
        Normal = 0,
        Medium = 1,
        Higher = 2,
    }
}
