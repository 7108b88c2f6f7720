// Raised while a drag inside a story board is past its left or right edge: the handler scrolls
// InnerSrcoll one line that way.
using System;
using System.Windows.Controls;

namespace PbCore
{
    public class DragOutLineEventArgs : EventArgs
    {
        private readonly OutLineType m_OutLineType;
        private readonly ScrollViewer m_InnerSrcoll;

        public DragOutLineEventArgs(OutLineType outLineType, ScrollViewer innerSrcoll)
        {
            m_OutLineType = outLineType;
            m_InnerSrcoll = innerSrcoll;
        }

        public OutLineType OutLineType
        {
            get { return m_OutLineType; }
        }

        public ScrollViewer InnerSrcoll
        {
            get { return m_InnerSrcoll; }
        }
    }
}
