/*
 * Holds the name, description and picture of the chosen template for display, and raises
 * PropertyChanged after each set so bound views refresh. Each setter stores the value before
 * raising the event, so a handler that reads the property sees the new value. The event is raised
 * even when the new value equals the old one.
 */
using System.ComponentModel;
using System.Windows.Media.Imaging;

namespace Poolbar.DataSource.TemplateData
{
    /// <summary>
    /// What the music stage shows of the chosen template; bound as a data context, so it tells of
    /// each change.
    /// </summary>
    public class ShowSelectedTemplateOnBGMView : INotifyPropertyChanged
    {
        private string m_TemplateName;
        private string m_TemplateDescription;
        private BitmapImage m_TemplateImageSource;

        public event PropertyChangedEventHandler PropertyChanged;

        public string TemplateName
        {
            get { return m_TemplateName; }
            set { m_TemplateName = value; OnPropertyChanged("TemplateName"); }
        }

        public string TemplateDescription
        {
            get { return m_TemplateDescription; }
            set { m_TemplateDescription = value; OnPropertyChanged("TemplateDescription"); }
        }

        public BitmapImage TemplateImageSource
        {
            get { return m_TemplateImageSource; }
            set { m_TemplateImageSource = value; OnPropertyChanged("TemplateImageSource"); }
        }

        private void OnPropertyChanged(string name)
        {
            // With no subscriber there is no one to tell, so nothing is raised.
            if (null != PropertyChanged)
            {
                // The name passed must match the property's own name exactly, or a binding will
                // not pick up the change.
                PropertyChanged(this, new PropertyChangedEventArgs(name));
            }
        }
    }
}
