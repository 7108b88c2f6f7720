/*
 * Holds one saved project as its project file path, thumbnail path and export location, and
 * derives display data from them on each read. Title and the two time properties come from the
 * project file's name and last write time. BExportFileExist accepts either an existing local file
 * or a string that starts with a URI scheme. Img loads the thumbnail from disk or falls back to a
 * bundled default image. Nothing is cached, so every getter goes to the file system again.
 */
using System;
using System.IO;
using System.Windows;
using System.Windows.Media.Imaging;
using PbResource;

namespace Briradex.PoolBar.FrameUI.DataModule.Project
{
    public class ProjectItem : IProjectInfo
    {
        private string m_VmpPath = string.Empty;
        private string m_ThumbnailPath = string.Empty;
        private string m_ExportFilePathOrURL = string.Empty;
        //The path of the sample folder
        private string SAMPLE_PATH = Environment.GetFolderPath(Environment.SpecialFolder.CommonDocuments) + @"\PELVOVAN Movie Creator";

        /// <summary>
        /// Relative resource path handed to ImageLoader when the thumbnail file does not exist.
        /// </summary>
        private string ThumbnailPath_Default = "FrameUI/project_defaultThumb.png";

        private string s_UriRegex = "^[a-zA-z]+://";

        public ProjectItem()
        {

        }

        public string VmpPath
        {
            get
            {
                return m_VmpPath;
            }
            set
            {
                m_VmpPath = value;
            }
        }

        public string ThumbnailPath
        {
            get
            {
                return m_ThumbnailPath;
            }
            set
            {
                m_ThumbnailPath = value;
            }
        }

        public string ExportFilePathOrURL
        {
            get
            {
                return m_ExportFilePathOrURL;
            }
            set
            {
                m_ExportFilePathOrURL = value;
            }
        }
        public string Title
        {
            get
            {
                // For "C:\Projects\demo.vmp" this gives "demo"; an empty path gives an empty
                // string.
                return System.IO.Path.GetFileNameWithoutExtension(m_VmpPath);
            }
        }
        public string Time
        {
            get
            {
                if (!string.IsNullOrEmpty(m_VmpPath))
                {
                    return System.IO.File.GetLastWriteTime(m_VmpPath).ToShortDateString();
                }
                return string.Empty;
            }
        }

        public DateTime CreatTime
        {
            get
            {
                if (!string.IsNullOrEmpty(m_VmpPath))
                {
                    return System.IO.File.GetLastWriteTime(m_VmpPath);
                }
                // An unset path yields the default DateTime (DateTime.MinValue) instead of reading
                // the file system.
                return new DateTime();
            }
        }

        public bool BExportFileExist
        {
            get
            {
                System.Text.RegularExpressions.Regex preg = new System.Text.RegularExpressions.Regex(this.s_UriRegex, System.Text.RegularExpressions.RegexOptions.IgnoreCase);

                //check whether the file exists in local disk
                if (System.IO.File.Exists(m_ExportFilePathOrURL))
                {
                    return true;
                }
                //check whether it is a URL
                else if (preg.IsMatch(m_ExportFilePathOrURL))
                {
                    return true;
                }

                return false;
            }
        }


        public BitmapImage Img

        {
            get
            {
                // Existence is checked through ThumbnailPath, which returns the same field that is
                // opened below.
                if (File.Exists(ThumbnailPath))
                {
                    //Open the thumbnail file
                    using (BinaryReader reader = new BinaryReader(File.Open(m_ThumbnailPath, FileMode.Open)))
                    {
                        FileInfo fileInfo = new FileInfo(m_ThumbnailPath);
                        //Read the image file
                        byte[] bytes = reader.ReadBytes((int)fileInfo.Length);
                        reader.Close();
                        // The bytes are decoded from a MemoryStream rather than the file, so the
                        // thumbnail file is closed when the using block ends.
                        BitmapImage image = new BitmapImage();
                        image.BeginInit();
                        image.StreamSource = new MemoryStream(bytes);
                        image.EndInit();
                        image.CacheOption = BitmapCacheOption.OnLoad;
                        return image;
                    }
                }
                else
                {
                    // A missing or empty thumbnail path leads here, and the bundled default is
                    // returned instead.
                    ImageLoader loader = new ImageLoader();
                    BitmapImage thumbImage = loader.GetSource(ThumbnailPath_Default) as BitmapImage;

                    return thumbImage;
                }

            }
        }
    }
}
