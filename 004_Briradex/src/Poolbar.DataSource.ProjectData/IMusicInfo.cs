using System.Windows.Media.Imaging;

namespace Poolbar.DataSource.ProjectData
{
    /// <summary>
    /// The tags of a music file: title, artist, album, track number and the embedded cover.
    /// </summary>
    public interface IMusicInfo
    {
        string AlbumName { get; }
        string Artist { get; }
        BitmapSource CoverArt { get; }
        string Title { get; }
        string Track { get; }
    }
}
