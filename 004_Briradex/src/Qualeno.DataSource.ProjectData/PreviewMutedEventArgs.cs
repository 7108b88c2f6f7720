using System;

namespace Qualeno.DataSource.ProjectData
{
    /// <summary>
    /// Argument of FlickElement.PreviewMuted.
    /// </summary>
    public class PreviewMutedEventArgs : EventArgs
    {
    }
}
