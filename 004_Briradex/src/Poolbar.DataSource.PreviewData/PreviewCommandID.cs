namespace Poolbar.DataSource.PreviewData
{
    /// <summary>
    /// Start: cue to a frame (Param1) and play, with the 3D display option (Param2). Cue: seek to
    /// a frame. StartFWDPlay: play at a speed (Param1; negative plays backward). End: close the
    /// player. PreviewWindowToFullScreen: display option (Param1) and 3D flag (Param2).
    /// </summary>
    public enum PreviewCommandID
    {
        Start,
        Play,
        Pause,
        Stop,
        Cue,
        StartFWDPlay,
        End,
        PreviewWindowToFullScreen,
    }
}
