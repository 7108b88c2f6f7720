// Flags for the font settings of a title; the Pascal-case names are the same bits as the upper-case ones.
using System;

namespace PbControls
{
    [Flags]
    public enum CommonUseEnum
    {
        NONE = 0,
        FONTNAME = 0x01,
        FONTCOLOR = 0x02,
        SHADOWCOLOR = 0x04,
        BLOD = 0x08,
        ITALIC = 0x10,
        AUTOSIZE = 0x20,
        FONTSIZE = 0x40,
        BORDERCOLOR = 0x80,
        Font = FONTNAME,
        Bold = BLOD,
        Italic = ITALIC,
        FontSize = FONTSIZE,
        BigFont = AUTOSIZE,
        Color = FONTCOLOR,
        Edge = BORDERCOLOR,
        Shadow = SHADOWCOLOR,
    }
}
