/*
 * Exposes a music channel's track read-only. MusicData implements it by taking every value in its
 * constructor and keeping it unchanged afterwards.
 */
namespace Poolbar.DataSource.MusicData
{
    /// <summary>
    /// A track of a music channel: file, name, artist, length in milliseconds and its picture.
    /// </summary>
    public interface IMusicData
    {
        string Artist { get; }
        long Duration { get; }
        string Filename { get; }
        string MusicName { get; }
        string ThumbnailPath { get; }
    }

    internal class MusicData : IMusicData
    {
        /// <summary>
        /// No value is checked: nulls, empty names or a negative duration are kept as given.
        /// </summary>
        public MusicData(string filename, string musicName, string artist, long duration, string thumbnailPath)
        {
            Filename = filename;
            MusicName = musicName;
            Artist = artist;
            Duration = duration;
            ThumbnailPath = thumbnailPath;
        }

        public string Artist { get; private set; }
        public long Duration { get; private set; }
        public string Filename { get; private set; }
        public string MusicName { get; private set; }
        public string ThumbnailPath { get; private set; }
    }
}
