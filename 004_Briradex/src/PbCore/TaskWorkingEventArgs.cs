// Progress of a background task (see ThreadTaskManager); the tasks pass their own kinds.
using System;

namespace PbCore
{
    public class TaskWorkingEventArgs : EventArgs
    {
    }
}
