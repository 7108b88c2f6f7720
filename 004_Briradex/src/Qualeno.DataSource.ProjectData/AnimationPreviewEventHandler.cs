using System;

namespace Qualeno.DataSource.ProjectData
{
    /// <summary>
    /// FlickElement.AnimationPreviewed: a video material is being previewed.
    /// </summary>
    public delegate void AnimationPreviewEventHandler(object sender, EventArgs e);
}
