namespace PbCore
{
    /// <summary>
    /// Which font setting of a title changed. The font area raises the upper-case names, the editor
    /// reads the others: both name the same values.
    /// </summary>
    public enum FontInfoType
    {
        FONTFAMILY,
        BLOD,
        ITALIC,
        FONTSIZE,
        FONTCOLOR,
        SHADOWCOLOR,
        All,
        FontName = FONTFAMILY,
        Bold = BLOD,
        Italic = ITALIC,
        FontSize = FONTSIZE,
        FontColor = FONTCOLOR,
        ShadowColor = SHADOWCOLOR,
    }
}
