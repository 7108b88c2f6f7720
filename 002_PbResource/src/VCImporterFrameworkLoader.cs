/*
 * Loads the importer input XML document from a fixed path relative to the current directory,
 * returning null when the file is missing or cannot be loaded.
 */
using System.Xml;

namespace PbResource
{
    public class VCImporterFrameworkLoader
    {
        static FileLoader loader;
        static VCImporterFrameworkLoader()
        {
            loader = new FileLoader();
        }

        public static XmlDocument GetVCImporterFrameworkInputDocument()
        {
            string path = System.IO.Path.Combine("..", "PbApplication", "PbResource", "VCImporterFramework", "VCImporterFramework-InputFile.xml");
            XmlDocument doc = new XmlDocument();

            try
            {
                if (doc != null)
                {
                    doc.Load(path);
                }
            }
            catch
            {
                return null;
            }

            return doc;
        }
    }
}
