namespace Briradex.PoolBar.Area.Preview
{
    /// <summary>
    /// Handlers receive StoryBoradAreaEventArgs.
    /// </summary>
    public delegate void StoryBoardAreaEventHandler(
        object sender,
        StoryBoradAreaEventArgs e
        );
}
