namespace PbCore
{
    /// <summary>
    /// Frame widths of the export formats, in pixels.
    /// </summary>
    public static class MOVIEWIDTH
    {
        public const uint AVC1920 = 1920;
        public const uint AVCHD1920 = 1920;
        public const uint AVCHD1440 = 1440;
        public const uint SD720 = 720;
        public const uint WEB320 = 320;
        public const uint WIDTH640 = 640;
        public const uint WIDTH1280 = 1280;
        public const uint WIDTH1920 = 1920;
    }
}
