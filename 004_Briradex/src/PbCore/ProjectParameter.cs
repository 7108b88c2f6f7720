/*
 * Holds the project file path given on the command line and returns it unchanged, untyped, as
 * CommandValue.
 */
using PbApplication;

namespace PbCore
{
    /// <summary>
    /// The project file path.
    /// </summary>
    public class ProjectParameter : ICommandLineParameter
    {
        private string m_Value;

        public ProjectParameter(string value)
        {
            m_Value = value;
        }

        public object CommandValue
        {
            get { return m_Value; }
        }
    }
}
