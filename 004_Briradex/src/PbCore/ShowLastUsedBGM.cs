/*
 * Holds the last-used music's details for data binding: each setter stores its value and then
 * raises PropertyChanged with that property's name, so bound views refresh. Values are not checked
 * or compared, so assigning the same value again still raises the event. Every field stays null,
 * or 0 for Length, until first set.
 */
using System.ComponentModel;

namespace PbCore
{
    /// <summary>
    /// The music last given to the project: file, tags, length (milliseconds) and how it was
    /// chosen.
    /// </summary>
    public class ShowLastUsedBGM : INotifyPropertyChanged
    {
        private string m_LastUsedMusicPath;
        private string m_LastUsedMusicName;
        private string m_LastUsedArtistName;
        private string m_LastUsedAlumbName;
        private string m_LastUsedMusicMode;
        private long m_Length;

        public event PropertyChangedEventHandler PropertyChanged;

        public string LastUsedMusicPath
        {
            get { return m_LastUsedMusicPath; }
            // The value is stored before the event is raised, so a handler that reads the property
            // back gets the new value.
            set { m_LastUsedMusicPath = value; OnPropertyChanged("LastUsedMusicPath"); }
        }

        public string LastUsedMusicName
        {
            get { return m_LastUsedMusicName; }
            set { m_LastUsedMusicName = value; OnPropertyChanged("LastUsedMusicName"); }
        }

        public string LastUsedArtistName
        {
            get { return m_LastUsedArtistName; }
            set { m_LastUsedArtistName = value; OnPropertyChanged("LastUsedArtistName"); }
        }

        public string LastUsedAlumbName
        {
            get { return m_LastUsedAlumbName; }
            set { m_LastUsedAlumbName = value; OnPropertyChanged("LastUsedAlumbName"); }
        }

        public string LastUsedMusicMode
        {
            get { return m_LastUsedMusicMode; }
            set { m_LastUsedMusicMode = value; OnPropertyChanged("LastUsedMusicMode"); }
        }

        public long Length
        {
            get { return m_Length; }
            set { m_Length = value; OnPropertyChanged("Length"); }
        }

        /// <summary>
        /// Does nothing when no handler is attached; each name passed must match its property's
        /// name for bindings to see the change.
        /// </summary>
        private void OnPropertyChanged(string name)
        {
            if (null != PropertyChanged)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(name));
            }
        }
    }
}
