namespace PbCore
{
    /// <summary>
    /// State of the software update started from the menu: none yet, the updater running, or
    /// downloading.
    /// </summary>
    public enum DownloadType
    {
        State_Idle,
        State_Exec,
        downloading,
    }
}
