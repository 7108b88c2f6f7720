using System;

namespace Poolbar.DataSource.RenderData
{
    /// <summary>
    /// The command channel of a render: the caller sets Id and calls raise_OnCommandChange; the
    /// engine listens on OnCommandChange.
    /// </summary>
    public class RenderCommand
    {
        public RenderCommandID Id { get; set; }

        public event Action<object> OnCommandChange;

        public void raise_OnCommandChange(object param)
        {
            Action<object> handler = OnCommandChange;
            if (null != handler)
            {
                handler(param);
            }
        }
    }
}
