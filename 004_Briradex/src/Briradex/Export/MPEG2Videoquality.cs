/*
 * MPEG2 video quality choices; declaration order sets the values, so EIGHTMBPS is 3.
 */
namespace Briradex.Export
{
    enum MPEG2Videoquality
    {
        NINEMBPS,
        SIXMBPS,
        THREEEMBPS,
        EIGHTMBPS,
        FOUREMBPS,
        AUTO,
    }
}
