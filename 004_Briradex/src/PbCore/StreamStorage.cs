// One page slot of the flick box: the state it shows, where it lies from the page before, and the
// page (Element). When the page is taken away (Element set to null) the slot keeps a picture of it
// (TempImage) to show while moving past, and tells its owner to dispose of the page.
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Sony.PELVOVAN.VMC.FrameUI;

namespace PbCore
{
    public class StreamStorage
    {
        private readonly FlickDirection m_location;
        private readonly StateEnum m_state;
        private FrameworkElement m_element;
        private Image m_tempImage;

        public StreamStorage(FlickDirection location, StateEnum state)
        {
            m_location = location;
            m_state = state;
        }

        public event Action<StateEnum> DeleteStateItemEvent;

        public FlickDirection Location
        {
            get { return m_location; }
        }

        public StateEnum State
        {
            get { return m_state; }
        }

        public FrameworkElement Element
        {
            get { return m_element; }
            set
            {
                FrameworkElement old = m_element;
                m_element = value;
                if (null == value && null != old)
                {
                    m_tempImage = Snapshot(old);
                    Action<StateEnum> handler = DeleteStateItemEvent;
                    if (null != handler)
                    {
                        handler(m_state);
                    }
                }
            }
        }

        /// <summary>
        /// The picture of the last page taken away; null before that.
        /// </summary>
        public Image TempImage
        {
            get { return m_tempImage; }
        }

        private static Image Snapshot(FrameworkElement element)
        {
            int width = (int)Math.Ceiling(element.ActualWidth);
            int height = (int)Math.Ceiling(element.ActualHeight);
            if (0 >= width || 0 >= height)
            {
                return null;
            }
            RenderTargetBitmap bitmap = new RenderTargetBitmap(width, height, 96, 96, PixelFormats.Pbgra32);
            bitmap.Render(element);
            bitmap.Freeze();
            Image image = new Image();
            image.Source = bitmap;
            image.Stretch = Stretch.Fill;
            return image;
        }
    }
}
