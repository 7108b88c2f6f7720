/*
 * Handler signature for the load-begin notice: no sender, only args carrying Cancel.
 */
namespace PbCore
{
    public delegate void LoadProjectBeginEventHandler(LoadProjectBeginEventArgs e);
}
