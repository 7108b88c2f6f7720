/*
 * Picks the folder view's still-picture or animation template by the item's interface type,
 * falling back to the base selector.
 */
using System.Windows;
using System.Windows.Controls;
using PbCore;

namespace Briradex.PoolBar.Area.Material
{
	class FileTemplateSelector : DataTemplateSelector
	{
		public override System.Windows.DataTemplate SelectTemplate(object item, System.Windows.DependencyObject container)
		{
			DataTemplate dt = null;
			if (item is IStillPicture)
				dt = FolderView.StillPictureTemplate;
			else if (item is IAnimation)
				dt = FolderView.AnimationTemplate;

			// Items of neither type are passed to the base selector.
			if (dt == null)
				dt = base.SelectTemplate(item, container);
			return dt;
		}
	}
}
