/*
 * Values for IRenderOperator.Mpeg2Quality; an unset field reads as ERMPEG2QError (zero).
 */
namespace Poolbar.DataSource.RenderData
{
    public enum RenderMPEG2Quality
    {
        ERMPEG2QError,
        ERMPEG2QTv,
        ERMPEG2QHd,
        ERMPEG2QHigh,
    }
}
