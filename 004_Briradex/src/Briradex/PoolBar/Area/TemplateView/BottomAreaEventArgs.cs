using System;

namespace Briradex.PoolBar.Area.TemplateView
{
    /// <summary>
    /// Handlers receive BottomAreaEventArgs.
    /// </summary>
    public delegate void PBottomAreaHandler(
        object sender,
        BottomAreaEventArgs args
        );

    /// <summary>
    /// The volume state of the bottom area: a new slider value or the mute switch.
    /// </summary>
    public class BottomAreaEventArgs : EventArgs
    {
        public bool IsMute { get; set; }
        public bool IsValueChanged { get; set; }
        public double NewValue { get; set; }
    }
}
