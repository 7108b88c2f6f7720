/*
 * Makes the same choice as MaterialStyleSelector but returns MaterialArea's Edit variants: the
 * still-picture, animation header or animation expanded style, picked by item type and then by
 * extend type.
 */
using System.Windows;
using System.Windows.Controls;
using Briradex.QualeNo.Area.Material;

namespace Briradex.PoolBar.Area.Material
{
    public class MaterialStyleSelectorEdit : StyleSelector
    {
        public override Style SelectStyle(object item, DependencyObject container)
        {
            Style style = null;

            if (item is PbCore.IStillPicture)
            {
                style = MaterialArea.StillPictureStyleEdit;
            }
            else
            {
                PbCore.IAnimation animationitem = item as PbCore.IAnimation;

                // HEADER gives the Edit header style and any other extend type gives the Edit
                // expanded style; every item that is not a still picture is read as an IAnimation.
                if (animationitem.AnimationExtendType == PbCore.AnimationExtendType.HEADER)
                {
                    style = MaterialArea.AnimationHeaderStyleEdit;
                }
                else
                {
                    style = MaterialArea.AnimationExpandedStyleEdit;
                }
            }

            return style;
        }
    }
}
