/*
 * Music stage of the sequence; its constructor takes a Preview item as its right neighbour,
 * reached by flicking right.
 */
using Sony.PELVOVAN.VMC.FrameUI;

namespace Sony.PELVOVAN.VMC.Dac.Strings
{
    /// <summary>
    /// The music stage.
    /// </summary>
    public class SeqItemBGM : SequencedItem
    {
        public SeqItemBGM(SeqItemPreview rightItem)
            : base(StateEnum.BGM, rightItem, FlickDirection.Right)
        {
        }
    }
}
