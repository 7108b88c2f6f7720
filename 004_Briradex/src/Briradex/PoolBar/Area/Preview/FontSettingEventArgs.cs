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
}
