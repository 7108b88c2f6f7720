/*
 * Event data that hands an ExportResult to handlers once an export job finishes.
 */
using System;

namespace Briradex.Export
{
    public class ExportProgressFinishedEventArgs : EventArgs
    {
        public ExportResult ExportFinishedResult
        {
            get;
            set;
        }
    }
}
