/*
 * Value converters for the project list. One turns the list's width into a tile width, tile height
 * or image height for a wrapping layout with a column count that depends on width. The other maps
 * a bool to Visibility, hiding on true.
 */
using System;
using System.Windows;
using System.Windows.Data;
using Briradex.PoolBar.FrameUI.DataModule.Project;

namespace Sony.PELVOVAN.VMC.FrameUI
{
    public class lvProjectWidthtoWrapItemSize : IValueConverter
    {
        /// <summary>
        /// Column count by width: below 700 gives 2, 700 to 1023 gives 3, 1024 to 1365 gives 4,
        /// 1366 to 1599 gives 5, and anything else, including negative widths and 1920 or more,
        /// keeps the default of 6.
        /// </summary>
        private double GetContentWidth(double runtotalwidth)
        {
            int coloumnnumber = 6;
            if (runtotalwidth >= 0 && runtotalwidth < 700)
            {
                coloumnnumber = 2;
            }
            else 
                if (runtotalwidth >= 700 && runtotalwidth < 1024)
                {
                    coloumnnumber = 3;
                }
                else
                    if (runtotalwidth >= 1024 && runtotalwidth < 1366)
                        {
                            coloumnnumber = 4;
                        }
                    else
                        if (runtotalwidth >= 1366 && runtotalwidth < 1600)
                        {
                            coloumnnumber = 5;
                        }
                        else
                            if (runtotalwidth >= 1600 && runtotalwidth < 1920)
                            {
                                coloumnnumber = 6;
                            }
            return coloumnnumber;
        }

        

        public object Convert(object value, Type targetType, object parameter,
          System.Globalization.CultureInfo culture)
        {
            // The bound value must be a double and the parameter a ConverterParam; adding 100 here
            // and subtracting 136 below leaves a net margin of 36.
            double runningtotalwidth = (double)value + 100
                ;

            // A width of 0 gives 100, which is returned unchanged as a double.
            if (100 == runningtotalwidth)
            {
                return runningtotalwidth;
            }
            int coloumn = (int)GetContentWidth(runningtotalwidth);
            if (ConverterParam.Width == (ConverterParam)parameter)
            {
                // Example: width 900 gives 1000, so 3 columns and (1000-136)/3 = 288, making tile
                // width 318; image height is 288*9/16 = 162; tile height is 162+140 = 302.
                return (runningtotalwidth - 100 - 11 - 10-15) / coloumn + 30;
            }
            else if (ConverterParam.Height == (ConverterParam)parameter)
            {
                return (runningtotalwidth - 100 - 11 - 10-15) / coloumn  * 9 / 16 + 110 + 30;
            }
            else if (ConverterParam.ImageHeight == (ConverterParam)parameter)
            {
                return (runningtotalwidth - 100 - 11 - 10-15) / coloumn  * 9 / 16;
            }
           
            // A parameter that matches none of the three cases returns the input width unchanged.
            return value;
        }

        public object ConvertBack(object value, Type targetType, object parameter,
            System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }


    [ValueConversion(typeof(bool), typeof(Visibility))]
    class BoolImageVisibilityConverter : IValueConverter
    {
        #region IValueConverter Members

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // True collapses the image so it takes no layout space; false shows it.
            if ((bool)value)
            {
                return Visibility.Collapsed;
            }
            else
            {
                return Visibility.Visible;
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if ((Visibility)value == Visibility.Visible)
            {
                return true;
            }
            else
            {
                return false;
            }
        }
        #endregion
    }
}
