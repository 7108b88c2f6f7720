/*
 * Empty observable collection of arbitrary objects, letting bound views track additions and
 * removals.
 */
using System.Collections.ObjectModel;

namespace Briradex.PoolBar.Area.TemplateView
{
    internal class BorderCollection : ObservableCollection<object>
    {
        public BorderCollection()
        {
        }
    }
}
