namespace PreviewControls
{
    /// <summary>
    /// Loads the pictures of a film roll on a worker thread.
    /// </summary>
    public interface IImageAsynchronous
    {
        bool IsFinished { get; }

        void Start();

        void StartByIndex();

        void Stop();
    }
}
