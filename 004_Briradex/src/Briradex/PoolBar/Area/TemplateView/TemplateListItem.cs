/*
 * Describes one selectable template: its name, description, movie and picture paths, list index
 * and stereoscopic text. Only the internal constructor fills these values. It also loads a preview
 * image from the picture file, if that file exists, and builds a Uri for the movie. TemplateView
 * reads the selected item out of the list area's TemplateDataCollection. TemplateItemRelease drops
 * the media references but keeps the text values.
 */
using System;
using System.Windows.Media.Imaging;
using System.Windows.Media;
using System.IO;
using System.Windows.Controls;

namespace Briradex.PoolBar.Area.TemplateView
{
    public class TemplateListItem
    {
        private ImageSource m_TemplateImageSource;
        private Uri m_UriPictureFile;
        private Uri m_UriMovieFile;
        private string m_Name = string.Empty;
        private string m_Description = string.Empty;
        private string m_MovieFile = string.Empty;
        private string m_PictureFile = string.Empty;
        /// <summary>
        /// The value -1 marks an item that came from the parameterless constructor and has no place
        /// in a list.
        /// </summary>
        private int m_TemplateIndex = -1;
        /// <summary>
        /// Each instance creates its own MediaPlayer as soon as it is constructed, including
        /// through the parameterless constructor. TemplatePlayer returns this player.
        /// </summary>
        private System.Windows.Media.MediaPlayer m_player = new System.Windows.Media.MediaPlayer();
        private string m_Stereoscopic = string.Empty;

        /// <summary>
        /// Creates a template list item
        /// </summary>
        /// <param name="name"></param>
        /// <param name="description"></param>
        /// <param name="movieFile"></param>
        /// <param name="pictureFile"></param>
        /// <param name="templateIndex"></param>
        /// <param name="stereoscopic"></param>
        internal TemplateListItem(string name, string description, string movieFile, string pictureFile, int templateIndex,string stereoscopic)
        {
            m_Name = name;
            m_Description = description;
            m_MovieFile = movieFile;
            m_PictureFile = pictureFile;
            m_TemplateIndex = templateIndex;

            // The picture is optional. When the file is missing, both m_UriPictureFile and
            // TemplateImageSource stay null, so consumers of TemplateImageSource must handle null.
            if (File.Exists(pictureFile))
            {
                m_UriPictureFile = new Uri(m_PictureFile);
                m_TemplateImageSource = new BitmapImage(m_UriPictureFile);
            }

            // Unlike the picture, the movie path is not checked. It must be a non-null absolute
            // path or URI string, because the Uri constructor throws for null or relative input.
            m_UriMovieFile = new Uri(movieFile);
            m_Stereoscopic = stereoscopic;
        }

        /// <summary>
        /// This leaves empty strings, index -1, and null image and movie Uri, but the item still
        /// owns a new MediaPlayer.
        /// </summary>
        public TemplateListItem()
        {
        }

        /// <summary>
        /// Template Name
        /// </summary>
        public string TemplateName
        {
            get { return m_Name; }
        }

        /// <summary>
        /// Template Description
        /// </summary>
        public string TemplateDescription
        {
            get { return m_Description; }
        }

        /// <summary>
        /// Movie File
        /// </summary>
        public string MovieFile
        {
            get { return m_MovieFile; }
        }

        /// <summary>
        /// Picture File
        /// </summary>
        public string PictureFile
        {
            get { return m_PictureFile; }
        }

        /// <summary>
        /// Template Index
        /// </summary>
        public int TemplateIndex
        {
            get { return m_TemplateIndex; }
        }

        public System.Windows.Media.MediaPlayer TemplatePlayer
        {
            get { return m_player; }
        }

        public ImageSource TemplateImageSource
        {
            get { return m_TemplateImageSource; }
        }

        public Uri UriMovieFile
        {
            get { return m_UriMovieFile; }
        }

        public string Stereoscopic
        {
            get { return m_Stereoscopic; }
        }

        /// <summary>
        /// After this call, TemplatePlayer, TemplateImageSource and UriMovieFile return null. The
        /// name, description, paths, index and stereoscopic text remain readable.
        /// </summary>
        public void TemplateItemRelease()
        {
            this.m_UriPictureFile = null;

            m_player = null;

            m_TemplateImageSource = null;

            this.m_UriMovieFile = null;

        }
    }
}
