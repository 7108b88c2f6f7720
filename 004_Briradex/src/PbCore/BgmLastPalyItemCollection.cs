using System.Collections.ObjectModel;

namespace PbCore
{
    /// <summary>
    /// The last used music the music stage shows.
    /// </summary>
    public class BgmLastPalyItemCollection : ObservableCollection<ShowLastUsedBGM>
    {
    }
}
