namespace PbCore
{
    /// <summary>
    /// The values the export settings (PBEnvironment UseFor, HDType, AVCHDQuality, MPEG2Quality,
    /// MP4Quality, Format, Optimize, WithLabels) are stored with. Each setting counts from 0;
    /// the uses (HD 0, SD 1, WEB 2) match Briradex.Export.MovieOutputFor.
    /// </summary>
    public static class VALUEMEANING
    {
        public const int RESOLUTIONTYPEHD = 0;
        public const int RESOLUTIONTYPESD = 1;
        public const int RESOLUTIONTYPEWEB = 2;

        // HD movie type; any other value is the 3D (MVC) type
        public const int HDTYPEAVCHD = 0;
        public const int HDTYPEHDV = 1;

        public const int AVCHDQUANLITYAVCSCHD = 0;
        public const int AVCHDQUANLITYAVCHD222 = 1;
        public const int AVCHDQUANLITYAVCHD555 = 2;

        public const int MPEG2HI = 0;
        public const int MPEG2HD = 1;
        public const int MPEG2TV = 2;

        public const int MP4QUALITYAVCPF30 = 0;
        public const int MP4QUALITYAVCPF60 = 1;
        public const int MP4QUALITYAVC60PF60 = 2;
        public const int MP4QUALITYMPEG30 = 3;
        public const int MP4QUALITYMPEG60 = 4;
        public const int MP4QUALITYLOW = 5;
        public const int MP4QUALITYSW720 = 6;
        public const int MP4QUALITYSW360 = 7;

        public const int VIDEOFORMATNTSC = 0;     // any other value is PAL

        public const int OPTIMIZEOFF = 0;         // any other value enhances the video

        // 0: no labels on the exported file (ExporterBase counts any other value as labelled)
        public const int WITHLABLESNONE = 0;
    }
}
