/*
 * Keeps a WPF check box for 3D-to-2D conversion in step with static export and project flags. Init
 * shows the box only for 3D templates, clears it, and sets ExportMode false for 3D and true
 * otherwise. The checked handler mirrors the box into ExportMode and Is3DTo2DCheckBoxChecked, and
 * Save copies it into Cover3DTo2DIsChecked.
 */
using System.Windows.Controls;
using Briradex.Export;
using PbCore;

namespace Briradex.PoolBar.Dialog.ExportDialog
{
    class Cover3DTo2D
    {
        public void Init3DTo2DCheckBox(CheckBox chb3Dto2D)
        {
            if (PbProjectMgr.IsCurrent3DTemplate)
            {
                PbExportManager.ExportMode = false;

                chb3Dto2D.Visibility = System.Windows.Visibility.Visible;
            }
            else
            {
                PbExportManager.ExportMode = true;
                chb3Dto2D.Visibility = System.Windows.Visibility.Collapsed;
            }
            // Both branches clear the box, so each initialisation starts with conversion off.
            chb3Dto2D.IsChecked = false;
            PbProjectMgr.Is3DTo2DCheckBoxChecked = false;
        }

        public void OnConvert3dto2DCheckBox_Checked(CheckBox chb3Dto2D)
        {
            // The box must not be indeterminate, because casting a null IsChecked to bool throws.
            if ((bool)chb3Dto2D.IsChecked)
            {
                PbExportManager.ExportMode = true;
            }
            else
            {
                PbExportManager.ExportMode = false;
            }
            if ((bool)chb3Dto2D.IsChecked)
            {
                PbProjectMgr.Is3DTo2DCheckBoxChecked = true;
            }
            else
            {
                PbProjectMgr.Is3DTo2DCheckBoxChecked = false;
            }
        }

        public void Save3DTo2DCheck(CheckBox chb3Dto2D)
        {
            // Only the saved flag is written here, and ExportMode stays as the handler left it.
            if ((bool)chb3Dto2D.IsChecked)
                PbExportManager.Cover3DTo2DIsChecked = true;
            else
                PbExportManager.Cover3DTo2DIsChecked = false;
        }
    }
}
