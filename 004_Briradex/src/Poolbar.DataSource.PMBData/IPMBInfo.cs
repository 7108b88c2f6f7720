namespace Poolbar.DataSource.PMBData
{
    /// <summary>
    /// What the photo library (PMB) knows of a registered file: its date, as shown with the
    /// material.
    /// </summary>
    public interface IPMBInfo
    {
        string DateTime { get; }
    }
}
