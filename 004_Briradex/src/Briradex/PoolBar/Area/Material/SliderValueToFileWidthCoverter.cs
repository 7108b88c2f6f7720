using System;
using System.Windows.Data;

namespace Briradex.PoolBar.Area.Material
{
  /// <summary>
  /// シークバーのValueからファイル表示幅を求めるコンバータ
  /// </summary>
  public class SliderValueToFileWidthCoverter : IValueConverter
  {
    /// <summary>
    /// ファイル表示部の現在の幅
    /// </summary>
    private static int currentWidth = MinWidth;

    /// <summary>
    /// 最小幅
    /// </summary>
    private const int MinWidth = 130;

    #region IValueConverter メンバ

    /// <summary>
    /// シークバーのValueからファイル表示幅を求める
    /// </summary>
    /// <param name="value"></param>
    /// <param name="targetType"></param>
    /// <param name="parameter"></param>
    /// <param name="culture"></param>
    /// <returns></returns>
    public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
    {
      // 現在の幅
      int width = currentWidth;
      // value計算
      double doubleValue = (double)value;

      // The column is 40 wider than the slider value, so a value of 90 gives a width of 130, the
      // declared minimum. The result is not clamped, so smaller values give narrower widths.
      int newWidth = (int)doubleValue + 40;
      // 現在と違う場合は変更
      if (currentWidth != newWidth)
      {
        width = newWidth;
        // The last width is kept in a static field, so every instance of this converter shares it.
        currentWidth = width;
      }
      return width;
    }

    /// <summary>
    /// ファイル表示部の幅からシークバーのValueを計算できない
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

    #endregion
  }
}
