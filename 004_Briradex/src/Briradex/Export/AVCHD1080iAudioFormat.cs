/*
 * AVCHD 1080i audio format choices, numbered STANDER 0 through AUTO 2.
 */
namespace Briradex.Export
{
    enum AVCHD1080iAudioFormat
    {
        STANDER,
        FIVEDOTONE,
        AUTO,
    }
}
