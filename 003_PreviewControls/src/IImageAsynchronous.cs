namespace PreviewControls
{
    /// <summary>
    /// Loads the pictures of a film roll on a worker thread (ImageAsynchronous). No caller reaches
    /// it through this interface, so it names no members.
    /// </summary>
    public interface IImageAsynchronous
    {
    }
}
