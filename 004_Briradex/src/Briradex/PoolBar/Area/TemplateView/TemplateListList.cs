/*
 * Names a collection of TemplateListItem that raises change notifications whenever items are
 * added, removed or replaced.
 */
namespace Briradex.PoolBar.Area.TemplateView
{
    public class TemplateListList : System.Collections.ObjectModel.ObservableCollection<TemplateListItem> { }
}
