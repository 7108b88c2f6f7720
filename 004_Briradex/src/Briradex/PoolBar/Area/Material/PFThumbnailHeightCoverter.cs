using System;
using System.Windows.Data;
using System.Windows.Media;
using System.Windows;

namespace Briradex.PoolBar.Area.Material
{
  /// <summary>
  /// 現在ファイルグリッドの行の高さを計算するコンバータ
  /// </summary>
  public class PFThumbnailHeightCoverter : IMultiValueConverter
  {
    /// <summary>
    /// コネクエッドマークエリアの高さ
    /// </summary>
    private const int MinMaxHeight = 45 + 45;

    /// <summary>
    /// コネクエッドマークエリアの幅
    /// </summary>
    private const int MinMaxWidth = 45 + 45;

    /// <summary>
    /// 4：3素材以下のサムネイルエリアの高さ
    /// </summary>
    private const int MinRootHeight = 130;

    /// <summary>
    /// 4：3素材以下のサムネイルエリアの幅
    /// </summary>
    private const int MinRootWidth = 130;

    #region IMultiValueConverter メンバ

    /// <summary>
    /// 現在ファイルグリッドの行の高さを計算する。
    /// </summary>
    /// <param name="values">
    /// ファイル表示幅、素材
    /// </param>
    /// <param name="targetType"></param>
    /// <param name="parameter"></param>
    /// <param name="culture"></param>
    /// <returns></returns>
    public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
    { 
      // デフォルトは最小値
      int height = 45;

      //現在のファイル表示幅
      double filewidth = (double)values[0];
      double size = filewidth;    
      // スロットに設定された素材
      ImageSource imgSource = values[1] as ImageSource;

      // When the second value is not an ImageSource, the row stays square at the file width.
      if (imgSource != null)
      {
        // For landscape images the height is scaled by the aspect. For example, a width of 130
        // and a 16:9 image give 130 × 9/16 ≈ 73.1.
        // Portrait and square images keep the full width.
        if (imgSource.Width > imgSource.Height)
        {
          // 横 > 縦の場合
          size = filewidth * (imgSource.Height / imgSource.Width);
        }
        else
        {
          size = filewidth;
        }
      }
     
      // 最小値以下にはならない
      if (size < height)
      {
        size = height;
      }
      // ファイル表示部の幅とサムネイルサイズというかボタンの一辺の高さは同じなので、
      // ファイルパネルの高さを一辺にしたら正方形になる。
      return new GridLength(size);
    }

    /// <summary>
    /// 現在行の高さから戻せない。
    /// </summary>
    /// <param name="value"></param>
    /// <param name="targetTypes"></param>
    /// <param name="parameter"></param>
    /// <param name="culture"></param>
    /// <returns></returns>
    public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
    {
      throw new NotImplementedException();
    }

    #endregion
  }
}
