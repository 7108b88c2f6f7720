/*
 * Exports to a file through a modal progress dialog and, after a successful export, registers the
 * output file with labels in PMB. BeforeExport always succeeds. DoExport shows
 * FileExportProgressDlg while publishing it as the application's export progress window.
 * AfterExport releases export resources before any PMB work and reports success whatever the
 * outcome.
 */
using System.Windows;
using System.Collections.Generic;
using PbCore;
using Poolbar.DataSource.PMBData;
using Poolbar.DataSource.TemplateData;
using Poolbar.DataSource.RenderData;
using Poolbar.HelperFacade;
using Sony.PELVOVAN.VMC.FrameUI.State.Export;

namespace Briradex.Export
{
    public class FileExporter : ExporterBase
    {
        protected override ExportResult BeforeExport()
        {
            return ExportResult.ErSucceeded;
        }

        protected override void DoExport()
        {
            FileExportProgressDlg exportDlg = new FileExportProgressDlg();

            exportDlg.Owner = OwnerWindow;
            // Hooked before ShowDialog so the dialog's finished event reaches ExporterBase and
            // sets ExportRet.
            AttachFinishHandler(exportDlg);

            PbApplication.AppManager.CurrentApp.ExportProgressWindow = exportDlg;

            // ShowDialog blocks until the dialog closes; the app-wide reference is cleared only
            // after that.
            exportDlg.ShowDialog();
            PbApplication.AppManager.CurrentApp.ExportProgressWindow = null;
        }

        protected override ExportResult AfterExport()
        {
            PbExportManager.ReleaseResources();

            // Registration happens only when ExportRet is ErSucceeded, PMB is installed and a
            // register folder is forced.
            if ((ExportRet == ExportResult.ErSucceeded) &&
                (PbExportManager.IsPMBInstalled) &&
                (PbExportManager.IsForceToRegisterFolder))
            {
                string newName = PbExportManager.PMBNewLabelName;
                IHelperFacade helperFacade = PbFacadeManager.CreateHelperFacde();
                // With a new label name the list is replaced: it is cleared, then holds the new
                // label only if AddLabelToPMB reports it was added, so a failed add leaves it
                // empty. With no name the existing list is kept.
                if (false == string.IsNullOrEmpty(newName))
                {
                    if (null == PbExportManager.PMBLabelList)
                    {
                        PbExportManager.PMBLabelList = new List<IPMBLabel>();
                    }
                    PbExportManager.PMBLabelList.Clear();

                    IPMBLabel newLabel = new PMBLabel();
                    if (null != helperFacade)
                    {
                        bool isAdded = helperFacade.AddLabelToPMB(PbExportManager.PMBLabelParent, newName, out newLabel);

                        if (isAdded)                        
                        {
                            newLabel.IsChecked = true;
                            PbExportManager.PMBLabelList.Add(newLabel);
                        }
                    }
                }
                if ((null != PbExportManager.PMBLabelList) && (PbExportManager.PMBLabelList.Count > 0))
                {
                    int index = 0;
                    // One GUID string per label, in list order, stored in both PBEnvironment and
                    // PbExportManager.
                    string[] labelGUIDs = new string[PbExportManager.PMBLabelList.Count];
                    if (null != labelGUIDs)
                    {
                        foreach (IPMBLabel label in PbExportManager.PMBLabelList)
                        {
                            labelGUIDs[index++] = label.LabelGUID.ToString();
                        }
                        PbCore.PBEnvironment.CheckedLabelsGUID = labelGUIDs;
                        PbExportManager.CheckedLabelsGUID = labelGUIDs;
                    }
                }
                if (null != helperFacade)
                {
                    // Called even when the label list is empty or null.
                    helperFacade.RegisterFileToPMB(PbExportManager.FilePath, PbExportManager.PMBLabelList);
                }
            }
            // Always ErSucceeded; Export returns ExportRet rather than this value.
            return ExportResult.ErSucceeded;
        }

        public override bool IsAvailable()
        {
            return true;
        }
    }
}
