/*
 * Supplies the application fonts, the language id enumeration shared by the loaders, and a cached
 * help-folder language code. On OS version 6.2 or later, the font properties choose a font bundled
 * in this assembly; on older versions they fall back to the main window's font. GetHelpFileName
 * asks LanguageLoader for the language id once and keeps the three-letter code for the rest of the
 * process.
 */
using System.Windows;
using System.Windows.Media;
using System;


namespace PbResource
{
    public static class FontDef
    {
        /// <summary>
        /// Base pack URI of this assembly; the font properties resolve the ./Font/ location against
        /// it.
        /// </summary>
        private static Uri uri = new Uri("pack://application:,,,/PbResource;component/", UriKind.Absolute);

        public static FontFamily defaultFont
        {
            get
            {
                // Matches version 6.2 and every later one: any 6.x with minor 2 or more, or any
                // major above 6. A new FontFamily object is created on every access.
                if ((Environment.OSVersion.Version.Major == 6 && Environment.OSVersion.Version.Minor >= 2) || Environment.OSVersion.Version.Major > 6)
                {
                    return new FontFamily(uri, "./Font/#SST Japanese Pro");
                }
                else if (null != Application.Current.MainWindow)
                {
                    return Application.Current.MainWindow.FontFamily;
                }
                // Reached on older versions when there is no main window yet, so callers must
                // handle null.
                return null;
            }
        }
        private static FontFamily _defalutFont = null;

        public static FontFamily lightFont
        {
            get
            {
                if ((Environment.OSVersion.Version.Major == 6 && Environment.OSVersion.Version.Minor >= 2) || Environment.OSVersion.Version.Major > 6)
                {
                    return new FontFamily(uri, "./Font/#SST");
                }
                else if (null != Application.Current.MainWindow)
                {
                    return Application.Current.MainWindow.FontFamily;
                }
                return null;
            }
        }
        
        #region FileNAme

        /**
         *  Language support enum
         */

        public enum LANG_SUPPORT
        {
            /// <summary>
            /// The numbers matter: the integer from LanguageLoader.GetLanguageID is cast straight
            /// to this enum, and 0 or any unlisted value falls to the default branch of each
            /// switch.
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
            SP_PTB = 13
        };
        #endregion

        #region HelpFile
        
        public static string GetHelpFileName()
        {
            
            // Once cached, the code is returned without consulting the language again, so a
            // language change after the first call is not seen.
            if (!string.IsNullOrEmpty(m_HelpName))
            {
                return m_HelpName;
            }

            int nLangID = LanguageLoader.GetLanguageID();

            switch ((LANG_SUPPORT)nLangID)
            {
                case LANG_SUPPORT.SP_CHN: m_HelpName = LANG_CHS; break;
                case LANG_SUPPORT.SP_CHW: m_HelpName = LANG_CHT; break;
                case LANG_SUPPORT.SP_DEU: m_HelpName = LANG_DEU; break;
                case LANG_SUPPORT.SP_ENG: m_HelpName = LANG_ENU; break;
                case LANG_SUPPORT.SP_ESP: m_HelpName = LANG_ESP; break;
                case LANG_SUPPORT.SP_FRA: m_HelpName = LANG_FRA; break;
                case LANG_SUPPORT.SP_ITA: m_HelpName = LANG_ITA; break;
                case LANG_SUPPORT.SP_JPN: m_HelpName = LANG_JPN; break;
                case LANG_SUPPORT.SP_KOR: m_HelpName = LANG_KOR; break;
                case LANG_SUPPORT.SP_NLD: m_HelpName = LANG_NLD; break;
                case LANG_SUPPORT.SP_POL: m_HelpName = LANG_PLK; break;
                case LANG_SUPPORT.SP_PTB: m_HelpName = LANG_PTB; break;
                case LANG_SUPPORT.SP_RUS: m_HelpName = LANG_RUS; break;
                // NONE and unknown ids fall back to ENU. Example: id 9 is SP_JPN and gives "JPN".
                default: m_HelpName = LANG_ENU; break;
            }

            return m_HelpName;
        }
        #endregion

        private const string LANG_JPN = "JPN";
        private const string LANG_ENU = "ENU";
        private const string LANG_FRA = "FRA";
        private const string LANG_DEU = "DEU";
        private const string LANG_ITA = "ITA";
        private const string LANG_CHS = "CHS";
        private const string LANG_CHT = "CHT";
        private const string LANG_KOR = "KOR";
        private const string LANG_ESP = "ESP";
        private const string LANG_RUS = "RUS";
        private const string LANG_NLD = "NLD";
        private const string LANG_PLK = "PLK";
        private const string LANG_PTB = "PTB";
        /// <summary>
        /// Empty means the code has not been resolved yet.
        /// </summary>
        private static string m_HelpName = string.Empty;
    }
}
