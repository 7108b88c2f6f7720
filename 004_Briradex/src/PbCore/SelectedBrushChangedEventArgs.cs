// A colour button's new brush and its colour as an ARGB code.
using System;
using System.Windows.Media;

namespace PbCore
{
    public class SelectedBrushChangedEventArgs : EventArgs
    {
        public ulong BrushCode { get; set; }
        public Brush NewBrush { get; set; }
    }
}
