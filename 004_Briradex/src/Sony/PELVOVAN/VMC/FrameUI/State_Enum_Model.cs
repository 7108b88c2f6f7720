/*
 * State and editor status enums.
 */
using System;

namespace Sony.PELVOVAN.VMC.FrameUI
{
    /// <summary>
    /// State Type Enum
    /// </summary>
    public enum StateEnum
    {
        None=0,
        /// <summary>
        /// Begin shares 100 with Project and End shares 105 with Edit, so Mediaplayer at 106 lies
        /// past End.
        /// </summary>
        Begin=100,
        Project=100,
        Material=101,
        Template=102,
        BGM=103,
        Preview=104,
        Edit=105,
        End=105,
        Mediaplayer=106,
    }

    public enum EditorStatus
    {
        Txt = 0,
        TLine,
        Edit
    }
}
