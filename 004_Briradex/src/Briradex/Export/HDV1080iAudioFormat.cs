/*
 * HDV 1080i audio formats; STANDER, at 0, is the only member.
 */
namespace Briradex.Export
{
    enum HDV1080iAudioFormat
    {
        STANDER,
    }
}
