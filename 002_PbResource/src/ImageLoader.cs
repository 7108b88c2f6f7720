/*
 * Creates bitmaps for images stored under Images in this assembly, addressed by pack URI.
 * ImageLoaderConverter exposes them to bindings, taking the loader as its value and the file name
 * as its parameter.
 */
using System;
using System.Windows.Media.Imaging;
using System.Windows.Data;

namespace PbResource
{
    public class ImageLoader
    {
        public BitmapSource GetSource(string fileName)
        {
            try
            {
                Uri iconUri = new Uri("pack://Application:,,,/PbResource;component/Images/" + fileName, UriKind.RelativeOrAbsolute);
                BitmapImage bi = new BitmapImage(iconUri);
                return bi;

            }
            catch (System.IO.IOException)
            {

                return null;
            }
        }



        public ImageLoader GetImageLoader
        {
                get
            {
                return this;
            }
        }
    }

    public class ImageLoaderConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            string stringPara = parameter as string;

            // The cast throws InvalidCastException when the bound value is not an ImageLoader, and
            // a non-string parameter raises ArgumentException below.
            ImageLoader module = (ImageLoader)value;

            if (stringPara != null)
            {
                return (module.GetSource(stringPara));
            }
            else
            {
                throw new ArgumentException("parameter not a Image");
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new System.NotSupportedException();
        }
    }
}
