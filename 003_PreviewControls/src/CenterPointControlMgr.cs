/*
 * Static factory that builds CenterPointControl and FocusReplaceObject and returns them typed only
 * as their interfaces.
 */
using System.Windows.Controls;
using PbControls;

namespace PreviewControls
{
    public static class CenterPointControlMgr
    {
        /// <summary>
        /// 构建CenterPointControl
        /// </summary>
        /// <param name="imagePreview">预览界面</param>
        /// <param name="playArea">显示区</param>
        /// <param name="focusReplaceObject">聚焦器</param>
        public static ICenterPointControl CreateCenterPointControl(ReleaseableImage imagePreview, Border playArea, Border focusReplaceObject) {
            // Each call creates a new instance from the given image and borders; nothing is cached
            // or shared between calls.
            return new CenterPointControl(imagePreview,playArea,focusReplaceObject);
        }

        public static IFocusReplaceObject CreateFocusReplaceObject(Border focusReplaceObject) {
            return new FocusReplaceObject(focusReplaceObject);
        }
    }
}
