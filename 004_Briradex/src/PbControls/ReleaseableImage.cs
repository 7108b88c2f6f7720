// An image whose picture can be dropped when it is no longer shown, so the bitmap can be freed.
using System.Windows.Controls;

namespace PbControls
{
    public class ReleaseableImage : Image
    {
        public bool IsReleased
        {
            get { return null == Source; }
        }

        public void Release()
        {
            Source = null;
        }
    }
}
