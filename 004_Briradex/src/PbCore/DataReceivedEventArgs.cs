using System;
using System.Collections.ObjectModel;

namespace PbCore
{
    /// <summary>
    /// What a second start of the program handed over: its command-line arguments.
    /// </summary>
    public class DataReceivedEventArgs : EventArgs
    {
        private readonly ReadOnlyCollection<string> m_arguments;

        public DataReceivedEventArgs(string[] arguments)
        {
            m_arguments = new ReadOnlyCollection<string>(arguments ?? new string[0]);
        }

        public ReadOnlyCollection<string> Arguments
        {
            get { return m_arguments; }
        }
    }
}
