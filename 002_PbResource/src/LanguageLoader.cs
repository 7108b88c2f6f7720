/*
 * Reports the user interface language through a native function imported from a DLL, and gives the
 * current culture's date and time patterns. The integer id from the native call is read through
 * FontDef.LANG_SUPPORT. GetLanguageName maps that id to a culture name, which StringLoader uses to
 * pick its string table.
 */
using System.Globalization;
using System.Runtime.InteropServices;

namespace PbResource
{
    public class LanguageLoader
    {
        private const string PELVOVANUpdate_dll = @"PELVOVANUpdate.dll";

        /// <summary>
        /// The DLL is located at run time on the first call; if it cannot be loaded, the call
        /// throws DllNotFoundException.
        /// </summary>
        [DllImport(PELVOVANUpdate_dll, EntryPoint = "GetLanguage", CharSet = CharSet.Unicode)]
        extern static int VUL_GetLanguage();

        private static string m_LanguageName = string.Empty;

        public static string GetLanguageName()
        {
            // Only a non-empty result is cached: an id outside the mapped values leaves the name
            // empty, so the next call queries the native function again. StringLoader passes an
            // empty name to new CultureInfo, which yields the invariant culture.
            if (string.IsNullOrEmpty(m_LanguageName))
            {
                int nLangID = VUL_GetLanguage();

                switch ((FontDef.LANG_SUPPORT)nLangID)
                {
                    case FontDef.LANG_SUPPORT.SP_CHN: m_LanguageName = "zh-cn"; break;
                    case FontDef.LANG_SUPPORT.SP_CHW: m_LanguageName = "zh-tw"; break;
                    case FontDef.LANG_SUPPORT.SP_DEU: m_LanguageName = "de"; break;
                    case FontDef.LANG_SUPPORT.SP_ENG: m_LanguageName = "en"; break;
                    case FontDef.LANG_SUPPORT.SP_ESP: m_LanguageName = "es"; break;
                    case FontDef.LANG_SUPPORT.SP_FRA: m_LanguageName = "fr"; break;
                    case FontDef.LANG_SUPPORT.SP_ITA: m_LanguageName = "it"; break;
                    case FontDef.LANG_SUPPORT.SP_JPN: m_LanguageName = "ja"; break;
                    case FontDef.LANG_SUPPORT.SP_KOR: m_LanguageName = "ko"; break;
                    case FontDef.LANG_SUPPORT.SP_NLD: m_LanguageName = "nl"; break;
                    case FontDef.LANG_SUPPORT.SP_POL: m_LanguageName = "pl"; break;
                    case FontDef.LANG_SUPPORT.SP_PTB: m_LanguageName = "pt-br"; break;
                    case FontDef.LANG_SUPPORT.SP_RUS: m_LanguageName = "ru"; break;
                }
            }

            return m_LanguageName;
        }

        public static int GetLanguageID()
        {
            // Not cached: each call goes to the native function.
            int nLangID = VUL_GetLanguage();

            return nLangID;
        }

        public static string GetLanguageLongDateFormateString()
        {
            // These patterns come from the current thread culture, not from the id returned by the
            // native function.
            return DateTimeFormatInfo.CurrentInfo.LongDatePattern;
        }

        public static string GetLanguageLongTimeFormateString()
        {
            return DateTimeFormatInfo.CurrentInfo.LongTimePattern;
        }

        public static string GetLanguageShortDateFormateString()
        {
            return DateTimeFormatInfo.CurrentInfo.ShortDatePattern;
        }

        public static string GetLanguageShortTimeFormateString()
        {
            return DateTimeFormatInfo.CurrentInfo.ShortTimePattern;
        }

        public static string GetLanguageDateSeparator()
        {
            return DateTimeFormatInfo.CurrentInfo.DateSeparator;
        }

    }
}
