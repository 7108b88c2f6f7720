// A double click (mouse or touch) on an item of a material list: the item and the original event.
using System;
using System.Windows;
using PbControls;

namespace PbCore
{
    public class ContainerItemMouseDoubleClickEventArgs : EventArgs
    {
        private readonly MaterialListViewItem m_sourceItem;
        private readonly RoutedEventArgs m_originalRoutedevent;

        public ContainerItemMouseDoubleClickEventArgs(MaterialListViewItem sourceItem, RoutedEventArgs originalRoutedevent)
        {
            m_sourceItem = sourceItem;
            m_originalRoutedevent = originalRoutedevent;
        }

        public MaterialListViewItem SourceItem
        {
            get { return m_sourceItem; }
        }

        public RoutedEventArgs OriginalRoutedevent
        {
            get { return m_originalRoutedevent; }
        }
    }
}
