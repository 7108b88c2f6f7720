/*
 * Handler signature for the load-end notice; unlike EventHandler, it takes no sender.
 */
namespace PbCore
{
    public delegate void LoadProjectEndEventHandler(LoadProjectEndEventArgs e);
}
