/*
 * Preview window states; the only value defined is Iddle.
 */
namespace Poolbar.DataSource.PreviewData
{
    public enum PreviewWindowState
    {
        Iddle,
    }
}
