// Creates the preview windows of the material areas: the scene editor (opened at the active range
// of a scene) and the material lightbox (growing from a thumbnail's rectangle).
using System;
using System.Windows;
using Briradex.PoolBar.Area.Edit;
using PbCore;

namespace PbControls
{
    public static class PreviewControlManager
    {
        public static MaterialEditor CreateMaterialEditor(object frameBegin, object timeBegin, Window owner)
        {
            return new MaterialEditor(frameBegin, timeBegin, owner);
        }

        /// <summary>
        /// startPoint is where a video starts playing (0 for a picture); isLeftTray tells the
        /// lightbox it was opened from the folder view (the left tray); isChecked is the check mark it shows.
        /// </summary>
        public static MaterialPreview CreateMaterialPreview(ValueType startPoint, bool isLeftTray, bool isChecked, Rect startRect)
        {
            return new MaterialPreview(startPoint, isLeftTray, isChecked, startRect);
        }
    }
}
