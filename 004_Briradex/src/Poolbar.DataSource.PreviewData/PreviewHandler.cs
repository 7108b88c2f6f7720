using System;

namespace Poolbar.DataSource.PreviewData
{
    /// <summary>
    /// The events of a preview player: start (once the player is up, with the lengths), play (the
    /// position moved), end (the play reached an end), error and the 3D face-detect state. The
    /// engine raises start, play and end through the raise_* methods; the engine stand-in has no
    /// errors or face tracker to report.
    /// </summary>
    public class PreviewHandler
    {
        public event EventHandler<IPreviewEventArgs> OnPreviewEnd;
        public event EventHandler<IPreviewEventArgs> OnPreviewError;
        public event EventHandler<IPreviewEventArgs> OnPreviewPlay;
        public event EventHandler<IPreviewEventArgs> OnPreviewSeefrontFaceDetect;
        public event EventHandler<IPreviewEventArgs> OnPreviewStart;

        public void raise_OnPreviewStart(object sender, IPreviewEventArgs param) { Raise(OnPreviewStart, sender, param); }
        public void raise_OnPreviewPlay(object sender, IPreviewEventArgs param) { Raise(OnPreviewPlay, sender, param); }
        public void raise_OnPreviewEnd(object sender, IPreviewEventArgs param) { Raise(OnPreviewEnd, sender, param); }

        private static void Raise(EventHandler<IPreviewEventArgs> handler, object sender, IPreviewEventArgs param)
        {
            if (null != handler)
            {
                handler(sender, param);
            }
        }
    }
}
