/*
 * MP4 quality levels: unknown -1, then _15M at 0 up to _M384_15 at 7, each one above the last.
 */
namespace Briradex.Export
{
    public enum MP4QualityType
    {
        MP4QualityUnknown = -1,
        MP4Quality_15M,
        MP4Quality_9M,
        MP4Quality_3M,
        MP4Quality_768_30,
        MP4Quality_384_30,
        MP4Quality_384_15,
        MP4Quality_M768_30,
        MP4Quality_M384_15,
    }
}
