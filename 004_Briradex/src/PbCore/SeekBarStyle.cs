namespace PbCore
{
    /// <summary>
    /// Look of TimelinePlaySeekBar: in the window, full screen, or the timeline seek bar style
    /// (TimelinePlaySeekBar.ChangeSeekBarStyle keeps the current look for the last).
    /// </summary>
    public enum SeekBarStyle
    {
        Normal,
        FullScreen,
        StyleTimeSeekBar,
    }
}
