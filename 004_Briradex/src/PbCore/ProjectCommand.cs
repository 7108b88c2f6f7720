/*
 * Wraps the parsed project-file parameter as a command-line command: Parameter hands back the
 * ProjectParameter given to the constructor, and CommandOption always reports
 * CommandOption.Project.
 */
using PbApplication;

namespace PbCore
{
    /// <summary>
    /// Command-line project file (.vmp).
    /// </summary>
    public class ProjectCommand : ICommandLineCmd
    {
        private ProjectParameter m_Parameter;

        public ProjectCommand(ProjectParameter param)
        {
            m_Parameter = param;
        }

        public ICommandLineParameter Parameter
        {
            get { return m_Parameter; }
        }

        public CommandOption CommandOption
        {
            get { return CommandOption.Project; }
        }
    }
}
