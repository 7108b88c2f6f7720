namespace Poolbar.DataSource.RenderData
{
    /// <summary>
    /// Whether the engine enhances the picture; EnhanceVideoOn is the export code's name for
    /// EEVEnhance.
    /// </summary>
    public enum RenderEnhanceVideo
    {
        EEVNoEnhance = 0,
        EEVEnhance = 1,
        EnhanceVideoOn = EEVEnhance,
    }
}
