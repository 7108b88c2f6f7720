/*
 * MPEG2 quality levels; unknown is -1, so _9M counts from 0.
 */
namespace Briradex.Export
{
    public enum MPEG2QualityType
    {
        MPEG2QualityUnknown = -1,
        MPEG2Quality_9M,
        MPEG2Quality_6M,
        MPEG2Quality_3M,
    }
}
