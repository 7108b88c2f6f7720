using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;

namespace PreviewControls
{
  /// <summary>
  /// Interaction logic for MaterialPreviewSeekBar.xaml
  /// </summary>
  public partial class SeekBar : Slider, INotifyPropertyChanged
  {
    // Thumb width is 25.5
    private const double THUMBWIDTH = 25.5;

    /// <summary>
    /// Constructor
    /// </summary>
    public SeekBar()
    {
      InitializeComponent();
      // Holding the mouse on the track effectively never auto-repeats.
      Interval = int.MaxValue;
    }

    /// <summary>
    /// override OnValueChanged function to change Tag value
    /// </summary>
    /// <param name="oldValue"></param>
    /// <param name="newValue"></param>
    protected override void OnValueChanged( double oldValue, double newValue ) 
    {
      // Tag is set before the base call so ValueChanged handlers already read the new value.
      Tag = Value;
      base.OnValueChanged( oldValue, newValue);
    }

    /// <summary>
    /// adjust value for seekbar resize to make sure card will be 
    /// at right position, 
    /// when seek bar resize,
    /// maximum will change, 
    /// value hold unchanged, it will make card position jump, need to
    /// fix it
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    private void OnSizeChanged( object sender, RoutedEventArgs e )
    {
      // Value is rescaled with the old Maximum before Maximum changes, so the thumb keeps its
      // relative spot. For example, Value 50 of Maximum 100, resized to width 225.5, becomes 100
      // of 200.
      Value = Maximum > 0 ? Value / Maximum * (ActualWidth - THUMBWIDTH) : 0;
      // Maximum equals the track length in pixels, so one unit of Value is one pixel.
      Maximum = ActualWidth - THUMBWIDTH;
      Tag = Value;
    }

    /// <summary>
    /// setRateLableVisibility. Display text if rate is different with 1
    /// </summary>
    private void setRateLableVisibility()
    {
      // At normal speed the label hides, but Rate keeps its last text. For example, PlayRate 2
      // shows "x2".
      if( 1 == m_playRate)
      {
        RateVisible = Visibility.Collapsed;
        return;
      }

      Rate = "x" + m_playRate.ToString();
      RateVisible = Visibility.Visible;
    }

    /// <summary>
    /// PlayRate
    /// </summary>
    int m_playRate = 1;
    public int PlayRate
    {
      get
      {
        return m_playRate;
      }
      set
      {
        m_playRate = value;
        setRateLableVisibility();
      }
    }

    /// <summary>
    /// Rate
    /// </summary>
    String m_rate = string.Empty;
    public String Rate
    {
      get
      {
        return m_rate;
      }
      set
      {
        m_rate = value;
        OnPropertyChanged("Rate");
      }
    }

    /// <summary>
    /// RateVisible
    /// </summary>
    Visibility m_rateVisible = Visibility.Collapsed;
    public Visibility RateVisible
    {
      get
      {
        return m_rateVisible;
      }
      set
      {
        m_rateVisible = value;
        OnPropertyChanged("RateVisible");
      }
    }

    #region INotifyPropertyChanged Members

    public event PropertyChangedEventHandler PropertyChanged;

    protected virtual void OnPropertyChanged( string propertyName )
    {
      if( PropertyChanged != null )
      {
        PropertyChanged( this, new PropertyChangedEventArgs( propertyName ) );
      }
    }

    #endregion
  }
}
