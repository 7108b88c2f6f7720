namespace Sony.PELVOVAN.VMC.FrameUI.State.Export
{
    /// <summary>
    /// The sender is typed as this namespace's IExportProgressWindow, which is not the type in
    /// Briradex.Export.
    /// </summary>
    public delegate void ExportProgressFinishedEventHandler(
        IExportProgressWindow sender,
        ExportProgressFinishedEventArgs e
        );
    
}
