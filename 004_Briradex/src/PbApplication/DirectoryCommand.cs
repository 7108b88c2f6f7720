namespace PbApplication
{
    /// <summary>
    /// Directory Parameter Processing
    /// </summary>
    public class DirectoryCommand : ICommandLineCmd
    {
        /// <summary>
        /// Typed as DirectoryParameter so the CommandValue a caller reads from Parameter is the
        /// ArrayList of materials.
        /// </summary>
        private DirectoryParameter m_Parameter;

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="param">Target Parameter Data</param>
        public DirectoryCommand(DirectoryParameter param)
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
                // Always Directory, which tells callers that Parameter.CommandValue holds the
                // material list.
                return CommandOption.Directory;
            }
        }
    }
}
