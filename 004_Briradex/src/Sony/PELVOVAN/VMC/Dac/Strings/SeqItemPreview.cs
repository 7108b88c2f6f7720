using Sony.PELVOVAN.VMC.FrameUI;

namespace Sony.PELVOVAN.VMC.Dac.Strings
{
    /// <summary>
    /// The preview stage, last of the left-right chain.
    /// </summary>
    public class SeqItemPreview : SequencedItem
    {
        public SeqItemPreview(SequencedItem rightItem)
            : base(StateEnum.Preview, rightItem, FlickDirection.Right)
        {
        }
    }
}
