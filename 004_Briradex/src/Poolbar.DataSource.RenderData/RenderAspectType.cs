/*
 * Values for IRenderOperator.AspectType; an unset field reads as ERATUnknown (zero).
 */
namespace Poolbar.DataSource.RenderData
{
    public enum RenderAspectType
    {
        ERATUnknown,
        ERATWidescreen,
        ERATWideScreen1610,
        ERATStandard,
    }
}
