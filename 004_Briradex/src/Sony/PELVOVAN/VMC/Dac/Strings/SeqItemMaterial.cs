/*
 * Material stage; built with the Template item on its right, it becomes that item's left
 * neighbour, reached rightward.
 */
using Sony.PELVOVAN.VMC.FrameUI;

namespace Sony.PELVOVAN.VMC.Dac.Strings
{
    /// <summary>
    /// The material stage.
    /// </summary>
    public class SeqItemMaterial : SequencedItem
    {
        public SeqItemMaterial(SeqItemTemplate rightItem)
            : base(StateEnum.Material, rightItem, FlickDirection.Right)
        {
        }
    }
}
