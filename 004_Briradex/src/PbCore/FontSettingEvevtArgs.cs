using System;

namespace PbCore
{
    /// <summary>
    /// Arguments of a font setting event; it carries nothing beyond the event itself.
    /// </summary>
    public class FontSettingEvevtArgs : EventArgs
    {
    }
}
