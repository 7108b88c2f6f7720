// The insert marks shown on a story board item while dragging; tested as bit flags.
using System;

namespace PbCore
{
    [Flags]
    public enum LineShowType
    {
        LineShow_None = 0,
        LineShow_Left = 1,
        LineShow_Right = 2,
    }
}
