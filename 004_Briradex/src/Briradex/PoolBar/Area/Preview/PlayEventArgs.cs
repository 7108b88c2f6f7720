// The frame the player is at when it raises a preview event.
using System;

namespace Briradex.PoolBar.Area.Preview
{
    public class PlayEventArgs : EventArgs
    {
        public ulong CurrentFrameIndex { get; set; }
    }
}
