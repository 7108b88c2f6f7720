namespace Poolbar.DataSource
{
    /// <summary>
    /// Stops a running engine process (a render); the process then reports it was cancelled.
    /// </summary>
    public interface IProcessControl
    {
        void Cancel();
    }
}
