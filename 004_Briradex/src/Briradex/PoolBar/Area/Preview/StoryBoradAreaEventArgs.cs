using System;

namespace Briradex.PoolBar.Area.Preview
{
    /// <summary>
    /// Handlers receive StoryBoradAreaEventArgs.
    /// </summary>
    public delegate void StoryBoardAreaEventHandler(
        object sender,
        StoryBoradAreaEventArgs e
        );

    /// <summary>
    /// Carries the timeline range of the scene an event is about.
    /// </summary>
    public class StoryBoradAreaEventArgs : EventArgs
    {
        public StoryBoradAreaEventArgs(Poolbar.DataSource.ProjectData.IRange range)
        {
            Range = range;
        }

        public Poolbar.DataSource.ProjectData.IRange Range { get; private set; }
    }
}
