// Raised once when a background task ends, on the thread that made the task when it has one.
namespace PbCore
{
    public delegate void TaskWorkEndedEventHandler(object sender, TaskWorkEndedEventArgs e);
}
