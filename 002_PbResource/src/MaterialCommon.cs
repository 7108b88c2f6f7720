namespace PbResource
{
    /// <summary>
    /// 素材表示オプションタイプ
    /// </summary>
    public enum MaterialOption
    {
        /// <summary>
        /// 静止画
        /// </summary>
        Still,
        /// <summary>
        /// 動画
        /// </summary>
        Animation,
    }

    /// <summary>
    /// 対応言語の取得定義
    /// </summary>
    enum LANG_SUPPORT
    {
        /// <summary>
        /// NONE stays 0 so an unset field reads as no language; the SP_ values are explicit and
        /// none may be renumbered or reused.
        /// </summary>
        NONE = 0,
        SP_ENG = 1,
        SP_CHN = 2,
        SP_CHW = 3,
        SP_DEU = 4,
        SP_KOR = 5,
        SP_ESP = 6,
        SP_RUS = 7,
        SP_ITA = 8,
        SP_JPN = 9,
        SP_FRA = 10,
        SP_NLD = 11,
        SP_POL = 12,
        SP_PTB = 13,
    }
}
