/*
 * Opens a music file with TagLib once, when the object is made, and answers each property as text
 * through GetProperty. If TagLib cannot open the file, m_File stays null, the tags and length read
 * as empty strings, and the protection check answers no. Protection is found apart from TagLib, by
 * opening the file again by its path and searching its start for a fixed byte pattern; only
 * Windows Media (ASF) files are searched. After Dispose, reads behave as for a file that could not
 * be opened.
 */
using System;
using System.Globalization;
using System.IO;

namespace Poolbar.DataSource.MusicData
{
    /// <summary>
    /// The properties of a music file as text, like the file's property sheet shows them: genre,
    /// title, author, length ("HH:MM:SS") and whether the file is copy protected (the localized
    /// yes or no). A property that cannot be read is empty.
    /// </summary>
    public class CMusicInfo : IDisposable
    {
        // The ASF Content Encryption Object: a Windows Media file carrying it is DRM protected.
        private static readonly byte[] ASF_CONTENT_ENCRYPTION = new Guid("2211B3FB-BD23-11D2-B4B7-00A0C955FC6E").ToByteArray();
        /// <summary>
        /// Only this many bytes (65,536) from the start are searched, so a pattern that lies beyond
        /// them is not found.
        /// </summary>
        private const int ASF_HEADER_SCAN = 64 * 1024;

        private readonly string m_FilePath;
        private TagLib.File m_File;

        public CMusicInfo(string filePath)
        {
            m_FilePath = filePath;
            // Only the listed kinds of failure are turned into an unreadable file; any other
            // exception leaves the constructor.
            try
            {
                m_File = TagLib.File.Create(filePath);
            }
            catch (Exception e) when (e is IOException || e is UnauthorizedAccessException
                || e is ArgumentException || e is NotSupportedException
                || e is TagLib.UnsupportedFormatException || e is TagLib.CorruptFileException)
            {
                m_File = null;
            }
        }

        public object GetProperty(MusicInfoPropertyID id)
        {
            switch (id)
            {
                case MusicInfoPropertyID.WM_Genre:
                    return null == m_File ? string.Empty : (m_File.Tag.FirstGenre ?? string.Empty);
                case MusicInfoPropertyID.WM_Title:
                    return null == m_File ? string.Empty : (m_File.Tag.Title ?? string.Empty);
                case MusicInfoPropertyID.WM_Author:
                    return null == m_File ? string.Empty : (m_File.Tag.FirstPerformer ?? string.Empty);
                case MusicInfoPropertyID.Protected:
                    return IsProtected() ? PbResource.StringLoader.GlobalStringLoader.GetHai() : PbResource.StringLoader.GlobalStringLoader.GetIie();
                // Any other id, the length among them, gives the duration with whole hours not
                // wrapped at 24, e.g. 3,725 s gives 01:02:05.
                default:
                    if (null == m_File || null == m_File.Properties)
                    {
                        return string.Empty;
                    }
                    TimeSpan length = m_File.Properties.Duration;
                    return string.Format(CultureInfo.InvariantCulture, "{0:00}:{1:00}:{2:00}", (int)length.TotalHours, length.Minutes, length.Seconds);
            }
        }

        public void Dispose()
        {
            if (null != m_File)
            {
                m_File.Dispose();
                m_File = null;
            }
        }

        private bool IsProtected()
        {
            if (!(m_File is TagLib.Asf.File))
            {
                return false;
            }
            byte[] head = new byte[ASF_HEADER_SCAN];
            int read;
            using (FileStream stream = new FileStream(m_FilePath, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
            {
                // A single Read may fill less than the buffer; the search below covers only the
                // bytes actually read.
                read = stream.Read(head, 0, head.Length);
            }
            // Tries each start offset where the whole pattern still fits. j counts the matching
            // bytes and equals the pattern length only on a full match.
            for (int i = 0; i + ASF_CONTENT_ENCRYPTION.Length <= read; i++)
            {
                int j = 0;
                while (j < ASF_CONTENT_ENCRYPTION.Length && head[i + j] == ASF_CONTENT_ENCRYPTION[j])
                {
                    j++;
                }
                if (j == ASF_CONTENT_ENCRYPTION.Length)
                {
                    return true;
                }
            }
            return false;
        }
    }
}
