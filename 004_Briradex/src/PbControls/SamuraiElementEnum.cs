namespace PbControls
{
    /// <summary>
    /// Analysis abilities ("skills") of the music and scene analysis engine that the program asks
    /// for before using them.
    /// </summary>
    public enum SamuraiElementEnum
    {
        CHECK_ELE09_E,
        SkSubtitle,
    }
}
