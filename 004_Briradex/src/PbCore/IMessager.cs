using System.Collections.ObjectModel;

namespace PbCore
{
    /// <summary>
    /// A window that MessagerManager can register: it lists the messages it receives and
    /// implements the matching I...Messager interface for each.
    /// </summary>
    public interface IMessager
    {
        Collection<MessagerType> Messagers { get; }
    }
}
