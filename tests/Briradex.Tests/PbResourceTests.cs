/*
 * Reads PbResource's shipped data through its loaders: string table lookups and the Yes/No
 * captions, the language name and ID, the analysis XPath queries, the font white list and the
 * language-name XML. Every file is found relative to the test output folder. The expected language
 * code is rebuilt from the same environment variables the loader consults.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using PbResource;
using Xunit;

namespace Briradex.Tests
{
    /// <summary>
    /// PbResource's loaders on the data files its build ships: the string table in
    /// StringTables, the XML files under ../PbApplication/PbResource (read relative to the working
    /// directory, which is the test output folder) and the native PELVOVANUpdate stand-in.
    /// </summary>
    public class PbResourceTests
    {
        [Fact]
        public void StringTableFindsKeyAndGivesEmptyForMissingKey()
        {
            StringLoader loader = StringLoader.GlobalStringLoader;

            // Lookups return the stored text unchanged, including format placeholders such as
            // "{0}%". A missing key gives an empty string, not null or an exception.
            Assert.Equal("Briradex", loader.GetString("PB_CMMN_PROGRAM_NAME"));
            Assert.Equal("{0}%", loader.GetString("D_PRGF_STR_9"));
            Assert.Equal(string.Empty, loader.GetString("NO_SUCH_KEY"));
        }

        [Fact]
        public void HaiAndIieDropTheBracketedAccessKey()
        {
            // GetHai and GetIie strip the bracketed access key, so "Yes(Y)" becomes "Yes".
            Assert.Equal("Yes(Y)", StringLoader.GlobalStringLoader.GetString("PB_CMMN_YES"));
            Assert.Equal("Yes", StringLoader.GlobalStringLoader.GetHai());
            Assert.Equal("No", StringLoader.GlobalStringLoader.GetIie());
        }

        [Fact]
        public void LanguageNameComesFromTheNativeStandInAndTheLocale()
        {
            // The expected code is taken from LC_ALL, then LC_MESSAGES, then LANG, using the first
            // two characters. For example, LANG "de_DE.UTF-8" gives "de". An unset value, one
            // shorter than two characters or an unlisted code gives "en".
            string locale = Environment.GetEnvironmentVariable("LC_ALL");
            if (string.IsNullOrEmpty(locale)) locale = Environment.GetEnvironmentVariable("LC_MESSAGES");
            if (string.IsNullOrEmpty(locale)) locale = Environment.GetEnvironmentVariable("LANG");
            string lang = string.IsNullOrEmpty(locale) || locale.Length < 2 ? "en" : locale.Substring(0, 2);
            string[] supported = { "zh", "de", "en", "es", "fr", "it", "ja", "ko", "nl", "pl", "pt", "ru" };
            if (Array.IndexOf(supported, lang) < 0) lang = "en";

            Assert.StartsWith(lang, LanguageLoader.GetLanguageName());
            // The ID is only checked to lie in the range 1 to 13.
            Assert.InRange(LanguageLoader.GetLanguageID(), 1, 13);
        }

        [Fact]
        public void SamuraiXPathLoaderReadsTheShippedQueries()
        {
            Assert.Equal("/Analysis/Still/Face[@Count=1]", SamuraiXPathLoader.GetPeoleSingleXPath(MaterialOption.Still));
            Assert.Equal("/Analysis/Movie/Section[Face/@Count>1]", SamuraiXPathLoader.GetPeoleManyXPath(MaterialOption.Animation));
            Assert.Equal("/Analysis/Movie/Sound/Section[@Type=\"Talking\"]", SamuraiXPathLoader.GetTalkingXPath());
            Assert.Equal("/Analysis/Music/Melody/Section[@Type=\"Sabi\"]", SamuraiXPathLoader.GetMelodyXPath(MelodyType.MelodyType_Sabi));
            // MelodyType_K has no shipped query, so the loader returns an empty string.
            Assert.Equal(string.Empty, SamuraiXPathLoader.GetMelodyXPath(MelodyType.MelodyType_K));

            Dictionary<SamuraiThumbParam, string> parameters;
            // The out dictionary is filled with 8 entries that map each SamuraiThumbParam to its
            // attribute name, for example MarkCount to "MarkCount".
            Assert.Equal("/Analysis/Movie/Thumbnail", SamuraiXPathLoader.GetThumailXPath(out parameters, true));
            Assert.Equal(8, parameters.Count);
            Assert.Equal("MarkCount", parameters[SamuraiThumbParam.MarkCount]);
        }

        [Fact]
        public void FontWhiteListAndLanguageNameFilesLoad()
        {
            // The white list matches whole font names, and an unknown name is rejected. The first
            // LanguageList item in the language-name XML is "en".
            FontLoader fonts = FontLoader.CreateInstance();
            Assert.True(fonts.IsInWhiteList("Arial"));
            Assert.False(fonts.IsInWhiteList("No Such Font"));

            XmlDocument languages = new FileLoader().GetLanguageNameXml();
            Assert.NotNull(languages);
            Assert.Equal("en", languages.SelectSingleNode("LanguageName/LanguageList/Item").InnerText);

            Assert.NotNull(VCImporterFrameworkLoader.GetVCImporterFrameworkInputDocument());
        }
    }
}
