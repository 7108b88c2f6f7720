// A drop on one story board item: OriginalSource is the item, DragEventArgs the drop.
using System;
using System.Windows;

namespace PbCore
{
    public class ItemDragEventArgs : EventArgs
    {
        private readonly object m_OriginalSource;
        private readonly DragEventArgs m_DragEventArgs;

        public ItemDragEventArgs(object originalSource, DragEventArgs dragEventArgs)
        {
            m_OriginalSource = originalSource;
            m_DragEventArgs = dragEventArgs;
        }

        public object OriginalSource
        {
            get { return m_OriginalSource; }
        }

        public DragEventArgs DragEventArgs
        {
            get { return m_DragEventArgs; }
        }
    }
}
