// Stand-in for the music and scene analysis engine ("Samurai"). The engine is not installed:
// it has no skills unless a caller (a test) adds them, and a file counts as analysed only when
// analysis results lie beside it as <file>.samurai.xml (the document SamuraiXPath.xml's queries
// are written for, e.g. /Analysis/Music/Melody/Section[@Type="Sabi"] with InPoint/OutPoint in ms).
using System.Collections.Generic;
using System.IO;
using System.Xml;
using PbControls;

namespace Briradex.Stubs
{
    public static class SamuraiAnalysis
    {
        public const string RESULT_SUFFIX = ".samurai.xml";

        public static readonly HashSet<SamuraiElementEnum> Skills = new HashSet<SamuraiElementEnum>();

        public static bool HasSkill(SamuraiElementEnum element)
        {
            return Skills.Contains(element);
        }

        /// <summary>
        /// The analysis results of a file; null when it has not been analysed (or they cannot be read).
        /// </summary>
        public static XmlDocument Load(string filePath)
        {
            string resultFile = filePath + RESULT_SUFFIX;
            if (string.IsNullOrEmpty(filePath) || !File.Exists(resultFile))
            {
                return null;
            }
            try
            {
                XmlDocument doc = new XmlDocument();
                doc.Load(resultFile);
                return doc;
            }
            catch (XmlException)
            {
                return null;
            }
            catch (IOException)
            {
                return null;
            }
        }
    }
}
