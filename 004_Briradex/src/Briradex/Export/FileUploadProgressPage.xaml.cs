using System;
using System.Threading;
using System.Windows.Controls;
using PbCore;
using PbResource;

namespace Briradex.Export
{
    /// <summary>
    /// The upload step of FileUploadProgressDlg: hands the rendered MP4 (FileUploadProgressDlg.FilePath)
    /// to the service WebUploadExporter prepared, on a worker thread, and reports the answer on the
    /// UI thread: the address goes to FileUploadProgressDlg.UploadFileUrl before UploadSucceed.
    /// </summary>
    public partial class FileUploadProgressPage : Page
    {
        private IMessageBoxParent m_Parent;
        private bool m_bSucceed = false;
        private bool m_IsCancelExited = false;

        public FileUploadProgressPage(IMessageBoxParent parent)
        {
            m_Parent = parent;
            InitializeComponent();
            statictext.Text = StringLoader.GlobalStringLoader.GetString("D_PRGF_STR_13");
        }

        public event OnUploadSucceedEventHandler UploadSucceed;
        public event OnUploadErrorEventHandler UploadError;

        public bool IsSucceed
        {
            get { return m_bSucceed; }
        }

        public bool CancelExisted
        {
            get { return m_IsCancelExited; }
        }

        public void Start()
        {
            string filePath = FileUploadProgressDlg.FilePath;
            Thread uploadThread = new Thread(() =>
            {
                string url = null;
                try
                {
                    url = PbFacadeManager.CreateHelperFacde().Upload(filePath);
                }
                catch
                {
                }
                Dispatcher.BeginInvoke(new Action(() => UploadFinished(url)));
            });
            uploadThread.IsBackground = true;
            uploadThread.Start();
        }

        private void UploadFinished(string url)
        {
            // After a cancel the dialog is gone and no longer waits for the answer.
            if (m_IsCancelExited)
            {
                return;
            }
            if (string.IsNullOrEmpty(url))
            {
                PbMessageBox.ShowUnKnownErrorInfo(m_Parent);
                if (null != UploadError)
                {
                    UploadError(this, EventArgs.Empty);
                }
            }
            else
            {
                m_bSucceed = true;
                FileUploadProgressDlg.UploadFileUrl = url;
                if (null != UploadSucceed)
                {
                    UploadSucceed(this, EventArgs.Empty);
                }
            }
        }

        /// <summary>
        /// The service takes the file in one call that cannot be broken off, so a cancel only lets
        /// the dialog close at once; the answer that comes later is dropped.
        /// </summary>
        public void UploadCancel()
        {
            m_IsCancelExited = true;
        }
    }
}
