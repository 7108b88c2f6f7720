namespace PbCore
{
    /// <summary>
    /// The user's storage on a web service with personal space, in bytes.
    /// </summary>
    public interface IUserInfo
    {
        double MaxStorage { get; }
        double UsedSpace { get; }
    }
}
