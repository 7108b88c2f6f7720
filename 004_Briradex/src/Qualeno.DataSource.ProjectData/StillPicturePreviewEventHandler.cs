using System;

namespace Qualeno.DataSource.ProjectData
{
    /// <summary>
    /// FlickElement.StillPicturePreviewed: a still picture is being previewed.
    /// </summary>
    public delegate void StillPicturePreviewEventHandler(object sender, EventArgs e);
}
