using PbApplication;

namespace PbCore
{
    /// <summary>
    /// Shop demonstration mode; it carries no value.
    /// </summary>
    public class ShopDemoCommand : ICommandLineCmd
    {
        public ICommandLineParameter Parameter
        {
            get { return null; }
        }

        public CommandOption CommandOption
        {
            get { return CommandOption.ShopDemo; }
        }
    }
}
