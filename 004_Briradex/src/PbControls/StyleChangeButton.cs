// The play/pause button: Normal shows the play glyph, Close the pause glyph.
using System.Windows.Media;
using System.Windows.Shapes;

namespace PbControls
{
    public class StyleChangeButton : ChangeButtonBase
    {
        public StyleChangeButton()
        {
            NormalContent = new Path { Data = Geometry.Parse("M0,0 L10,6 L0,12 Z"), Fill = Brushes.White };
            CloseContent = new Path { Data = Geometry.Parse("M0,0 H3 V12 H0 Z M7,0 H10 V12 H7 Z"), Fill = Brushes.White };
            Content = NormalContent;
        }
    }
}
