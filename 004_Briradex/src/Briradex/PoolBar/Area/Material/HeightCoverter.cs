/*
 * Two WPF value converters for one-way bindings, each returning a height as a double. Both
 * ConvertBack methods throw, so neither converter can serve a two-way binding.
 */
using System;
using System.Windows.Data;
using System.Windows.Media;
using System.Windows;

namespace Briradex.PoolBar.Area.Material
{
	public class FileRootHeightCoverter : IValueConverter
	{
		private const int MinWidth = 100;
		private const int MinHeight = 100;

		#region IValueConverter Members

		public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
		{
			double h = MinHeight;
			double originh = (double)value;
			// Dividing by 100 and then multiplying by 100 returns the value unchanged, so 250.0
			// gives 250.0. The unboxing cast above throws InvalidCastException unless the bound
			// value is a boxed double.
			h = originh / (double)MinHeight * (double)MinWidth;
			return h;
		}

		public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
		{
			throw new NotImplementedException();
		}

		#endregion
	}

	public class HeightCoverter : IValueConverter
	{
		private const int MaxHeight = 83;

		#region IValueConverter Members

		public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
		{
			double h = MaxHeight;
			ImageSource image = value as ImageSource;
			if ( image != null )
			{
				// Portrait or square images get the full 83. Landscape images scale by height over
				// width, so a 200 by 100 image gives 83 * 0.5 = 41.5. A null or non-image value
				// also returns 83.
				if ( image.Width <= image.Height )
				{
					h = MaxHeight;
				}
				else
				{
					h = MaxHeight * ( image.Height / image.Width );
				}
			}
			return h;
		}

		public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
		{
			throw new NotImplementedException();
		}

		#endregion
	}
}
