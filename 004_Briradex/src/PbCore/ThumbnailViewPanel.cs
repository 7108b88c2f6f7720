// A vertical panel of thumbnails; as a scroll host it can be sent back to the top (SetVerticalOffset).
using System.Windows.Controls;

namespace PbCore
{
    public class ThumbnailViewPanel : StackPanel
    {
        public ThumbnailViewPanel()
        {
            Orientation = Orientation.Vertical;
        }
    }
}
