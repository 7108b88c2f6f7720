// The update command (update or home page) whose external run failed.
using System;

namespace PbCore
{
    public class ErrorEventArgs : EventArgs
    {
        private readonly PelvovanUpdateCommand m_command;

        public ErrorEventArgs(PelvovanUpdateCommand command)
        {
            m_command = command;
        }

        public PelvovanUpdateCommand Command
        {
            get { return m_command; }
        }
    }
}
