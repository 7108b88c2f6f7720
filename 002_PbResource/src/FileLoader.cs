/*
 * Loads XML configuration documents from fixed paths relative to the current directory under
 * ..\PbApplication\PbResource, and opens embedded resources as text readers. Each XML loader
 * returns null on any failure instead of throwing. The help-path and language-name loaders also
 * scan a folder under the application base directory. For each file name with at least three
 * dot-separated parts, they append an Item element to the first child of the document root.
 * GetShortFileName strips the directory, and a node helper builds the element.
 */
using System;
using System.IO;
using System.Reflection;
using System.Xml;

namespace PbResource
{
    public class FileLoader
    {
        /// <summary>
        /// Deal with StreamReader
        /// </summary>
        /// <param name="fileName">fileName</param>
        /// <returns>Exception will return null</returns>
        internal StreamReader GetReadSource(string fileName)
        {
            try
            {
                Assembly assem;
                assem = Assembly.GetExecutingAssembly();
                Stream ms = assem.GetManifestResourceStream(fileName);
                StreamReader sr = new StreamReader(ms);
                return sr;
            }
            catch (IOException)
            {

                return null;
            }
        }

        public XmlDocument GetSamuraiXPathXml()
        {
            string path = Path.Combine("..", "PbApplication", "PbResource", "SamuraiXPathResource", "SamuraiXPath.xml");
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

        public XmlDocument GetHelpPathXml()
        {
            string path = "..\\PbApplication\\PbResource\\HelpPathResource\\HelpPath.xml";
            XmlDocument doc = new XmlDocument();
            
            try
            {
                if (doc != null)
                {
                    doc.Load(path);
                }

                // Any failure from here on, such as a missing Help folder or a root element with
                // no first child, discards the already loaded document and makes the method return
                // null.
                string url = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Help\\");
                string[] files = System.IO.Directory.GetFiles(url);
                if (null != files)
                {
                    foreach (string file in files)
                    {
                        XmlNode FileNode = CreateHelpNode(doc, file);
                        if (null != FileNode)
                        {
                            doc.DocumentElement.FirstChild.AppendChild(FileNode);
                        }
                    }
                }
            }
            catch
            {
                return null;
            }

            return doc;
        }        

        internal XmlDocument GetFontWhiteListXml()
        {
            string path = Path.Combine("..", "PbApplication", "PbResource", "FontWhiteList", "FontWhiteList.xml");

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

        internal XmlDocument GetLanguageNameXml()
        {
            string path = Path.Combine("..", "PbApplication", "PbResource", "LanguageNameResource", "LanguageName.xml");
            XmlDocument doc = new XmlDocument();

            try
            {
                if (doc != null)
                {
                    doc.Load(path);
                }

                // StringTables is the folder StringLoader reads its resource files from. Each file
                // there contributes the culture part of its name, so stringtable.ja.resources adds
                // an Item with the text "ja".
                string url = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "StringTables");
                string[] files = System.IO.Directory.GetFiles(url);
               
                if (null != files)
                {
                    foreach (string file in files)
                    {
                        XmlNode langNode = CreatLanguageNode(doc, file);
                        if (null != langNode)
                        {
                            doc.DocumentElement.FirstChild.AppendChild(langNode);
                        }
                    }
                }
            }
            catch
            {
                return null;
            }

            return doc;
        }

        /// <summary>
        /// Returns an Item element whose text is the second dot-separated part of the file name. It
        /// returns null when the document or name is empty or the name has fewer than three parts.
        /// Example: a path ending in stringtable.de.resources splits into stringtable, de and
        /// resources, giving "de"; stringtable.resources has only two parts and is skipped.
        /// </summary>
        static XmlNode CreatLanguageNode(XmlDocument doc, string fileName)
        {
            if (null == doc)
            {
                return null;
            }

            if (string.IsNullOrEmpty(fileName))
            {
                return null;
            }

            string FileShortName = GetShortFileName(fileName);

            if (string.IsNullOrEmpty(FileShortName))
            {
                return null;
            }

            string[] names = FileShortName.Split(new char[] { '.' });

            if (null == names || 3 > names.Length)
            {
                return null;
            }

            XmlNode resultNode = doc.CreateNode(XmlNodeType.Element, "Item", doc.NamespaceURI);

            resultNode.InnerText = names[1];

            return resultNode;

        }

        /// <summary>
        /// Works like CreatLanguageNode, but keeps the full path as the Item text and puts the
        /// second name part in a Lang attribute. For example, ...\Help\guide.fr.chm gives Lang="fr"
        /// with the full path as text. Names with fewer than three dot-separated parts produce
        /// null, and the caller skips them.
        /// </summary>
        static XmlNode CreateHelpNode(XmlDocument doc, string fileName)
        {
            if (null == doc)
            {
                return null;
            }

            if (string.IsNullOrEmpty(fileName))
            {
                return null;
            }

            string FileShortName = GetShortFileName(fileName);

            if (string.IsNullOrEmpty(FileShortName))
            {
                return null;
            }
            
            string[] names = FileShortName.Split(new char[]{'.'});

            if (null == names || 3 > names.Length)
            {
                return null;
            }

            XmlNode resultNode = doc.CreateNode(XmlNodeType.Element, "Item", doc.NamespaceURI);
            XmlAttribute xValue = doc.CreateAttribute("Lang", doc.NamespaceURI);

            xValue.Value = names[1];
            resultNode.InnerText = fileName;

            resultNode.Attributes.Append(xValue);

            return resultNode;
        }

        /// <summary>
        /// Returns the text after the last directory separator, or an empty string when there is
        /// none. A bare name such as a.b.c therefore yields empty and the node helpers reject it.
        /// Directory.GetFiles returns full paths here, so the separator is normally present.
        /// </summary>
        static string GetShortFileName(string FullName)
        {
            if (string.IsNullOrEmpty(FullName))
            {
                return string.Empty;
            }

            if (0 <= FullName.LastIndexOf(Path.DirectorySeparatorChar))
            {
               return FullName.Substring(FullName.LastIndexOf(Path.DirectorySeparatorChar) + 1);
            }
            else
            {
                return string.Empty;
            }       
        }
    }
}
