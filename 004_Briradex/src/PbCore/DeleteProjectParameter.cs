using PbApplication;

namespace PbCore
{
    /// <summary>
    /// The path of the project to load and delete.
    /// </summary>
    public class DeleteProjectParameter : ICommandLineParameter
    {
        private string m_Value;

        public DeleteProjectParameter(string value)
        {
            m_Value = value;
        }

        public object CommandValue
        {
            get { return m_Value; }
        }
    }
}
