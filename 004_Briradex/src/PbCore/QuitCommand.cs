using PbApplication;

namespace PbCore
{
    /// <summary>
    /// Command-line quit switch; it carries no value.
    /// </summary>
    public class QuitCommand : ICommandLineCmd
    {
        public ICommandLineParameter Parameter
        {
            get { return null; }
        }

        public CommandOption CommandOption
        {
            get { return CommandOption.Quit; }
        }
    }
}
