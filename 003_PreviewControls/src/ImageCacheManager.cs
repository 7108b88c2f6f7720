using System.Collections.Generic;
using System.Windows.Media;

namespace PreviewControls
{
    /// <summary>
    /// Keeps the film-roll pictures made so far, by the item's key. GetImage gives the kept picture
    /// whatever size it was made at (fast); GetAccurateImage gives one made at exactly the size
    /// asked. The oldest pictures are dropped past MAX_COUNT. Called from worker threads.
    /// </summary>
    public static class ImageCacheManager
    {
        private const int MAX_COUNT = 300;

        private class CacheEntry
        {
            public ImageSource Image;
            public uint Width;
            public uint Height;
        }

        private static readonly object m_lock = new object();
        private static readonly Dictionary<string, CacheEntry> m_entries = new Dictionary<string, CacheEntry>();
        private static readonly Queue<string> m_order = new Queue<string>();

        public static ImageSource GetImage(IImageCacheItem item, uint width, uint height)
        {
            return GetImage(item, width, height, false);
        }

        public static ImageSource GetAccurateImage(IImageCacheItem item, uint width, uint height)
        {
            return GetImage(item, width, height, true);
        }

        private static ImageSource GetImage(IImageCacheItem item, uint width, uint height, bool accurate)
        {
            if (item == null)
            {
                return null;
            }
            string key = item.CacheKey;
            lock (m_lock)
            {
                CacheEntry entry;
                if (m_entries.TryGetValue(key, out entry)
                    && (!accurate || (entry.Width == width && entry.Height == height)))
                {
                    return entry.Image;
                }
            }

            ImageSource image = item.CreateImage(width, height);
            // Made on a worker thread, the picture must be frozen to be shown on the UI thread.
            if (image != null && image.CanFreeze)
            {
                image.Freeze();
            }
            lock (m_lock)
            {
                if (!m_entries.ContainsKey(key))
                {
                    m_order.Enqueue(key);
                }
                m_entries[key] = new CacheEntry { Image = image, Width = width, Height = height };
                while (m_order.Count > MAX_COUNT)
                {
                    m_entries.Remove(m_order.Dequeue());
                }
            }
            return image;
        }
    }
}
