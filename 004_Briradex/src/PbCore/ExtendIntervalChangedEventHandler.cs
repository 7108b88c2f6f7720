/*
 * Handles a change of the expanded-video step length; it passes no sender.
 */
namespace PbCore
{
    public delegate void ExtendIntervalChangedEventHandler(ExtendIntervalChangedEventArgs e);
}
