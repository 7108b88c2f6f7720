using System;
using System.Windows.Media.Imaging;

namespace Briradex.PoolBar.FrameUI.DataModule.Project
{
    /// <summary>
    /// Only VmpPath, ThumbnailPath and ExportFilePathOrURL can be set; the other members are
    /// read-only.
    /// </summary>
    public interface IProjectInfo
    {
        // Path of the project file
        string VmpPath { get; set; }

        // Thumbnail image path
        string ThumbnailPath
        {
            get;
            set;
        }

        // Export file URL/path
        string ExportFilePathOrURL { get; set; }

        // Title of this Project
        string Title
        {
            get;
        }

        // Time of last editing
        string Time
        {
            get;
        }

        /// <summary>
        /// A DateTime, unlike Time, which is exposed as a string.
        /// </summary>
        DateTime CreatTime
        {
            get;
        }

        BitmapImage Img
        {
            get;
        }
    }
}
