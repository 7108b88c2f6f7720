/*
 * Lists templates in the order they were added, and only this assembly can add to it. Outside code
 * reads them by index, by Count or by enumeration.
 */
using System.Collections;
using System.Collections.Generic;

namespace Poolbar.DataSource.TemplateData
{
    /// <summary>
    /// The templates of the library in catalogue order (category by category).
    /// </summary>
    public class TemplateAdvanceCollection : IEnumerable<TemplateAdvance>
    {
        private readonly List<TemplateAdvance> m_Items = new List<TemplateAdvance>();

        public int Count
        {
            get { return m_Items.Count; }
        }

        /// <summary>
        /// An index below 0 or at least Count throws ArgumentOutOfRangeException from the list.
        /// </summary>
        public TemplateAdvance this[int index]
        {
            get { return m_Items[index]; }
        }

        /// <summary>
        /// The same entry, or a null, can be added more than once without a check.
        /// </summary>
        internal void Add(TemplateAdvance item)
        {
            m_Items.Add(item);
        }

        public IEnumerator<TemplateAdvance> GetEnumerator()
        {
            return m_Items.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return m_Items.GetEnumerator();
        }
    }
}
