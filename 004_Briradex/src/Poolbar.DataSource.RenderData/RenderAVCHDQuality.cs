/*
 * Values for IRenderOperator.AvchdQuality; an unset field reads as ERAVCQError (zero).
 */
namespace Poolbar.DataSource.RenderData
{
    public enum RenderAVCHDQuality
    {
        ERAVCQError,
        ERAVCQAvcs,
        ERAVCQAvchd222,
        ERAVCQAvchd555,
    }
}
