using System.Windows;

namespace PbCore
{
    /// <summary>
    /// Makes the collector of what a drag carries.
    /// </summary>
    public class DragDropFileCollectorBuilder
    {
        private readonly IDataObject m_Data;

        public DragDropFileCollectorBuilder(IDataObject data)
        {
            m_Data = data;
        }

        public IDragDropFileCollector Build()
        {
            return new DragDropFileCollector(m_Data);
        }
    }
}
