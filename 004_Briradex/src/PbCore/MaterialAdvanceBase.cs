using System;
using System.ComponentModel;
using System.Globalization;
using System.IO;
using System.Windows.Media;
using PreviewControls;
using Qualeno.DataSource.ProjectData;

namespace PbCore
{
    /// <summary>
    /// A media file in a tray: its path, date, length and 3D state, and the pictures the trays
    /// show of it. The pictures are attached later (by the thumbnail tasks); until then they are
    /// null. The date is text in the invariant sortable form (the file's time until the photo
    /// library gives the shooting date).
    /// </summary>
    public abstract class MaterialAdvanceBase : Poolbar.DataSource.ProjectData.IMaterial, Qualeno.DataSource.ProjectData.IMaterial,
        IMaterialAdvanceBase, INotifyPropertyChanged
    {
        private readonly string m_Filename;
        private readonly bool m_IsOriginal3D;
        private object m_DateTime;
        private TreeDStructureInfoEnum m_TreeDFrameStructure = TreeDStructureInfoEnum.Normal;
        private IThumbnailImage m_ThumbnailImage;
        // The ImageSource, kept as object so that the data logic does not load WPF.
        private object m_ImageSource;

        public event PropertyChangedEventHandler PropertyChanged;

        protected MaterialAdvanceBase(string filename, bool isOriginal3D)
        {
            m_Filename = filename;
            m_IsOriginal3D = isOriginal3D;
            if (m_IsOriginal3D)
            {
                m_TreeDFrameStructure = TreeDStructureInfoEnum.Stereoscopic3D;
            }
            m_DateTime = File.Exists(filename)
                ? File.GetLastWriteTime(filename).ToString("s", CultureInfo.InvariantCulture)
                : string.Empty;
        }

        public string Filename
        {
            get { return m_Filename; }
        }

        public string FilePath
        {
            get { return m_Filename; }
        }

        public object DateTime
        {
            get { return m_DateTime; }
            set { m_DateTime = value; }
        }

        string Qualeno.DataSource.ProjectData.IMaterial.DateTime
        {
            get { return Convert.ToString(m_DateTime, CultureInfo.InvariantCulture); }
        }

        public abstract MaterialType Type { get; }

        /// <summary>Length in milliseconds, 0 for a still picture.</summary>
        public abstract ulong Timelength { get; }

        public virtual StillOrientationEnum Orientation
        {
            get { return StillOrientationEnum.Landscape; }
        }

        public virtual bool IsExtend
        {
            get { return false; }
        }

        public bool IsOriginal3D
        {
            get { return m_IsOriginal3D; }
        }

        public TreeDStructureInfoEnum TreeDFrameStructure
        {
            get { return m_TreeDFrameStructure; }
            set
            {
                if (m_TreeDFrameStructure != value)
                {
                    m_TreeDFrameStructure = value;
                    OnPropertyChanged("TreeDFrameStructure");
                }
            }
        }

        /// <summary>
        /// The material the engine works on: the file itself.
        /// </summary>
        public object Material
        {
            get { return this; }
        }

        public double Aspect
        {
            get
            {
                if (null != m_ThumbnailImage && 0 < m_ThumbnailImage.Height)
                {
                    return m_ThumbnailImage.Width / m_ThumbnailImage.Height;
                }
                ImageSource image = ImageSource;
                return null != image && 0 < image.Height ? image.Width / image.Height : 0;
            }
        }

        /// <summary>
        /// The engine's picture of the material; setting it also shows it (ImageSource).
        /// </summary>
        public IThumbnailImage ThumbnailImage
        {
            get { return m_ThumbnailImage; }
            set
            {
                m_ThumbnailImage = value;
                ImageSource = null == value ? null : value.StrongImage;
                OnPropertyChanged("ThumbnailImage");
            }
        }

        /// <summary>
        /// The picture the tray shows.
        /// </summary>
        public ImageSource ImageSource
        {
            get { return (ImageSource)m_ImageSource; }
            set
            {
                m_ImageSource = value;
                OnPropertyChanged("ImageSource");
            }
        }

        /// <summary>
        /// The engine holds nothing open for a material between calls (each picture is made
        /// whole), so there is nothing to give back.
        /// </summary>
        public void ReleaseFacadeMaterial()
        {
        }

        protected void OnPropertyChanged(string name)
        {
            PropertyChangedEventHandler handler = PropertyChanged;
            if (null != handler)
            {
                handler(this, new PropertyChangedEventArgs(name));
            }
        }
    }
}
