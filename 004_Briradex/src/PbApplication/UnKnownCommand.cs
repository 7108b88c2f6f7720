namespace PbApplication
{
    /// <summary>
    /// Unknow Parameter Processing
    /// </summary>
    public class UnKnownCommand : ICommandLineCmd
    {
        /// <summary>
        /// Typed as UnKnownParameter so only that parameter kind can reach this command, though
        /// Parameter exposes it through the interface.
        /// </summary>
        private UnKnownParameter m_Parameter;

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="param">Target Parameter Data</param>
        public UnKnownCommand(UnKnownParameter param)
        {
            m_Parameter = param;
        }

        /// <summary>
        /// Data
        /// </summary>
        public ICommandLineParameter Parameter
        {
            get
            {
                return m_Parameter;
            }
        }

        /// <summary>
        /// Processing content designation
        /// </summary>
        public CommandOption CommandOption
        {
            get
            {
                // Fixed regardless of the parameter's content, so callers branch on this value to
                // tell unknown arguments apart.
                return CommandOption.UnKnown;
            }
        }
    }
}
