using Sony.PELVOVAN.VMC.FrameUI;

namespace Sony.PELVOVAN.VMC.Dac.Strings
{
    /// <summary>
    /// An end of the stage sequence; not a stage and never reachable.
    /// </summary>
    public class SeqItemNone : SequencedItem
    {
        public SeqItemNone(SequencedItem rightItem)
            : base(StateEnum.None, rightItem, FlickDirection.None)
        {
        }
    }
}
