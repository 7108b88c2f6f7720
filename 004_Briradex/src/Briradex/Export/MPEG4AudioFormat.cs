/*
 * MPEG4 audio formats; STANDER, at 0, is the only member.
 */
namespace Briradex.Export
{
    enum MPEG4AudioFormat
    {
        STANDER,
    }
}
