using System;

namespace PbCore
{
    /// <summary>
    /// A project load has ended; Success tells whether it worked.
    /// </summary>
    public class LoadProjectEndEventArgs : EventArgs
    {
        public LoadProjectEndEventArgs(bool success)
        {
            Success = success;
        }

        public bool Success { get; private set; }
    }
}
