using System.Collections.ObjectModel;
using BgmListItem = Sony.Pelvovan.MusicProvider.DataClasses.BgmListItem;

namespace PbCore
{
    /// <summary>
    /// A music list as the lists show it.
    /// </summary>
    public class BgmListItemCollection : ObservableCollection<BgmListItem>
    {
    }
}
