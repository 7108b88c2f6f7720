// Stand-in for the video engine's media reading (its decoders). The length of a video or audio
// file is read from the file's headers by TagLib (WAV, MP3, WMA, MP4/M4A/MOV, AVI, MPEG, ...), or
// is unknown (-1). A thumbnail of a picture is decoded by WPF; anything WPF cannot decode (a
// video) gives a black picture of the asked size, since no frame decoder is here.
using System;
using System.IO;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace Poolbar.Timeline
{
    public static class MediaInfo
    {
        /// <summary>
        /// The play length in milliseconds, -1 when it can't be read.
        /// </summary>
        public static long GetLength(string path)
        {
            if (string.IsNullOrEmpty(path) || !File.Exists(path))
            {
                return -1;
            }
            try
            {
                using (TagLib.File file = TagLib.File.Create(path))
                {
                    if (null == file.Properties || file.Properties.Duration <= TimeSpan.Zero)
                    {
                        return -1;
                    }
                    return (long)file.Properties.Duration.TotalMilliseconds;
                }
            }
            catch (Exception ex) when (ex is TagLib.UnsupportedFormatException || ex is TagLib.CorruptFileException
                || ex is IOException || ex is UnauthorizedAccessException || ex is ArgumentException)
            {
                return -1;
            }
        }

        /// <summary>
        /// The picture of a file at the given width (height kept in proportion); a black picture
        /// of width x height when the file can't be decoded.
        /// </summary>
        public static BitmapSource GetThumbnail(string path, int width, int height)
        {
            if (!string.IsNullOrEmpty(path) && File.Exists(path))
            {
                try
                {
                    BitmapImage image = new BitmapImage();
                    image.BeginInit();
                    image.CacheOption = BitmapCacheOption.OnLoad;
                    image.UriSource = new Uri(Path.GetFullPath(path));
                    image.DecodePixelWidth = width;
                    image.EndInit();
                    image.Freeze();
                    return image;
                }
                catch (Exception ex) when (ex is NotSupportedException || ex is IOException
                    || ex is FileFormatException || ex is UnauthorizedAccessException || ex is ArgumentException)
                {
                }
            }
            int w = Math.Max(1, width);
            int h = Math.Max(1, height);
            BitmapSource blank = BitmapSource.Create(w, h, 96, 96, PixelFormats.Bgr32, null, new byte[w * h * 4], w * 4);
            blank.Freeze();
            return blank;
        }
    }
}
