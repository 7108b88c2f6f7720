using System.Collections;

namespace PbCore
{
    /// <summary>
    /// A playlist handed over on the command line (.mpl): the files it names.
    /// </summary>
    public interface IPlayList
    {
        ICollection ReadFiles();
    }
}
