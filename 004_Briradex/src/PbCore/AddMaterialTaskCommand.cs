// The background task that makes materials from files (PbMaterialMgr.AddMaterial) one after
// another and reports each through TaskWorking with an AddMaterailTaskWorkingEventArgs: the
// material, or the error when the file can't be used. When IsAddedMaterial is set the files go
// into the material tray, whose size is limited (PBEnvironment.MaterialMax): once the tray is
// full the task reports IsNumBeyond with the number of files left out (PassedCount) and stops.
// The last report has TotalCount -1: all files are done. The receiver puts the materials in the tray.
using System.Collections;
using Poolbar.EngineFacade;

namespace PbCore
{
    public class AddMaterialTaskCommand : TaskCommandBase
    {
        private readonly string[] m_files;

        public AddMaterialTaskCommand(MaterialArrayList files)
        {
            ArrayList list = (null != files) ? files : new ArrayList();
            m_files = new string[list.Count];
            for (int i = 0; i < list.Count; i++)
            {
                m_files[i] = list[i] as string;
            }
        }

        /// <summary>
        /// The files are added to the material tray, so the tray's limit applies.
        /// </summary>
        public bool IsAddedMaterial { get; set; }

        protected override void Work()
        {
            int total = m_files.Length;
            for (int i = 0; i < total; i++)
            {
                if (IsAddedMaterial && PbMaterialMgr.GetMaterialNum() >= PBEnvironment.MaterialMax)
                {
                    OnTaskWorking(AddMaterailTaskWorkingEventArgs.NumBeyond(total - i, total));
                    break;
                }
                FacadeException error;
                MaterialAdvanceBase material = PbMaterialMgr.AddMaterial(m_files[i], out error);
                OnTaskWorking(AddMaterailTaskWorkingEventArgs.Added(material, error, i + 1, total));
            }
            OnTaskWorking(AddMaterailTaskWorkingEventArgs.Added(null, null, total, -1));
        }
    }
}
