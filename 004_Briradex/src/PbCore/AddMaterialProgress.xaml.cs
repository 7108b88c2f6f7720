// The modal progress window of the material tray: it adds the files one by one to the project's
// materials (PbMaterialMgr.AddMaterial) and has their thumbnails made, shows how far it got, and
// stops on Cancel or when the material limit (PBEnvironment.MaterialMax) is reached. More files can
// be queued while it runs (AddMaterial). Files that could not be added are listed at the end and
// ErrorExisted is raised.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Windows;
using System.Windows.Threading;
using Poolbar.EngineFacade;

namespace PbCore
{
    public partial class AddMaterialProgress : Window, IDisposable
    {
        private readonly Queue<string> m_Files = new Queue<string>();
        private readonly List<string> m_FailedFiles = new List<string>();
        private int m_Total;
        private int m_Done;
        private bool m_IsCanceled;
        private bool m_IsLimitReached;
        private bool m_IsRunning;

        public event EventHandler ErrorExisted;

        /// <summary>
        /// The owner handle and the tray are the caller's context; the files go to PbMaterialMgr.
        /// </summary>
        public AddMaterialProgress(MaterialArrayList files, IntPtr ownerHandle, Briradex.QualeNo.Area.Material.MaterialArea materialArea)
        {
            InitializeComponent();
            AddMaterial(files);
            ContentRendered += delegate { Start(); };
            Closing += OnClosing;
        }

        /// <summary>
        /// Queues more files; they are added after the ones already waiting.
        /// </summary>
        public void AddMaterial(MaterialArrayList files)
        {
            if (null == files)
            {
                return;
            }
            foreach (object file in files)
            {
                string path = file as string;
                if (!string.IsNullOrEmpty(path))
                {
                    m_Files.Enqueue(path);
                    m_Total++;
                }
            }
            UpdateProgress(string.Empty);
        }

        public void Dispose()
        {
            m_IsCanceled = true;
            m_Files.Clear();
        }

        private void Start()
        {
            if (m_IsRunning)
            {
                return;
            }
            m_IsRunning = true;
            Dispatcher.BeginInvoke(DispatcherPriority.Background, new Action(AddNext));
        }

        /// <summary>
        /// Adds one file per call and queues itself again, so the window keeps drawing and Cancel
        /// is seen between files.
        /// </summary>
        private void AddNext()
        {
            if (m_IsCanceled || 0 == m_Files.Count)
            {
                Finish();
                return;
            }
            if (PbMaterialMgr.GetMaterialNum() >= MaterialLimit)
            {
                m_IsLimitReached = true;
                Finish();
                return;
            }
            string path = m_Files.Dequeue();
            UpdateProgress(path);
            FacadeException error;
            MaterialAdvanceBase material = PbMaterialMgr.AddMaterial(path, out error);
            if (null != error || null == material)
            {
                m_FailedFiles.Add(path);
            }
            else
            {
                PbMaterialMgr.GetMaterialCollection().Add(material);
                AttachImageTaskCommand attachImage = new AttachImageTaskCommand();
                // Ahead of the folder view's pictures still waiting, so the tray shows its own first.
                attachImage.Priority = TaskPriority.Medium;
                attachImage.AttachImageMaterialList.Add(material);
                attachImage.TaskWorking += OnThumbnailMade;
                ThreadTaskManager.Instance.AddCommand(attachImage);
            }
            m_Done++;
            UpdateProgress(path);
            Dispatcher.BeginInvoke(DispatcherPriority.Background, new Action(AddNext));
        }

        /// <summary>
        /// Shows the thumbnail made on the task thread on the material, on the UI thread.
        /// </summary>
        private static void OnThumbnailMade(object sender, TaskWorkingEventArgs e)
        {
            AttachImageTaskWorkingEventArgs made = (AttachImageTaskWorkingEventArgs)e;
            ((AttachImageTaskCommand)sender).Dispatcher.BeginInvoke(new Action(delegate
            {
                made.Material.ThumbnailImage = made.ImageSource;
            }));
        }

        private static int MaterialLimit
        {
            get { return PBEnvironment.MaterialMax; }
        }

        private void UpdateProgress(string currentFile)
        {
            progressBar.Maximum = Math.Max(1, m_Total);
            progressBar.Value = m_Done;
            statusText.Text = string.Format("Adding materials... {0} of {1}", Math.Min(m_Done + 1, m_Total), m_Total);
            fileText.Text = string.IsNullOrEmpty(currentFile) ? string.Empty : Path.GetFileName(currentFile);
        }

        private void Finish()
        {
            m_IsRunning = false;
            bool hasError = m_IsLimitReached || 0 < m_FailedFiles.Count;
            if (hasError)
            {
                StringBuilder message = new StringBuilder();
                if (m_IsLimitReached)
                {
                    message.AppendFormat("The tray already holds the largest number of materials ({0}). {1} file(s) were not added.", MaterialLimit, m_Files.Count).AppendLine();
                }
                if (0 < m_FailedFiles.Count)
                {
                    message.AppendLine("These files could not be added:");
                    foreach (string file in m_FailedFiles)
                    {
                        message.AppendLine(file);
                    }
                }
                MessageBox.Show(this, message.ToString(), Title, MessageBoxButton.OK, MessageBoxImage.Warning);
                EventHandler handler = ErrorExisted;
                if (null != handler)
                {
                    handler(this, EventArgs.Empty);
                }
            }
            Close();
        }

        /// <summary>
        /// Closing the window while files are being added cancels instead; it closes after the
        /// file in hand.
        /// </summary>
        private void OnClosing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            if (m_IsRunning)
            {
                e.Cancel = true;
                OnCancelClick(sender, null);
            }
        }

        private void OnCancelClick(object sender, RoutedEventArgs e)
        {
            m_IsCanceled = true;
            cancelButton.IsEnabled = false;
            statusText.Text = "Canceling...";
        }
    }
}
