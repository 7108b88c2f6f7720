/*
 * Carries the export outcome that the progress dialog reports to listeners when it closes.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using PbMediaGallery;
namespace Sony.PELVOVAN.VMC.FrameUI.State.Export
{
    public class ExportProgressFinishedEventArgs : EventArgs
    {
        public ExportResult ExportFinishedResult { get; set; }
    }
}
