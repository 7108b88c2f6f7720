/*
 * A WPF user control previews a material as a still image through properties that raise
 * PropertyChanged for data binding. Setting Material either clears ImageSource, when the material
 * is null or its file is missing, or asks PbSourceMgr for a 1920x1080 still and publishes its
 * StrongImage as ImageSource. Callers switch between the placeholder image and the still-material
 * engine element, and can detach the bindings of both.
 */
using System.ComponentModel;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media;
using PbCore;
using PbControls;
using Qualeno;



namespace PreviewControls
{
    /// <summary>
    /// MaterialTempContent.xaml 的交互逻辑
    /// </summary>
    public partial class MaterialTempContent : UserControl, INotifyPropertyChanged
    {

        /// <summary>
        /// Size requested from GetStillImage whenever a material with an existing file is assigned.
        /// </summary>
        private const uint IMAGE_HEIGHT = 1080;
        private const uint IMAGE_WIDTH = 1920;
        #region Attr
        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }


        private Qualeno.DataSource.ProjectData.IThumbnailImage m_ImagePath;
        /// <summary>
        /// Holds the thumbnail from the latest GetStillImage call, so it stays referenced after the
        /// Material setter returns.
        /// </summary>
        private Qualeno.DataSource.ProjectData.IThumbnailImage pThumbnail;
        private IMaterialAdvanceBase m_Material;

        public Qualeno.DataSource.ProjectData.IThumbnailImage ThumbnailImagePath
        {
            get { return m_ImagePath; }
            set { m_ImagePath = value; OnPropertyChanged("ThumbnailImagePath"); }
        }

        public IMaterialAdvanceBase Material
        {
            get { return m_Material; }
            set
            {
                using (var log = new LogFuncHelper())
                {
                    log.LogNormal("Begin");
                    m_Material = value;
                    // The null test runs first, so Filename is never read from a null material.
                    if (m_Material == null || !File.Exists(m_Material.Filename))
                        ImageSource = null;
                    else
                    {
                        PbSourceMgr.GetStillImage(m_Material.Material, IMAGE_WIDTH, IMAGE_HEIGHT, out pThumbnail);
                        // Assigning through the property raises PropertyChanged for "ImageSource",
                        // which refreshes bound elements.
                        ImageSource = pThumbnail.StrongImage;
                    }
                    
                }
            }
        }

        private ImageSource m_ImageSource;
        public ImageSource ImageSource
        {
            get { return m_ImageSource; }
            set { m_ImageSource = value; OnPropertyChanged("ImageSource"); }
        }

        #endregion

        public MaterialTempContent()
        {
            InitializeComponent();
        }

        public void SetRealContentShow()
        {
            // Hidden, unlike Collapsed, keeps the element's layout space, so switching views does
            // not resize the control.
            this.tempImage.Visibility = System.Windows.Visibility.Hidden;
            this.stillMaterialEngine.Visibility = System.Windows.Visibility.Visible;
        }

        public void SetTempImageShow()
        {
            this.tempImage.Visibility = System.Windows.Visibility.Visible;
            this.stillMaterialEngine.Visibility = System.Windows.Visibility.Hidden;
        }

        public void ClearAllDataBinding()
        {
            // Once cleared, later changes to these properties no longer reach the two elements.
            BindingOperations.ClearAllBindings(this.tempImage);
            BindingOperations.ClearAllBindings(this.stillMaterialEngine);
        }
    }
}
