/*
 * Picks a fixed margin for the expand frame from the preview aspect ratio passed in as value, with
 * the converter parameter choosing the top or the bottom edge. Ratios at or below 4:3 get one
 * margin and wider ratios another.
 */
using System;
using System.Windows.Data;
using System.Windows;

namespace Briradex.PoolBar.Area.Material
{
  /// <summary>
  /// エクスパンドフレームのマージンをプレビューエリアの比率から求めるコンバータ
  /// </summary>
  public class VideoExpandFrameMargin : IValueConverter
  {
    /// <summary>
    /// 4:3映像比率
    /// </summary>
    private const double Aspact_4_3 = 1.333334;
    /// <summary>
    /// マージンを変換
    /// </summary>
    /// <param name="value"></param>
    /// <param name="targetType"></param>
    /// <param name="parameter"></param>
    /// <param name="culture"></param>
    /// <returns></returns>
    public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
    {
      Thickness result;

      string par = parameter as string;

      double aspact = (double)value;

      // Only the exact, case-sensitive string "Top" selects the top edge, and any other string
      // takes the bottom branch.
      if (par.Equals("Top"))
      {
        // A 4:3 ratio of about 1.3333 is at or under the limit and gets a top offset of -3, while
        // 16:9 (about 1.778) is over it and gets 4.
        if (aspact <= Aspact_4_3)
        {
          result = new Thickness(0, -3, 0, 0);
        }
        else
        {
          result = new Thickness(0, 4, 0, 0);
        }
      }
      else
      {
        // At 4:3 or narrower the bottom edge gets -7, and wider ratios get no margin.
        if (aspact <= Aspact_4_3)
        {
          result = new Thickness(0, 0, 0, -7);
        }
        else
        {
          result = new Thickness(0, 0, 0, 0);
        }
      }
      return result;          
    }

    /// <summary>
    /// マージンから戻す
    /// </summary>
    /// <param name="value"></param>
    /// <param name="targetType"></param>
    /// <param name="parameter"></param>
    /// <param name="culture"></param>
    /// <returns></returns>
    public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
    {
      throw new NotImplementedException();
    }
  }
}
