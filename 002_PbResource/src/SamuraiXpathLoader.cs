/*
 * Serves strings stored in an XML lookup document that FileLoader loads once, in the static
 * constructor, into a shared static field. Each public method selects a node by a fixed XPath,
 * some formatted with an enum value, and returns its text. Sound and melody lookups prepend the
 * PropertyRootPath attribute of their section. If the document failed to load, the methods return
 * an empty string. Once it is loaded, they expect every queried node to exist and throw
 * NullReferenceException when one is absent.
 */
using System;
using System.Xml;
using System.Collections.Generic;


namespace PbResource
{
    public class SamuraiXPathLoader
    {

        private const string SINGLE_XPATH = "SamuraiXPath/PeopleXPath/Item[@Type=\"Single\"]/XPath[@Type={0}]";
        private const string MANY_XPATH = "SamuraiXPath/PeopleXPath/Item[@Type=\"Many\"]/XPath[@Type={0}]";
        private const string STILL_SMILEXPATH = "SamuraiXPath/SmileXPath/Item/XPath[@Type={0}]";
        private const string TALKING_XPATH = "SamuraiXPath/SoundXPath/Item[@Type=\"Talking\"]";
        private const string LAUGHING_XPATH = "SamuraiXPath/SoundXPath/Item[@Type=\"Laughing\"]";
        private const string MELODYSABI_XPATH = "SamuraiXPath/MeloyXPath/Item[@Type=\"Sabi\"]";


        private const string PEOLEROOT_XPATH = "SamuraiXPath/PeopleXPath";
        private const string SOUNDROOT_XPATH = "SamuraiXPath/SoundXPath";
        private const string MELODYROOT_XPATH = "SamuraiXPath/MeloyXPath";
        private const string THUMBNAIL_XPATH = "SamuraiXPath/ThumbnailXPath/Item";
        private const string FAILUREEXTENT_XPATH = "SamuraiXPath/FailureExtentXPath/Item";

        private static FileLoader loader;
        private static XmlDocument doc;

        /// <summary>
        /// Runs once before first use of the class; a load failure leaves doc null for the whole
        /// process.
        /// </summary>
        static SamuraiXPathLoader()
        {
            loader = new FileLoader();
            doc = loader.GetSamuraiXPathXml();
        }

        public static string GetPeoleSingleXPath(MaterialOption type)
        {
            string xpath = string.Empty;
            xpath = string.Format(SINGLE_XPATH, (int)type);

            if (doc == null)
            {
                return string.Empty;
            }
            XmlNode targetNode = doc.SelectSingleNode(xpath);
            return targetNode.InnerText;
        }

        public static string GetPeoleManyXPath(MaterialOption type)
        {
            string xpath = string.Empty;
            xpath = string.Format(MANY_XPATH, (int)type);

            if (doc == null)
            {
                return string.Empty;
            }
            XmlNode targetNode = doc.SelectSingleNode(xpath);
            return targetNode.InnerText;
        }        

        public static string GetTalkingXPath()
        {
            if (doc == null)
            {
                return string.Empty;
            }
            XmlNode talkingSourceNode = doc.SelectSingleNode(TALKING_XPATH);
            // The result is the section's PropertyRootPath followed by the text of the first child
            // of the Talking item. For example, a root "a/" and child text "b" give "a/b". The
            // item must have at least one child node.
            return GetSoundRootXPath() + talkingSourceNode.ChildNodes[0].InnerText;
        }

        public static string GetLaughingXPath()
        {
            if (doc == null)
            {
                return string.Empty;
            }
            XmlNode laughingSourceNode = doc.SelectSingleNode(LAUGHING_XPATH);
            return GetSoundRootXPath() + laughingSourceNode.ChildNodes[0].InnerText;
        }

