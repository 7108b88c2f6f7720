/*
 * Chooses a WPF item style from the global view mode: in Symbol mode, still pictures get one style
 * and other items another; other modes get none.
 */
using System.Windows;
using System.Windows.Controls;

using PbCore;

namespace PbAreas
{
	public class MaterialStyleSelector : StyleSelector
	{
		public override Style SelectStyle(object item, DependencyObject container)
		{
			var viewMode = PbMaterialMgr.GetDataViewMode();
			switch (viewMode)
			{
				case DataViewMode.Symbol:
					if (item is IStillPicture)
					{
						return MaterialArea.StillPictureStyle;
					}

					return MaterialArea.AnimationHeaderStyle;

				default:
					break;
			}

			// Null means no style is chosen here, so WPF keeps the default.
			return null;
		}
	}
}
