using System.ComponentModel;
using System.Windows;
using System.Windows.Media;

namespace PbCore
{
    /// <summary>
    /// A scene as the story board shows it: the scene, whether it is playing, its thumbnail and
    /// the width the seek bar gives it (Duration, first the scene length).
    /// </summary>
    public class SourceAdvance : INotifyPropertyChanged
    {
        private readonly Source m_Source;
        private Visibility m_IsPlaying = Visibility.Hidden;
        private ImageSource m_Thumbnail;
        private double m_Duration;

        public SourceAdvance(Source source)
        {
            m_Source = source;
            m_Duration = source.TimelineRange.TimeDuration;
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public Source Source
        {
            get { return m_Source; }
        }

        public SourceType Type
        {
            get { return m_Source.Type; }
        }

        public SourceRange ActiveRange
        {
            get { return m_Source.ActiveRange; }
        }

        public SourceRange TimelineRange
        {
            get { return m_Source.TimelineRange; }
        }

        public ITitle Title
        {
            get { return m_Source.Title; }
        }

        public bool HasNoTitle
        {
            get { return null == m_Source.Title; }
        }

        /// <summary>
        /// The caption text of the scene (its title's text); empty without a title.
        /// </summary>
        public string CommentInfo
        {
            get { return null == m_Source.Title ? string.Empty : (m_Source.Title.Description ?? string.Empty); }
            set
            {
                if (null != m_Source.Title)
                {
                    m_Source.Title.Description = value;
                    OnPropertyChanged("CommentInfo");
                }
            }
        }

        /// <summary>
        /// The file of the material the scene shows.
        /// </summary>
        public object Material
        {
            get { return m_Source.MaterialFile; }
        }

        public Visibility IsPlaying
        {
            get { return m_IsPlaying; }
            set { m_IsPlaying = value; OnPropertyChanged("IsPlaying"); }
        }

        public ImageSource Thumbnail
        {
            get { return m_Thumbnail; }
            set { m_Thumbnail = value; OnPropertyChanged("Thumbnail"); }
        }

        public double Duration
        {
            get { return m_Duration; }
            set { m_Duration = value; OnPropertyChanged("Duration"); }
        }

        private void OnPropertyChanged(string name)
        {
            if (null != PropertyChanged)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(name));
            }
        }
    }
}
