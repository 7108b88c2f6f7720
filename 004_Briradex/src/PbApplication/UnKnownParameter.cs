namespace PbApplication
{
    /// <summary>
    /// An argument that is no known switch, material, project or folder.
    /// </summary>
    public class UnKnownParameter : ICommandLineParameter
    {
        private string m_Value;

        public UnKnownParameter(string value)
        {
            m_Value = value;
        }

        public object CommandValue
        {
            get { return m_Value; }
        }
    }
}
