// The main instruction line of a dialog page, drawn in the larger blue style of dialog headings.
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace PbControls
{
    public class MainInstructionTextBlock : TextBlock
    {
        public MainInstructionTextBlock()
        {
            FontSize = SystemFonts.MessageFontSize * 4.0 / 3.0;
            Foreground = new SolidColorBrush(Color.FromRgb(0x00, 0x33, 0x99));
            TextWrapping = TextWrapping.Wrap;
            Margin = new Thickness(0, 0, 0, 8);
        }
    }
}
