/*
 * Matches a path's lower-cased extension against fixed lists chosen by FileType. CheckFile first
 * requires the file to exist and then defers to IsOfType, which looks only at the name.
 */
using System;
using System.IO;

namespace PbCore
{
    /// <summary>
    /// Tells whether a path names an existing file of a given kind, by its extension.
    /// </summary>
    public static class FileChecker
    {
        private static readonly string[] PICTURE_EXTENSIONS = { ".jpg", ".jpeg", ".png", ".bmp", ".gif", ".tif", ".tiff", ".mpo" };
        private static readonly string[] VIDEO_EXTENSIONS = { ".mpg", ".mpeg", ".m2ts", ".mts", ".m2t", ".mp4", ".mov", ".avi", ".wmv", ".mod" };
        /// <summary>
        /// .mp4 is on both the video and music lists, so an .mp4 path passes both SupportFile and
        /// Music.
        /// </summary>
        private static readonly string[] MUSIC_EXTENSIONS = { ".wav", ".mp3", ".wma", ".m4a", ".mp4", ".ac3", ".oma", ".aa3" };
        private const string PROJECT_EXTENSION = ".vmp";
        private const string PLAYLIST_EXTENSION = ".mpl";

        public static bool CheckFile(string path, FileType fileType)
        {
            // A null, empty or missing path gives false before any extension check.
            if (string.IsNullOrEmpty(path) || !File.Exists(path))
            {
                return false;
            }
            return IsOfType(path, fileType);
        }

        /// <summary>
        /// True when the extension of the path belongs to the kind; the file itself is not looked
        /// at.
        /// </summary>
        public static bool IsOfType(string path, FileType fileType)
        {
            string extension;
            try
            {
                // Lower-casing makes the match case-insensitive: photo.JPG gives .jpg and passes
                // SupportFile. If the path has invalid characters, an ArgumentException is turned
                // into false.
                extension = Path.GetExtension(path).ToLowerInvariant();
            }
            catch (ArgumentException)
            {
                return false;
            }
            switch (fileType)
            {
                case FileType.SupportFile:
                    return Array.IndexOf(PICTURE_EXTENSIONS, extension) >= 0 || Array.IndexOf(VIDEO_EXTENSIONS, extension) >= 0;
                case FileType.VMCreatorProject:
                    return PROJECT_EXTENSION == extension;
                case FileType.Music:
                    return Array.IndexOf(MUSIC_EXTENSIONS, extension) >= 0;
                case FileType.PlayList:
                    return PLAYLIST_EXTENSION == extension;
                // Any FileType value without its own case gives false.
                default:
                    return false;
            }
        }
    }
}
