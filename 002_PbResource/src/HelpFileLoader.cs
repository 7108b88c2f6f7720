/*
 * Resolves the language-specific relative path of the help file from the language id that
 * LanguageLoader returns, caching it per instance. The constructor also loads the help path
 * document through FileLoader, which scans the Help folder under the base directory.
 */
using System.Xml;




namespace PbResource
{
    public class HelpFileLoader
    {
        private FileLoader loader;
        /// <summary>
        /// Empty until GetHelpFileName first resolves the path; after that this instance returns
        /// the cached value.
        /// </summary>
        private string m_HelpName = string.Empty;
        private XmlDocument doc;

        public HelpFileLoader()
        {
            loader = new FileLoader();
            // A failed load leaves doc null; the path lookup in GetHelpFileName does not depend on
            // it.
            doc = loader.GetHelpPathXml();
            
        }

        public string GetHelpPath()
        {
            return GetHelpFileName();
        }

        private const string FIlEPATH_XPATH = "PbHelpPath/FilePathList";

        private const string HELP_FILE_DEFAULT = @"Help\vms.chm";
        private const string ATTRIBUTES_LANG = "Lang";

        /// <summary>
        /// Paths are relative, one folder per three-letter code, matching the codes
        /// FontDef.GetHelpFileName returns.
        /// </summary>
        private const string HELP_PATH_JPN = @"JPN\vms.chm";
        private const string HELP_PATH_ENU = @"ENU\vms.chm";
        private const string HELP_PATH_FRA = @"FRA\vms.chm";
        private const string HELP_PATH_DEU = @"DEU\vms.chm";
        private const string HELP_PATH_ITA = @"ITA\vms.chm";
        private const string HELP_PATH_CHS = @"CHS\vms.chm";
        private const string HELP_PATH_CHT = @"CHT\vms.chm";
        private const string HELP_PATH_KOR = @"KOR\vms.chm";
        private const string HELP_PATH_ESP = @"ESP\vms.chm";
        private const string HELP_PATH_RUS = @"RUS\vms.chm";
        private const string HELP_PATH_NLD = @"NLD\vms.chm";
        private const string HELP_PATH_PLK = @"PLK\vms.chm";
        private const string HELP_PATH_PTB = @"PTB\vms.chm";
        

        private string GetHelpFileName()
        {
            
            if (!string.IsNullOrEmpty(m_HelpName))
            {
                return m_HelpName;
            }

            // Reached only on the first lookup for this instance; the native language query is not
            // repeated afterwards.
            int nLangID = LanguageLoader.GetLanguageID();

            switch ((FontDef.LANG_SUPPORT)nLangID)
            {
                case FontDef.LANG_SUPPORT.SP_CHN: m_HelpName = HELP_PATH_CHS; break;
                case FontDef.LANG_SUPPORT.SP_CHW: m_HelpName = HELP_PATH_CHT; break;
                case FontDef.LANG_SUPPORT.SP_DEU: m_HelpName = HELP_PATH_DEU; break;
                case FontDef.LANG_SUPPORT.SP_ENG: m_HelpName = HELP_PATH_ENU; break;
                case FontDef.LANG_SUPPORT.SP_ESP: m_HelpName = HELP_PATH_ESP; break;
                case FontDef.LANG_SUPPORT.SP_FRA: m_HelpName = HELP_PATH_FRA; break;
                case FontDef.LANG_SUPPORT.SP_ITA: m_HelpName = HELP_PATH_ITA; break;
                case FontDef.LANG_SUPPORT.SP_JPN: m_HelpName = HELP_PATH_JPN; break;
                case FontDef.LANG_SUPPORT.SP_KOR: m_HelpName = HELP_PATH_KOR; break;
                case FontDef.LANG_SUPPORT.SP_NLD: m_HelpName = HELP_PATH_NLD; break;
                case FontDef.LANG_SUPPORT.SP_POL: m_HelpName = HELP_PATH_PLK; break;
                case FontDef.LANG_SUPPORT.SP_PTB: m_HelpName = HELP_PATH_PTB; break;
                case FontDef.LANG_SUPPORT.SP_RUS: m_HelpName = HELP_PATH_RUS; break;
                // NONE and unknown ids get the ENU path. Example: id 5 is SP_KOR and yields
                // KOR\vms.chm; id 13 is SP_PTB and yields PTB\vms.chm.
                default: m_HelpName = HELP_PATH_ENU; break;
            }

            return m_HelpName;
        }



        
    }
}
