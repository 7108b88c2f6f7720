using System;

namespace PbCore
{
    /// <summary>
    /// The step length of expanded videos changed; OldExtendMsec is the length before (ms).
    /// </summary>
    public class ExtendIntervalChangedEventArgs : EventArgs
    {
        public ExtendIntervalChangedEventArgs(ulong oldExtendMsec)
        {
            OldExtendMsec = oldExtendMsec;
        }

        public ulong OldExtendMsec { get; private set; }
    }
}
