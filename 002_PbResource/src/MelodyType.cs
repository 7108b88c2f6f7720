namespace PbResource
{
    /// <summary>
    /// メロディタイプ
    /// </summary>
    public enum MelodyType
    {
        /// <summary>
        /// タイプ不明
        /// </summary>
        MelodyType_Unknown = 0,
        /// <summary>
        /// イントロ
        /// </summary>
        MelodyType_Intro = 1,
        /// <summary>
        /// Aメロ
        /// </summary>
        MelodyType_A = 2,
        /// <summary>
        /// Bメロ
        /// </summary>
        MelodyType_B = 3,
        /// <summary>
        /// Cメロ
        /// </summary>
        MelodyType_C = 4,
        /// <summary>
        /// Dメロ
        /// </summary>
        MelodyType_D = 5,
        /// <summary>
        /// Eメロ
        /// </summary>
        MelodyType_E = 6,
        /// <summary>
        /// Fメロ
        /// </summary>
        MelodyType_F = 7,
        /// <summary>
        /// サビ
        /// </summary>
        MelodyType_Sabi = 8,
        /// <summary>
        /// ソロ
        /// </summary>
        MelodyType_Solo = 9,
        /// <summary>
        /// ブリッジ
        /// </summary>
        MelodyType_Bridge = 10,
        /// <summary>
        /// Gメロ
        /// </summary>
        MelodyType_G = 11,
        /// <summary>
        /// Hメロ
        /// </summary>
        MelodyType_H = 12,
        /// <summary>
        /// Iメロ
        /// </summary>
        MelodyType_I = 13,
        /// <summary>
        /// Jメロ
        /// </summary>
        MelodyType_J = 14,
        /// <summary>
        /// Kメロ
        /// </summary>
        MelodyType_K = 15,
        /// <summary>
        /// SE-MCメロディ表示用
        /// </summary>
        MelodyType_SeMc = 16,
        /// <summary>
        /// エンディング
        /// </summary>
        MelodyType_Ending = 31
    }
}
