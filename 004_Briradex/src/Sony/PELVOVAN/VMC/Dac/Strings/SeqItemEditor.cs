using Sony.PELVOVAN.VMC.FrameUI;

namespace Sony.PELVOVAN.VMC.Dac.Strings
{
    /// <summary>
    /// The edit stage, hanging below Preview.
    /// </summary>
    public class SeqItemEditor : SequencedItem
    {
        public SeqItemEditor(SequencedItem rightItem)
            : base(StateEnum.Edit, rightItem, FlickDirection.Down)
        {
        }
    }
}
