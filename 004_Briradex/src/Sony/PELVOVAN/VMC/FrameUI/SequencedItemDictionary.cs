using System.Collections.Generic;

namespace Sony.PELVOVAN.VMC.FrameUI
{
    /// <summary>
    /// The stage items by state; filled by the SequencedItem constructors.
    /// </summary>
    public class SequencedItemDictionary : Dictionary<StateEnum, SequencedItem>
    {
        private static readonly SequencedItemDictionary s_instance = new SequencedItemDictionary();

        public static SequencedItemDictionary Instance
        {
            get { return s_instance; }
        }
    }
}
