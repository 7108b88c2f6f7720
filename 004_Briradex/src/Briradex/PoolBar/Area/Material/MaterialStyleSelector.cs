/*
 * Chooses a style for each material item from static styles on MaterialArea: still pictures get
 * the still-picture style, and animations get the header style or the expanded style.
 */
using System.Windows;
using System.Windows.Controls;
using Briradex.QualeNo.Area.Material;

namespace Briradex.PoolBar.Area.Material
{
    public class MaterialStyleSelector : StyleSelector
    {
        public override Style SelectStyle(object item, DependencyObject container)
        {
            Style style = null;

            if (item is PbCore.IStillPicture)
            {
                style = MaterialArea.StillPictureStyle;
            }
            else
            {
                PbCore.IAnimation animationitem = item as PbCore.IAnimation;

                // Only HEADER selects the header style, and every other extend type gets the
                // expanded style; any item that is not a still picture is read as an IAnimation.
                if (animationitem.AnimationExtendType == PbCore.AnimationExtendType.HEADER)
                {
                    style = MaterialArea.AnimationHeaderStyle;
                }
                else
                {
                    style = MaterialArea.AnimationExpandedStyle;
                }
            }

            return style;
        }
    }

}
