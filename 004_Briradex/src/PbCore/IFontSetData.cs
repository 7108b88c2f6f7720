namespace PbCore
{
    /// <summary>
    /// The font settings the font area shows and edits (colours in ARGB).
    /// </summary>
    public interface IFontSetData
    {
        ulong BorderColor { get; set; }
        string Font { get; set; }
        ulong FontColor { get; set; }
        bool IsBlod { get; set; }
        bool IsItalic { get; set; }
        bool IsOverFontSize { get; set; }
        ulong ShadowColor { get; set; }
        double UserFontSize { get; set; }
    }
}
