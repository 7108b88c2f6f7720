using Sony.PELVOVAN.VMC.FrameUI.State.Export;

namespace Sony.PELVOVAN.VMC.FrameUI.State.Export
{
    /// <summary>
    /// Interface for reporting progress window, such as export/upload progress
    /// </summary>
    public interface IExportProgressWindow
    {
        // Events
        event ExportProgressFinishedEventHandler ExportFinishedEvent;

        // Methods
        bool IsStopExportingFile();
        /// <summary>
        /// Implemented by each progress window, such as the export or upload progress window.
        /// </summary>
        void CloseWindow();
    }
}
