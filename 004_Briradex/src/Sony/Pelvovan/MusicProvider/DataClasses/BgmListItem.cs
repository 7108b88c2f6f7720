using System.ComponentModel;
using System.Globalization;
using System.Windows.Media.Imaging;
using Briradex.PoolBar.Area.BackgroundMusic;
using Sony.PELVOVAN.VMC.FrameUI;

namespace Sony.Pelvovan.MusicProvider.DataClasses
{
    /// <summary>
    /// A track of a music list: file, tags, length (milliseconds, shown as "MM : SS"), where it
    /// came from, its picture and how it fades when played. The music stage, the old music view and
    /// the template music list all show these.
    /// </summary>
    public class BgmListItem : INotifyPropertyChanged
    {
        private string m_FilePath;
        private string m_MusicName;
        private string m_ArtistName;
        private string m_AlbumName;
        private long m_Length;
        private long m_TrackNum;
        private MusicType m_MusicType;
        private BitmapSource m_ThumbImage;

        public event PropertyChangedEventHandler PropertyChanged;

        public string FilePath
        {
            get { return m_FilePath; }
            set { m_FilePath = value; OnPropertyChanged("FilePath"); }
        }

        public string MusicName
        {
            get { return m_MusicName; }
            set { m_MusicName = value; OnPropertyChanged("MusicName"); }
        }

        public string ArtistName
        {
            get { return m_ArtistName; }
            set { m_ArtistName = value; OnPropertyChanged("ArtistName"); }
        }

        public string AlbumName
        {
            get { return m_AlbumName; }
            set { m_AlbumName = value; OnPropertyChanged("AlbumName"); }
        }

        public long Length
        {
            get { return m_Length; }
            set { m_Length = value; OnPropertyChanged("Length"); OnPropertyChanged("MusicLength"); }
        }

        /// <summary>
        /// The length as "MM : SS".
        /// </summary>
        public string MusicLength
        {
            get
            {
                long seconds = m_Length < 0 ? 0 : m_Length / 1000;
                return string.Format(CultureInfo.InvariantCulture, "{0:00} : {1:00}", seconds / 60, seconds % 60);
            }
        }

        /// <summary>
        /// The track number of the tags; -1 when it has none.
        /// </summary>
        public long TrackNum
        {
            get { return m_TrackNum; }
            set { m_TrackNum = value; OnPropertyChanged("TrackNum"); }
        }

        public MusicType MusicType
        {
            get { return m_MusicType; }
            set { m_MusicType = value; OnPropertyChanged("MusicType"); }
        }

        public BitmapSource ThumbImage
        {
            get { return m_ThumbImage; }
            set { m_ThumbImage = value; OnPropertyChanged("ThumbImage"); }
        }

        public FadePlayData MusicFadePlayData { get; set; }

        private void OnPropertyChanged(string name)
        {
            if (null != PropertyChanged)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(name));
            }
        }
    }
}
