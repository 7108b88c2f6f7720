namespace PbCore
{
    /// <summary>
    /// The kind of 3D display the 3D preview plays on; the value is the display option the
    /// video engine is given.
    /// </summary>
    public enum S3DDeviceType
    {
        None = 0,
        // A 3D TV on HDMI: the display mode is switched for 3D play.
        Hdmi3DTV = 1,
        // A glasses-free panel that follows the viewer's face (SeeFront).
        SeeFront = 2,
    }
}
