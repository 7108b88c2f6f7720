/*
 * Template stage; built with the music (BGM) item on its right, it becomes that item's left
 * neighbour in the sequence.
 */
using Sony.PELVOVAN.VMC.FrameUI;

namespace Sony.PELVOVAN.VMC.Dac.Strings
{
    /// <summary>
    /// The template stage.
    /// </summary>
    public class SeqItemTemplate : SequencedItem
    {
        public SeqItemTemplate(SeqItemBGM rightItem)
            : base(StateEnum.Template, rightItem, FlickDirection.Right)
        {
        }
    }
}
