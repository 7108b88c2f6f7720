/*
 * Wraps a single material file string and returns it unchanged, typed as object, through
 * CommandValue.
 */
namespace PbApplication
{
    public class MaterialParameter : ICommandLineParameter
    {
        private string m_MaterialFile = string.Empty;

        public MaterialParameter(string materialFile)
        {
            m_MaterialFile = materialFile;
        }

        public object CommandValue
        {
            get { return m_MaterialFile; }
        }
    }
}
