namespace Briradex.Export
{
    /// <summary>
    /// The sender is typed as this namespace's IExportProgressWindow, which is a different type
    /// from the one in Sony.PELVOVAN.VMC.FrameUI.State.Export.
    /// </summary>
    public delegate void ExportProgressFinishedEventHandler(
        IExportProgressWindow sender,
        ExportProgressFinishedEventArgs e
        );
}
