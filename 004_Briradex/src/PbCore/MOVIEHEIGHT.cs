namespace PbCore
{
    /// <summary>
    /// Frame heights of the export formats, in pixels.
    /// </summary>
    public static class MOVIEHEIGHT
    {
        public const uint HD1080 = 1080;
        public const uint HEIGHT1080 = 1080;
        public const uint HEIGHT480 = 480;
        public const uint SD480 = 480;
        public const uint WEB240 = 240;
    }
}