        public static string GetMelodyXPath(MelodyType type)
        {
            string melodyXPath = string.Empty;

            // Only MelodyType_Sabi yields a path; every other listed value and any unlisted value
            // return an empty string, as does a null document.
            switch (type)
            {
                case MelodyType.MelodyType_Sabi:
                {
                    if (doc != null)
                    {
                        XmlNode melodySabiSourceNode = doc.SelectSingleNode(MELODYSABI_XPATH);
                        melodyXPath = GetMelodyRootXPath() + melodySabiSourceNode.ChildNodes[0].InnerText;
                    }
                    break;
                }
                case MelodyType.MelodyType_Unknown:
                case MelodyType.MelodyType_Intro:
                case MelodyType.MelodyType_A:
                case MelodyType.MelodyType_B:
                case MelodyType.MelodyType_C:
                case MelodyType.MelodyType_D:
                case MelodyType.MelodyType_E:
                case MelodyType.MelodyType_F:
                case MelodyType.MelodyType_Solo:
                case MelodyType.MelodyType_Bridge:
                case MelodyType.MelodyType_G:
                case MelodyType.MelodyType_H:
                case MelodyType.MelodyType_I:
                case MelodyType.MelodyType_J:
                case MelodyType.MelodyType_K:
                case MelodyType.MelodyType_SeMc:
                case MelodyType.MelodyType_Ending:
                default:
                {
                    break;
                }
            }
            return melodyXPath;
        }

        public static string GetFailureExtentXPath()
        {
            if (doc == null)
            {
                return string.Empty;
            }
            XmlNode faliureSourceNode = doc.SelectSingleNode(FAILUREEXTENT_XPATH);
            // Returns the first child's text of the first failure-extent Item as it is, with no
            // root prefix.
            return (faliureSourceNode.ChildNodes[0].InnerText);
        }        

        public static string GetSmileXPath(MaterialOption type)
        {
            string smileXpath = string.Empty;
            smileXpath = string.Format(STILL_SMILEXPATH, (int)type);

            if (doc == null)
            {
                return string.Empty;
            }
            XmlNode targetNode = doc.SelectSingleNode(smileXpath);
            return targetNode.InnerText;
        }

        private static string GetSoundRootXPath()
        {
            if (doc == null)
            {
                return string.Empty;
            }
            XmlNode soundRootNode = doc.SelectSingleNode(SOUNDROOT_XPATH);
            // Throws when the section has no PropertyRootPath attribute, because the indexer then
            // returns null.
            return soundRootNode.Attributes["PropertyRootPath"].Value;           
        }

        private static string GetMelodyRootXPath()
        {
            if (doc == null)
            {
                return string.Empty;
            }
            XmlNode melodyRootNode = doc.SelectSingleNode(MELODYROOT_XPATH);
            return melodyRootNode.Attributes["PropertyRootPath"].Value;
        }

        public static  string GetThumailXPath(out Dictionary<SamuraiThumbParam, string> paramters,bool IsGetParams)
        {
            // The out dictionary is assigned first, so callers get an empty one even when the
            // document is missing or parameters are not requested.
            paramters = new Dictionary<SamuraiThumbParam, string>();
            if (doc == null)
            {
                return string.Empty;
            }
            XmlNode thumbXPathNode = doc.SelectSingleNode(THUMBNAIL_XPATH);
            string thumbXPath = thumbXPathNode["XPath"].InnerText;


            if (IsGetParams)
            {
                XmlNode thumbParamsNode = thumbXPathNode["ParameterList"];
                foreach (XmlNode paramNode in thumbParamsNode)
                {
                    SamuraiThumbParam enumType = SamuraiThumbParam.None;
                    // The first attribute of each parameter node must be an integer, and its
                    // number is then parsed as a SamuraiThumbParam. For example, "2" gives enum
                    // value 2, with the node text as the dictionary value. A non-numeric attribute
                    // throws FormatException, and two nodes with the same number make
                    // Dictionary.Add throw ArgumentException.
                    long convertion = Convert.ToInt64(paramNode.Attributes[0].Value);
                    enumType = (SamuraiThumbParam)Enum.Parse(typeof(SamuraiThumbParam), convertion.ToString());
                    paramters.Add(enumType, paramNode.InnerText);
                }
            }

            return thumbXPath;            
        }


    }
}
