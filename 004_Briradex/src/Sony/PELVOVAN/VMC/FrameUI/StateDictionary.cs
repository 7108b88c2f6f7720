/*
 * Looks up state items by state, creating each one through StateItemFactory on first access and
 * reusing it afterwards.
 */
using System.Collections.Generic;

namespace Sony.PELVOVAN.VMC.FrameUI
{
    public class StateDictionary : Dictionary<StateEnum, StateItem>
    {
        public new StateItem this[StateEnum key]
        {
            get
            {
                if (!ContainsKey(key))
                {
                    Add(key, StateItemFactory.CreateStateItem(key));
                }
                return base[key];
            }
        }
    }
}
