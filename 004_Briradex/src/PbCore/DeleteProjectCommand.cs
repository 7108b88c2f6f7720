/*
 * Wraps a DeleteProjectParameter as a command-line command; CommandOption is always DeleteProject,
 * whatever the parameter holds.
 */
using PbApplication;

namespace PbCore
{
    /// <summary>
    /// Command-line /delete: a project to load and then delete.
    /// </summary>
    public class DeleteProjectCommand : ICommandLineCmd
    {
        private DeleteProjectParameter m_Parameter;

        public DeleteProjectCommand(DeleteProjectParameter param)
        {
            // Kept exactly as given, so a null param makes Parameter return null.
            m_Parameter = param;
        }

        public ICommandLineParameter Parameter
        {
            get { return m_Parameter; }
        }

        public CommandOption CommandOption
        {
            get { return CommandOption.DeleteProject; }
        }
    }
}
