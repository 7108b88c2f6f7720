/*
 * The signature every RenderHandler event uses: the sender and the render details.
 */
namespace Poolbar.DataSource.RenderData
{
    public delegate void RenderEventHandler(object Sender, IRenderEventArgs Param);
}
