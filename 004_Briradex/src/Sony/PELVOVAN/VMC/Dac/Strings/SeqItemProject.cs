/*
 * Project list stage; built with the Material item on its right, it becomes Material's left
 * neighbour in the sequence.
 */
using Sony.PELVOVAN.VMC.FrameUI;

namespace Sony.PELVOVAN.VMC.Dac.Strings
{
    /// <summary>
    /// The project list stage.
    /// </summary>
    public class SeqItemProject : SequencedItem
    {
        public SeqItemProject(SeqItemMaterial rightItem)
            : base(StateEnum.Project, rightItem, FlickDirection.Right)
        {
        }
    }
}
