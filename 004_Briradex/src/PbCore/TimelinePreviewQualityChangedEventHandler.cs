/*
 * Unlike standard event handlers, this one receives no sender, only the arguments.
 */
namespace PbCore
{
    public delegate void TimelinePreviewQualityChangedEventHandler(TimelinePreviewQualityChangedEventArgs e);
}
