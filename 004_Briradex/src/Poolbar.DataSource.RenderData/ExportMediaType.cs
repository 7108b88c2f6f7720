namespace Poolbar.DataSource.RenderData
{
    /// <summary>
    /// What the engine writes. The export settings name the file types twice (Emt* as chosen from
    /// the settings, Eot* in the export code), so the pairs share a value. The MEDIATYPE_* bits say
    /// which streams a render takes in (pictures, sound, video).
    /// </summary>
    public enum ExportMediaType
    {
        EmtUnknown = 0,
        EotAVCHDFile = 1,
        EotHDVFile = 2,
        EotMVCDisc = 3,
        EotDVD = 4,
        EotMP4Video = 5,
        EotBlueRayDisc = 6,
        EotSagittarius = 7,
        EotMVCFile = 8,
        EmtAvchdFile = EotAVCHDFile,
        EmtHdvFile = EotHDVFile,
        EmtWb3DAvchdFile = EotMVCDisc,
        EmtSdFile = EotDVD,
        EmtWebFile = EotMP4Video,
        MEDIATYPE_PICTURE = 0x100,
        MEDIATYPE_SOUND = 0x200,
        MEDIATYPE_VIDEO = 0x400,
    }
}
