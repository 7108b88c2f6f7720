namespace Poolbar.DataSource.RenderData
{
    /// <summary>
    /// MP4 qualities: the ERMP4AVCQ* ones of the file export settings and the web upload tiers
    /// (bit rate and picture height) chosen by the upload size.
    /// </summary>
    public enum RenderMP4AVCQuality
    {
        ERMP4AVCQError,
        ERMP4AVCQ640480Pf30,
        ERMP4AVCQ640480Pf60,
        ERMP4AVCQ1920Pf60,
        ERMP4AVCQ320240Pf30,
        ERMP4AVCQ320240Pf60,
        ERMP4AVCQLow,
        ERMP4AVCQSw720,
        ERMP4AVCQSw360,
        MP4AVC_15M_1080P,
        MP4AVC_9M_720P,
        MP4AVC_3M_360P,
        MP4AVC_768_CIF,
        MP4AVC_384_CIF,
    }
}
