/*
 * Flick callbacks keyed by StateEnum, a sort order, and a flag set of flick directions.
 */
using System;

namespace Sony.PELVOVAN.VMC.FrameUI
{
    public delegate void SetFlickable(StateEnum state,bool canFlick);
    public delegate void FlickTo(StateEnum state);
    public delegate void FlickToNextOrPrevious();
    public enum SortMode
    {
        New_To_Old = 1,
        Old_To_New=2,
    }
    /// <summary>
    /// geometrical direction
    /// </summary>
    [Flags]
    public enum FlickDirection : uint
    {
        /// <summary>
        /// Each direction is its own hex digit, so Left | Up is 0x101.
        /// </summary>
        None = 0x0,
        Left = 0x1,
        Right = 0x10,
        Up = 0x100,
        Down = 0x1000,
    }
}
