/*
 * Keeps one event for each render phase. Each raise_* method forwards to its event through a
 * single shared null check, so raising an event with no subscribers does nothing.
 */
namespace Poolbar.DataSource.RenderData
{
    /// <summary>
    /// The events of a render. The engine raises them through the raise_* methods, from its
    /// worker thread.
    /// </summary>
    public class RenderHandler
    {
        public event RenderEventHandler OnRenderCanceled;
        public event RenderEventHandler OnRenderEnd;
        public event RenderEventHandler OnRenderError;
        public event RenderEventHandler OnRenderring;
        public event RenderEventHandler OnRenderStart;

        public void raise_OnRenderStart(object sender, IRenderEventArgs param) { Raise(OnRenderStart, sender, param); }
        public void raise_OnRenderring(object sender, IRenderEventArgs param) { Raise(OnRenderring, sender, param); }
        public void raise_OnRenderEnd(object sender, IRenderEventArgs param) { Raise(OnRenderEnd, sender, param); }
        public void raise_OnRenderError(object sender, IRenderEventArgs param) { Raise(OnRenderError, sender, param); }
        public void raise_OnRenderCanceled(object sender, IRenderEventArgs param) { Raise(OnRenderCanceled, sender, param); }

        /// <summary>
        /// The event's current delegate is passed in by value, so a handler that unsubscribes
        /// during the call cannot turn it null.
        /// </summary>
        private static void Raise(RenderEventHandler handler, object sender, IRenderEventArgs param)
        {
            if (null != handler)
            {
                // If a handler throws, the exception reaches the raiser and the later handlers do
                // not run.
                handler(sender, param);
            }
        }
    }
}
