/*
 * AVCHD quality levels; unknown is -1, so _24M counts from 0.
 */
namespace Briradex.Export
{
    public enum AVCHDQualityType
    {
        AVCHDQualityUnknown = -1,
        AVCHDQuality_24M,
        AVCHDQuality_16M,
        AVCHDQuality_9M,
    }
}
