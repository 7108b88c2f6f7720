namespace PbCore
{
    /// <summary>
    /// The state of a player. The player area speaks of Play/Pause/Stop/Foward/Backward, the edit
    /// page and the full-screen window of Playing/Paused/Stopped/FastForwarding/Rewinding: those
    /// pairs are the same states. StartUp, EndInit and FullScreenMode are commands of the player
    /// area; Nothing is "no status".
    /// </summary>
    public enum PlayStatus
    {
        Pause = 0,
        Play,
        Stop,
        Foward,
        Backward,
        SlowFoward,
        SlowBackward,
        StartUp,
        EndInit,
        FullScreenMode,
        Nothing,
        Pausing,
        AutoPlaying,
        FastForwardPaused,
        RewindPaused,
        Stopping,
        Paused = Pause,
        Playing = Play,
        Stopped = Stop,
        FastForwarding = Foward,
        Rewinding = Backward,
    }
}
