// A background task has finished all its work.
using System;

namespace PbCore
{
    public class TaskWorkEndedEventArgs : EventArgs
    {
    }
}
