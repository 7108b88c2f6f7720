namespace PbCore
{
    /// <summary>
    /// The preview shown at its own pixel size or fitted to the window; the player menu and the
    /// old menu area name the two differently.
    /// </summary>
    public enum PreviewSizeOption
    {
        ActualPixelsSize = 0,
        FitWindowSize = 1,
        Percent100 = ActualPixelsSize,
        FitWindow = FitWindowSize,
    }
}
