using System;

namespace Poolbar.DataSource.PreviewData
{
    /// <summary>
    /// The command channel of a preview player. PbPreviewMgr.RaisePreviewCommand sets Id and the
    /// parameters (a frame, a speed or a display option, then two flags) and raises
    /// OnCommandChange, on which the engine's player listens.
    /// </summary>
    public class PreviewCommand
    {
        public PreviewCommandID Id { get; set; }
        public double Param1 { get; set; }
        public int Param2 { get; set; }
        public int Param3 { get; set; }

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
