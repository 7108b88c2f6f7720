/*
 * Pairs the /input option with its InputParameter; the parameter given at construction is handed
 * back unchanged as Parameter.
 */
using PbApplication;

namespace PbCore
{
    /// <summary>
    /// Command-line /input: the playlists that follow the switch.
    /// </summary>
    public class InputCommand : ICommandLineCmd
    {
        private InputParameter m_Parameter;

        public InputCommand(InputParameter param)
        {
            m_Parameter = param;
        }

        public ICommandLineParameter Parameter
        {
            get { return m_Parameter; }
        }

        public CommandOption CommandOption
        {
            // Fixed, whatever the parameter holds.
            get { return CommandOption.Input; }
        }
    }
}
