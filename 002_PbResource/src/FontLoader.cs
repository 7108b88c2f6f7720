/*
 * Answers whether a font name appears in the font white list XML, which a lazily created single
 * instance loads once through FileLoader.
 */
using System.Xml;

namespace PbResource
{
    public class FontLoader
    {
        private const string FONTNAME_XPATH = "FontList/Font[@Name=\"{0}\"]";

        private XmlDocument m_doc;

        private FontLoader()
        {
            FileLoader loader = new FileLoader();
            m_doc = loader.GetFontWhiteListXml();
        }
        
        //Singleton
        private static FontLoader m_instance;

        public static FontLoader CreateInstance()
        {
            if (null == m_instance)
            {
                m_instance = new FontLoader();
            }
            
            return m_instance;
        }

        public bool IsInWhiteList(string font)
        {
            if (string.IsNullOrEmpty(font))
            {
                return false;
            }

            if (null == m_doc)
            {
                return false;
            }

            try
            {
                // For "Arial" the query is FontList/Font[@Name="Arial"]. A name containing a
                // double quote makes an invalid expression, whose exception is caught and reported
                // as false. A null document from a failed load also means false for every name.
                XmlNode node = m_doc.SelectSingleNode(string.Format(FONTNAME_XPATH, font));
                if (null != node)
                {
                    return true;
                }

                return false;
            }
            catch
            {
                return false;
            }
        }
    }
}
