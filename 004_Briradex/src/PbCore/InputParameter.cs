using System.Collections;
using PbApplication;

namespace PbCore
{
    /// <summary>
    /// The playlist paths (an ArrayList of strings).
    /// </summary>
    public class InputParameter : ICommandLineParameter
    {
        private ArrayList m_Value;

        public InputParameter(ArrayList value)
        {
            m_Value = value;
        }

        public object CommandValue
        {
            get { return m_Value; }
        }
    }
}
