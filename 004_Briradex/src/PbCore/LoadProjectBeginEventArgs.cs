using System;

namespace PbCore
{
    /// <summary>
    /// A project is about to be loaded; a listener sets Cancel to stop the load.
    /// </summary>
    public class LoadProjectBeginEventArgs : EventArgs
    {
        public bool Cancel { get; set; }
    }
}
