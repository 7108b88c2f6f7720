using PbApplication;

namespace PbCore
{
    /// <summary>
    /// The temporary project's path and whether it is deleted after loading.
    /// </summary>
    public class TempProjectParameter : ICommandLineParameter
    {
        private TempProjectParameterArgs m_Value;

        public TempProjectParameter(TempProjectParameterArgs value)
        {
            m_Value = value;
        }

        public object CommandValue
        {
            get { return m_Value; }
        }
    }
}
