/*
 * The signature a preview-end callback takes: the sender and the preview details.
 */
namespace Poolbar.DataSource.PreviewData
{
    public delegate void PreviewEndHandler(object Sender, IPreviewEventArgs Param);
}
