namespace PbCore
{
    /// <summary>
    /// How long a remembered item (PositonItemContainer) is kept: for the running session only.
    /// </summary>
    public enum ItemLifetime
    {
        Temporary,
    }
}
