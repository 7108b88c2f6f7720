using System;
using System.Globalization;
using System.Windows.Media;

namespace PbCore
{
    /// <summary>
    /// A title colour. The UI works in ARGB (0xAARRGGBB); titles store ABGR (0xAABBGGRR). A colour
    /// whose alpha is 0 is "no colour": the title does not use it, so it is not enabled.
    /// </summary>
    public class ColorEntry
    {
        public ulong ARGB { get; set; }

        /// <summary>
        /// A fresh empty (transparent) colour each time, so callers may change it.
        /// </summary>
        public static ColorEntry Empty
        {
            get { return new ColorEntry(); }
        }

        public bool IsEnable
        {
            get { return 0 != ((ARGB >> 24) & 0xFF); }
        }

        public static ulong ABGRtoARGB(ulong abgr)
        {
            return SwapRedBlue(abgr);
        }

        public static ulong ARGBtoABGR(ulong argb)
        {
            return SwapRedBlue(argb);
        }

        /// <summary>
        /// "#AARRGGBB" of an ARGB value, as the brush converter reads it.
        /// </summary>
        public static string ulongToColorStr(ulong argb)
        {
            return "#" + (argb & 0xFFFFFFFF).ToString("X8", CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// True when both are solid brushes of the same colour (or both are null).
        /// </summary>
        public static bool Equal(Brush first, Brush second)
        {
            if (null == first || null == second)
            {
                return first == second;
            }
            SolidColorBrush a = first as SolidColorBrush;
            SolidColorBrush b = second as SolidColorBrush;
            return null != a && null != b && a.Color == b.Color;
        }

        private static ulong SwapRedBlue(ulong value)
        {
            ulong alphaGreen = value & 0xFF00FF00;
            ulong red = (value >> 16) & 0xFF;
            ulong blue = value & 0xFF;
            return alphaGreen | (blue << 16) | red;
        }
    }
}
