/*
 * MPEG2 audio format choices: STANDER 0, FIVEDOTONE 1, AUTO 2.
 */
namespace Briradex.Export
{
    enum MPEG2AudioFormat
    {
        STANDER,
        FIVEDOTONE,
        AUTO,
    }
}
