// A progress bar whose bar is a plain rectangle sized to the value, without the moving glow of the
// system theme (the export progress is redrawn often and the glow made it flicker).
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace PbControls
{
    public class PBarWidthNoAnimation : ProgressBar
    {
        private const string TEMPLATE =
            "<ControlTemplate xmlns='http://schemas.microsoft.com/winfx/2006/xaml/presentation' xmlns:x='http://schemas.microsoft.com/winfx/2006/xaml' TargetType='ProgressBar'>" +
            "<Border BorderBrush='{TemplateBinding BorderBrush}' BorderThickness='{TemplateBinding BorderThickness}' Background='{TemplateBinding Background}'>" +
            "<Grid x:Name='PART_Track'>" +
            "<Rectangle x:Name='PART_Indicator' HorizontalAlignment='Left' Fill='{TemplateBinding Foreground}'/>" +
            "</Grid></Border></ControlTemplate>";

        public PBarWidthNoAnimation()
        {
            Template = (ControlTemplate)System.Windows.Markup.XamlReader.Parse(TEMPLATE);
            Height = 18;
            Background = Brushes.WhiteSmoke;
            BorderBrush = Brushes.Gray;
            BorderThickness = new Thickness(1);
            Foreground = new SolidColorBrush(Color.FromRgb(0x06, 0xB0, 0x25));
        }
    }
}
