/*
 * The one command a RenderCommand can carry: RENDER_START.
 */
namespace Poolbar.DataSource.RenderData
{
    public enum RenderCommandID
    {
        RENDER_START,
    }
}
