using System.Collections.Generic;
using Poolbar.DataSource.MusicData;

namespace PbCore
{
    /// <summary>
    /// One page of recommended tracks.
    /// </summary>
    public interface IMusicRandomPage : IEnumerable<IMusicData>
    {
    }
}
