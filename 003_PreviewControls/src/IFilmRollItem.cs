using System.Windows.Media;

namespace PreviewControls
{
    /// <summary>
    /// One frame of a film roll: ImageAsynchronous loads its picture through the cache and sets
    /// ImageSource (from its worker thread).
    /// </summary>
    public interface IFilmRollItem
    {
        ImageSource ImageSource { set; }

        FlimPriority Priority { get; }

        IImageCacheItem CreateImageItem();
    }
}
