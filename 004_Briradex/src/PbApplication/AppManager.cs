namespace PbApplication
{
    /// <summary>
    /// Gives the code the running program object.
    /// </summary>
    public static class AppManager
    {
        public static PoolBarApp CurrentApp { get; internal set; }
    }
}
