using System.Windows.Media;

namespace PreviewControls
{
    /// <summary>
    /// A picture ImageCacheManager can keep: a key that names it (e.g. file and frame) and the
    /// way to make it at a size.
    /// </summary>
    public interface IImageCacheItem
    {
        string CacheKey { get; }

        ImageSource CreateImage(uint width, uint height);
    }
}
