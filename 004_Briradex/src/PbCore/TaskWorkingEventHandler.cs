// Raised by a background task on the task thread for each piece of work it finishes.
namespace PbCore
{
    public delegate void TaskWorkingEventHandler(object sender, TaskWorkingEventArgs e);
}
