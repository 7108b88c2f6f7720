using System.Collections.Generic;
using System.IO;
using Briradex.Stubs;
using PbCore;
using Poolbar.DataSource.ProjectData;
using Sony.PELVOVAN.VMC.FrameUI.State.Export;

namespace Briradex.Export
{
    /// <summary>
    /// Export to disc: the movie is rendered with the file settings (an SD movie for a DVD, an HD
    /// movie for a Blu-ray) into a temporary folder through FileExportProgressDlg, then handed to
    /// the disc authoring program with the project's materials when PBEnvironment.WithMaterials
    /// is 1. The temporary folder is removed afterwards.
    /// </summary>
    public class DiscExporter : ExporterBase
    {
        private const string VMSDISCFOLDER = "VMSDisc";
        private string m_strMovieDir = Path.Combine(Path.GetTempPath(), VMSDISCFOLDER);

        protected override ExportResult BeforeExport()
        {
            if (!DiscAuthoring.IsAvailable())
            {
                PbMessageBox.ShowUnKnownErrorInfo(OwnerWindow as IMessageBoxParent);
                return ExportResult.ErError;
            }
            Directory.CreateDirectory(m_strMovieDir);
            PbExportManager.FilePath = Path.Combine(m_strMovieDir, PbExportManager.FileName + Path.GetExtension(PbExportManager.FilePath));
            PbExportManager.IsDiscSpaceLess = false;
            return ExportResult.ErSucceeded;
        }

        protected override void DoExport()
        {
            FileExportProgressDlg exportDlg = new FileExportProgressDlg();
            exportDlg.Owner = OwnerWindow;
            AttachFinishHandler(exportDlg);
            PbApplication.AppManager.CurrentApp.ExportProgressWindow = exportDlg;
            exportDlg.ShowDialog();
            PbApplication.AppManager.CurrentApp.ExportProgressWindow = null;

            if (ExportResult.ErSucceeded == ExportRet)
            {
                string disc = DiscAuthoring.WriteDisc(PbExportManager.FilePath, PbExportManager.FileName, DiscMaterials());
                if (null == disc)
                {
                    PbExportManager.IsDiscSpaceLess = new FileInfo(PbExportManager.FilePath).Length > DiscAuthoring.Capacity(PbExportManager.FilePath);
                    PbMessageBox.ShowUnKnownErrorInfo(OwnerWindow as IMessageBoxParent);
                    // The movie was rendered but the disc not written: the export failed.
                    ExportProgressFinishedEventArgs failed = new ExportProgressFinishedEventArgs();
                    failed.ExportFinishedResult = ExportResult.ErError;
                    OnExportFinished(exportDlg, failed);
                }
            }
        }

        protected override ExportResult AfterExport()
        {
            PbExportManager.ReleaseResources();
            try
            {
                if (Directory.Exists(m_strMovieDir))
                {
                    Directory.Delete(m_strMovieDir, true);
                }
            }
            catch
            {
            }
            return ExportResult.ErSucceeded;
        }

        public override bool IsAvailable()
        {
            return DiscAuthoring.IsAvailable();
        }

        /// <summary>
        /// The files of the project's materials when they go on the disc too, else null.
        /// </summary>
        private static IList<string> DiscMaterials()
        {
            if (1 != PBEnvironment.WithMaterials)
            {
                return null;
            }
            List<string> files = new List<string>();
            MaterialAdvanceCollection materials = PbMaterialMgr.GetMaterialCollection();
            for (int i = 0; i < materials.Count; i++)
            {
                files.Add(((IMaterial)materials[i]).Filename);
            }
            return files;
        }
    }
}
