/*
 * MPEG2 audio codec choices, numbered AUTO 0 through AC3_5_1CH 3.
 */
namespace Briradex.Export
{
    enum MPEG2AudioCodec
    {
        AUTO,
        MP2,
        AC3_2CH,
        AC3_5_1CH,
    }
}
