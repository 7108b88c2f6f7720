using System;
using PbCore;

namespace Briradex.PoolBar.Area.Preview
{
    /// <summary>
    /// Handlers receive FontSettingEvevtArgs.
    /// </summary>
    public delegate void FontSettingEventHander(
        object sender,
        FontSettingEvevtArgs e
        );

    /// <summary>
    /// Arguments of a font setting event; it carries nothing beyond the event itself.
    /// </summary>
    public class FontSettingEvevtArgs : EventArgs
    {
    }
}
