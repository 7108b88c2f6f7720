namespace PbCore
{
    /// <summary>
    /// What the updater was doing when it reported an error through
    /// PbPelvovanUpdateManager.OccurErrored.
    /// </summary>
    public enum PelvovanUpdateCommand
    {
        Update5,
        Update5Runtime,
        RestartUpdate5,
        CancelMail,
        RetryMail,
        SendMailRetry,
    }
}
