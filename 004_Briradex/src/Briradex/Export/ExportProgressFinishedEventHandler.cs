namespace Briradex.Export
{
    /// <summary>
    /// The sender is the progress window (FileExportProgressDlg or FileUploadProgressDlg).
    /// </summary>
    public delegate void ExportProgressFinishedEventHandler(
        IExportProgressWindow sender,
        ExportProgressFinishedEventArgs e
        );
}
