/*
 * Handler for preview size changes; it gets only the event arguments, no sender.
 */
namespace PbCore
{
    public delegate void PreviewSizeOptionChangedEventHandler(PreviewSizeOptionChangedEventArgs e);
}
