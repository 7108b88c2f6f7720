/*
 * The signature a preview-error callback takes: the sender and the preview details.
 */
namespace Poolbar.DataSource.PreviewData
{
    public delegate void PreviewErrorHandler(object Sender, IPreviewEventArgs Param);
}
