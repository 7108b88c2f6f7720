/*
 * Maps a numeric aspect ratio to a display height for one-way binding: ratios up to about 4:3 give
 * 62 and wider ones give 48, so 1.0 yields 62 and 1.78 (16:9) yields 48.
 */
using System;
using System.Globalization;
using System.Windows.Data;

namespace Briradex.PoolBar.Area.Material
{
    public class VideoHeightConverter : IValueConverter
    {
        const double Aspact_4_3 = 1.333334;

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            double returnValue = 0.0;
            // The bound value must be a boxed double; any other type fails this unboxing cast.
            double ratio = (double)value;
            if (ratio <= Aspact_4_3)
            {
                returnValue = 62.0;
            }
            else
            {
                returnValue = 48;
            }
            if (returnValue < 45)
            {
                returnValue = 45.0;
            }
            return returnValue;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
