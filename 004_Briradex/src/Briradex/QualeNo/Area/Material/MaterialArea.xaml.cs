/*
 * Adds helpers to the tray class: the rotate-menu check, detaching the lightbox handlers, a forced
 * garbage collection, and select-all handling. The key handlers keep Ctrl's pressed state in a
 * field between key-down and key-up.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Media.Animation;
using System.Windows.Threading;
using Qualeno.DataSource.ProjectData;
using Qualeno.EngineFacade;

using PbAreas;
using PbControls;
using PbCore;
using Sony.PELVOVAN.VMC.FrameUI;
using PreviewControls;
using Microsoft.Windows.Themes;
using System.IO.Compression;

namespace Briradex.QualeNo.Area.Material
{
    /// <summary>
    /// Represents a material tray. like tray in the Studio 3.0. 
    /// Also inludes the logic of this tray.
    /// </summary>
    public partial class MaterialArea : IMaterialTrayUI, INotifyPropertyChanged,
        IMaterialExpandChangedMessager, IMaterialSelectChangeMessager
    {
        /// <summary>
        /// Parameterless delegate type used for clickEvent and closeEvent.
        /// </summary>
        public delegate void DoubleClickEvent();

        /// <summary>
        /// Set when Ctrl goes down and cleared when it comes up, so a later A key press can be
        /// treated as Ctrl+A.
        /// </summary>
        private bool CtrlDown;

        /// <summary>
        /// Leaves the flags alone when nothing is selected. Rotation is enabled if any item before
        /// the first non-material is a 2D still with a Normal structure. For example, a 3D still
        /// together with a 2D landscape still enables it.
        /// </summary>
        private void IsRotateMenuEnable(ref MenuStatusArgs menuStatus)
        {
            if (MaterialList.SelectedItems.Count <= 0)
            {
                return;
            }

            bool flag = true;
            for (int i = 0; i < MaterialList.SelectedItems.Count; i++)
            {
                IMaterialAdvanceBase stillPicture = MaterialList.SelectedItems[i] as IMaterialAdvanceBase;
                if (null == stillPicture)
                {
                    break;
                }
                //Not animation and not original 3D
                if (MaterialType.Animation != stillPicture.Type && false == stillPicture.IsOriginal3D &&
                    TreeDStructureInfoEnum.Normal == stillPicture.TreeDFrameStructure)
                {
                    flag = false;
                }
            }
            if (flag)
            {
                menuStatus.RotateEnable = false;
                menuStatus.RotateMinusEnable = false;
            }
            else
            {
                menuStatus.RotateEnable = true;
                menuStatus.RotateMinusEnable = true;
            }
        }

        /// <summary>
        /// Detach the handlers from the preview window
        /// </summary>
        private void RoutingReleaseLightBox()
        {
            // Each new delegate equals the one attached in PreviewMaterial, so these lines detach
            // the three lightbox handlers.
            previewWindow.ClosePreviewMaterial -= new MaterialPreview.PreviewMaterialCloseEventHandler(previewWindow_ClosePreviewMaterial);
            previewWindow.beforeCloseLightBox -= new MaterialPreview.BeforeCloseLightBoxEventHandler(previewWindow_beforeCloseLightBox);
            previewWindow.SwitchPicEvent -= new MaterialPreview.SwichPictureEventHandler(previewWindow_SwitchPicEvent);
        }

        private void ForceGC()
        {
            GC.Collect();
            GC.WaitForPendingFinalizers();
            GC.Collect();
        }

        /// <summary>
        /// Select-all does nothing while a preview is open.
        /// </summary>
        private void AllSelected_shortkey(object sender, RoutedEventArgs e)
        {
            if (null == previewWindow)
            {
                MaterialList.SelectAll();
            }
        }

        /// <summary>
        /// Ctrl down only sets the flag; A pressed while the flag is set selects everything.
        /// </summary>
        private void ItemAllSelected_shortkey(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.LeftCtrl || e.Key == Key.RightCtrl)
            {
                CtrlDown = true;
                return;
            }
            if (e.Key == Key.A && CtrlDown)
            {
                MaterialList.SelectAll();
            }
        }

        private void UnAllSelected_shortkey(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.LeftCtrl || e.Key == Key.RightCtrl)
            {
                CtrlDown = false;
            }
        }
    }
}
