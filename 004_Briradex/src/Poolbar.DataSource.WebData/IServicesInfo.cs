using System.Collections.Generic;

namespace Poolbar.DataSource.WebData
{
    /// <summary>
    /// A web service a movie can be uploaded to, with its limits: duration in seconds, size in
    /// bytes (0: none), frame size in pixels, and the kinds of content it takes ("video", ...).
    /// </summary>
    public interface IServicesInfo
    {
        string ServiceId { get; }
        IList<string> ContentType { get; }
        uint MaxDuration { get; }
        double MaxSize { get; }
        int MaxWidth { get; }
        int MaxHeight { get; }
    }
}
