// The side of the story board a dragged item left it by.
namespace PbCore
{
    public enum OutLineType
    {
        Left,
        Right,
    }
}
