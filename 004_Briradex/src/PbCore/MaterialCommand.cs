/*
 * Wraps a MaterialParameter as a command-line command: the constructor stores it, Parameter hands
 * it back, and CommandOption always reports Material.
 */
using PbApplication;

namespace PbCore
{
    /// <summary>
    /// Command-line photo or video file.
    /// </summary>
    public class MaterialCommand : ICommandLineCmd
    {
        private MaterialParameter m_Parameter;

        public MaterialCommand(MaterialParameter param)
        {
            m_Parameter = param;
        }

        public ICommandLineParameter Parameter
        {
            get { return m_Parameter; }
        }

        public CommandOption CommandOption
        {
            get { return CommandOption.Material; }
        }
    }
}
