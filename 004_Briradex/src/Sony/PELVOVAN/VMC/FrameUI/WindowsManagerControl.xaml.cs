/*
 * Converts a WindowState to the Visibility of caption buttons, chosen by the converter parameter:
 * for btnNormal the button is Visible when maximized and Hidden when normal, for btnMax the
 * reverse. Parameters are compared case-insensitively; any other or blank parameter, and a
 * Minimized state, give Collapsed. ConvertBack throws, so bindings using it work in one direction
 * only.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media.Animation;

namespace Sony.PELVOVAN.VMC.FrameUI
{
    /// <summary>
    /// windows状態转换器
    /// Converter for Window States
    /// </summary>
    [ValueConversion(typeof(WindowState), typeof(Visibility))]
    class WindowsStateToVisibilityConverter : IValueConverter
    {

        #region IValueConverter メンバ

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            Visibility visi = Visibility.Collapsed;
            string para = parameter as string;
            if (!string.IsNullOrWhiteSpace(para))
            {
                // Normal btn
                if (string.Compare(para, "btnNormal", StringComparison.OrdinalIgnoreCase) == 0)
                {
                    // The value must be a boxed WindowState; anything else fails the unboxing
                    // cast.
                    WindowState state = (WindowState)value;
                    switch (state)
                    {
                        case WindowState.Maximized:
                            visi = Visibility.Visible;
                            break;
                        case WindowState.Normal:
                            // Hidden, unlike the Collapsed default, keeps the button's layout
                            // space.
                            visi = Visibility.Hidden;
                            break;
                        default:
                            break;
                    }
                }
                // Max btn
                if (0 == string.Compare(para, "btnMax", StringComparison.OrdinalIgnoreCase))
                {
                    WindowState state = (WindowState)value;
                    switch (state)
                    {
                        case WindowState.Maximized:
                            visi = Visibility.Hidden;
                            break;
                        case WindowState.Normal:
                            visi = Visibility.Visible;
                            break;
                        default:
                            break;
                    }
                }
            }

            return visi;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Converting back is unsupported; a two-way binding would throw here.
            throw new NotSupportedException();
        }

        #endregion
    }
}
