namespace Poolbar.HelperFacade
{
    /// <summary>
    /// Whether the music analysis ("Samurai") has results for a file.
    /// </summary>
    public enum samurai_state
    {
        SAMURAI_STATE_NONE,
        SAMURAI_STATE_FINISHED,
    }
}
