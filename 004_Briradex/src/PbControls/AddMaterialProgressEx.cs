// Adds the files of a folder to the folder view's materials (PbMaterialMgr.AddIexploreMaterial) in
// the background of the UI thread, one file per dispatcher turn, so the view fills while the user
// keeps working; the view loads each one's thumbnail. The progress shows on the task bar button of
// the given window (when a handle is given). MaterialAddEnd is raised once, when all files are
// added or the adding is cancelled.
using System;
using System.Collections.Generic;
using System.Windows.Threading;
using PbCore;
using Poolbar.EngineFacade;

namespace PbControls
{
    public class AddMaterialProgressEx : IDisposable
    {
        private readonly Queue<string> m_Files = new Queue<string>();
        private readonly IntPtr m_ProgressWindowHandle;
        private readonly Dispatcher m_Dispatcher;
        private readonly int m_Total;
        private int m_Done;
        private bool m_IsCanceled;
        private bool m_IsEnded;
        private bool m_NotifyEnd = true;
        private object m_Owner;

        public event d_MaterialAddEnd MaterialAddEnd;

        public AddMaterialProgressEx(MaterialArrayList files, IntPtr progressWindowHandle, Briradex.PoolBar.Area.Material.FolderView folderView)
        {
            m_ProgressWindowHandle = progressWindowHandle;
            m_Dispatcher = folderView.Dispatcher;
            m_Owner = folderView;
            foreach (object file in files)
            {
                string path = file as string;
                if (!string.IsNullOrEmpty(path))
                {
                    m_Files.Enqueue(path);
                }
            }
            m_Total = m_Files.Count;
        }

        /// <summary>
        /// The view the materials are added for; cleared when the adder is dropped.
        /// </summary>
        public object Owner
        {
            get { return m_Owner; }
            set { m_Owner = value; }
        }

        public void StartAdding()
        {
            Taskbar.Instance.SetProgressState(m_ProgressWindowHandle, TaskbarButtonProgressState.Normal);
            m_Dispatcher.BeginInvoke(DispatcherPriority.Background, new Action(AddNext));
        }

        /// <summary>
        /// Stops after the file in hand. With notifyEnd false the end is not reported.
        /// </summary>
        public void CancelAddMaterial(bool notifyEnd)
        {
            m_NotifyEnd = notifyEnd;
            m_IsCanceled = true;
        }

        public void Dispose()
        {
            m_IsCanceled = true;
            m_NotifyEnd = false;
            m_Files.Clear();
        }

        private void AddNext()
        {
            if (m_IsEnded)
            {
                return;
            }
            if (m_IsCanceled || 0 == m_Files.Count)
            {
                End();
                return;
            }
            FacadeException error;
            MaterialAdvanceBase material = PbMaterialMgr.AddIexploreMaterial(m_Files.Dequeue(), out error);
            Briradex.PoolBar.Area.Material.FolderView folderView = m_Owner as Briradex.PoolBar.Area.Material.FolderView;
            if (null != material && null != folderView)
            {
                folderView.LoadThumbnail(material);
            }
            m_Done++;
            Taskbar.Instance.SetProgressValue(m_ProgressWindowHandle, m_Done, m_Total);
            m_Dispatcher.BeginInvoke(DispatcherPriority.Background, new Action(AddNext));
        }

        private void End()
        {
            m_IsEnded = true;
            Taskbar.Instance.SetProgressState(m_ProgressWindowHandle, TaskbarButtonProgressState.None);
            d_MaterialAddEnd handler = MaterialAddEnd;
            if (m_NotifyEnd && null != handler)
            {
                handler(this, new TaskWorkingEventArgs());
            }
        }
    }
}
