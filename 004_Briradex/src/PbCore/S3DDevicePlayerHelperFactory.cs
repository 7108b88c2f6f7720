/*
 * Each call builds a new Stereo3DPlayHelper for the given device.
 */
namespace PbCore
{
    public static class S3DDevicePlayerHelperFactory
    {
        public static Stereo3DPlayHelper CreateS3DDevicePlayerHelper(S3DDeviceType device)
        {
            return new Stereo3DPlayHelper(device);
        }
    }
}
