namespace PbCore
{
    /// <summary>
    /// Usage-report ids the BGM stage sends through the helper facade. The numbers sit in the
    /// BGM range of the ids sent elsewhere (16 is the BGM help).
    /// </summary>
    public enum KPIEventID : uint
    {
        ResetBackgroundMusicToTplBGM = 17,
        ResetBackgroundMusicToUserBGM = 18,
        OpenMovieSetting = 19,
    }
}
