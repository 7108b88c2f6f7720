/*
 * Turns a bound file path into a Visibility, showing the bound element only while a file exists at
 * that path.
 */
using System;
using System.Windows.Data;
using System.Windows;
using System.IO;

namespace Briradex.PoolBar.Area.BackgroundMusic
{
    //使得系统默认歌曲存在时候可见，否则设为不可见，主要用于控件随歌曲的可见性变化
    public class MusicFileConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            //进行参数类型转换，同时检查是否正确
            Visibility vs = Visibility.Collapsed;
            // A non-string value becomes null here, and File.Exists returns false for null, so
            // such input leaves the element collapsed.
            string sValue = value as string;       
            if (File.Exists(sValue))           
                vs = Visibility.Visible;               
            return vs;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
