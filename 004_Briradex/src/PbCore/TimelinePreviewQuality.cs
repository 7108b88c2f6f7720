namespace PbCore
{
    /// <summary>
    /// Preview quality in three steps. The main window menu names them Low/Medium/High, the player
    /// context menu Lower/Upper/ExtraUpper and the old menu area Standard/High/ExtraHigh; the
    /// first two sets are the same steps. The old menu's High is the main window's top step, so
    /// its ExtraHigh is never reported.
    /// </summary>
    public enum TimelinePreviewQuality
    {
        Low = 0,
        Medium = 1,
        High = 2,
        ExtraHigh = 3,
        Lower = Low,
        Upper = Medium,
        ExtraUpper = High,
        Standard = Low,
    }
}
