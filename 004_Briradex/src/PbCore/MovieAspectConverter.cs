/*
 * Maps AspectType values to the fixed texts "16:9", "16:10", "4:3" and "3D" and back; each
 * direction falls back to 16:9, so input with no match never fails.
 */
using System;

namespace PbCore
{
    /// <summary>
    /// Aspect to the text the movie settings list shows, and back.
    /// </summary>
    public class MovieAspectConverter
    {
        private const string ASPECT_16X9 = "16:9";
        private const string ASPECT_16X10 = "16:10";
        private const string ASPECT_4X3 = "4:3";
        private const string ASPECT_3D = "3D";

        /// <summary>
        /// Aspect16X9 and any value not listed take the default branch and give "16:9".
        /// </summary>
        public static string AspectTypeConvertString(AspectType aspect)
        {
            switch (aspect)
            {
                case AspectType.Aspect16X10:
                    return ASPECT_16X10;
                case AspectType.Aspect4X3:
                    return ASPECT_4X3;
                case AspectType.Movie3D:
                    return ASPECT_3D;
                default:
                    return ASPECT_16X9;
            }
        }

        /// <summary>
        /// Unknown text gives 16:9, the aspect of new projects.
        /// </summary>
        public static AspectType ConvertAspectType(string text)
        {
            // The match is exact and case-sensitive: "3d", " 4:3" or null all fall to the default.
            switch (text)
            {
                case ASPECT_16X10:
                    return AspectType.Aspect16X10;
                case ASPECT_4X3:
                    return AspectType.Aspect4X3;
                case ASPECT_3D:
                    return AspectType.Movie3D;
                default:
                    return AspectType.Aspect16X9;
            }
        }
    }
}
