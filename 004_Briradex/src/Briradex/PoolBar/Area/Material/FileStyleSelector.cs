/*
 * Picks the item container style for a folder listing. Still pictures and animations get the
 * matching style from FolderView, and anything else, or a null style there, falls back to the
 * default selector.
 */
using System.Windows;
using System.Windows.Controls;
using PbCore;

namespace Briradex.PoolBar.Area.Material
{
    public class FileStyleSelector : StyleSelector
    {
        public override Style SelectStyle(object item, DependencyObject container)
        {
            Style s = null;
            if(item is IStillPicture)
            {
                s = FolderView.StillPictureStyle;
            }
            else if(item is IAnimation)
            {
                s = FolderView.AnimationHeaderStyle;
            }

            if(s == null)
            {
                s = base.SelectStyle(item, container);
            }

            return s;
        }
    }
}
