// The image the engine facade renders a still material into; it keeps the picture's aspect and
// draws it with high quality scaling.
using System.Windows.Controls;
using System.Windows.Media;

namespace PbControls
{
    public class EngineFacadeImage : Image
    {
        public EngineFacadeImage()
        {
            Stretch = Stretch.Uniform;
            RenderOptions.SetBitmapScalingMode(this, BitmapScalingMode.HighQuality);
        }
    }
}
