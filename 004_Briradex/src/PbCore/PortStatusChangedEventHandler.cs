/*
 * Handler for PortStateManager.PortStatusChanged; e.IsConnect tells connection or removal.
 */
namespace PbCore
{
    public delegate void PortStatusChangedEventHandler(object sender, PortStatusChangedEventArgs e);
}
