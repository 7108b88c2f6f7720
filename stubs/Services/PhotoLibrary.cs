// Stand-in for the photo library (PMB) that the program files exported movies in and asks for
// the date and 3D kind of materials. Its labels (a tree under the empty-GUID root), registered
// files and watched folders are kept in PhotoLibrary.xml in the per-user data folder
// (StandInStore). A registered file's date is its last-write time; the library knows .mpo
// (multi-picture) stills as 3D.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml;
using System.Xml.Linq;
using Poolbar.DataSource.PMBData;

namespace Briradex.Stubs
{
    public static class PhotoLibrary
    {
        public const string STORE_NAME = "PhotoLibrary.xml";
        private static readonly object m_Lock = new object();

        public static string StoreFile
        {
            get { return StandInStore.PathOf(STORE_NAME); }
        }

        /// <summary>
        /// The library can be used when its store can be read (or made).
        /// </summary>
        public static bool IsAvailable()
        {
            try
            {
                lock (m_Lock)
                {
                    XDocument doc = Load();
                    if (!File.Exists(StoreFile))
                    {
                        doc.Save(StoreFile);
                    }
                }
                return true;
            }
            catch (Exception e) when (e is IOException || e is UnauthorizedAccessException || e is XmlException)
            {
                return false;
            }
        }

        public static IList<PMBLabel> Labels()
        {
            return ReadRoot().Elements("Label").Select(ToLabel).ToList();
        }

        /// <summary>
        /// Adds a label under parentGUID (Guid.Empty: the root). Refused (null) when the name is
        /// blank, the parent is unknown or the parent already has a label of that name.
        /// </summary>
        public static PMBLabel AddLabel(Guid parentGUID, string name)
        {
            if (string.IsNullOrWhiteSpace(name))
            {
                return null;
            }
            lock (m_Lock)
            {
                XDocument doc = Load();
                IList<PMBLabel> labels = doc.Root.Elements("Label").Select(ToLabel).ToList();
                if ((Guid.Empty != parentGUID && !labels.Any(l => l.LabelGUID == parentGUID))
                    || labels.Any(l => l.ParentGUID == parentGUID && l.LabelName == name))
                {
                    return null;
                }
                PMBLabel label = new PMBLabel(Guid.NewGuid(), name, parentGUID);
                doc.Root.Add(new XElement("Label",
                    new XAttribute("Guid", label.LabelGUID), new XAttribute("Name", name), new XAttribute("Parent", parentGUID)));
                doc.Save(StoreFile);
                return label;
            }
        }

        /// <summary>
        /// Registers a file with the given labels (unknown ones are left out) and watches its
        /// folder from then on. A file registered again gets the new labels.
        /// </summary>
        public static void RegisterFile(string filePath, IEnumerable<Guid> labelGUIDs)
        {
            string path = Path.GetFullPath(filePath);
            lock (m_Lock)
            {
                XDocument doc = Load();
                HashSet<Guid> known = new HashSet<Guid>(doc.Root.Elements("Label").Select(e => (Guid)e.Attribute("Guid")));
                doc.Root.Elements("File").Where(e => SamePath((string)e.Attribute("Path"), path)).Remove();
                doc.Root.Add(new XElement("File",
                    new XAttribute("Path", path),
                    new XAttribute("Date", File.GetLastWriteTime(path)),
                    new XAttribute("Is3D", string.Equals(Path.GetExtension(path), ".mpo", StringComparison.OrdinalIgnoreCase)),
                    new XAttribute("Labels", string.Join(";", (labelGUIDs ?? Enumerable.Empty<Guid>()).Where(known.Contains)))));
                string folder = Path.GetDirectoryName(path);
                if (!doc.Root.Elements("Folder").Any(e => SamePath((string)e.Attribute("Path"), folder)))
                {
                    doc.Root.Add(new XElement("Folder", new XAttribute("Path", folder)));
                }
                doc.Save(StoreFile);
            }
        }

        /// <summary>
        /// A path is registered when it is a registered file or lies in a watched folder.
        /// </summary>
        public static bool IsRegisteredPath(string path)
        {
            if (string.IsNullOrEmpty(path))
            {
                return false;
            }
            string full = Path.GetFullPath(path);
            XElement root = ReadRoot();
            return root.Elements("File").Any(e => SamePath((string)e.Attribute("Path"), full))
                || root.Elements("Folder").Any(e => IsInFolder(full, (string)e.Attribute("Path")));
        }

        public static IList<PMBDataItem> Files()
        {
            return ReadRoot().Elements("File").Select(e => new PMBDataItem(
                (string)e.Attribute("Path"), ((DateTime)e.Attribute("Date")).ToString(), (bool)e.Attribute("Is3D"))).ToList();
        }

        public static bool SamePath(string a, string b)
        {
            if (null == a || null == b)
            {
                return false;
            }
            return string.Equals(Path.GetFullPath(a).TrimEnd(Path.DirectorySeparatorChar),
                Path.GetFullPath(b).TrimEnd(Path.DirectorySeparatorChar), StringComparison.OrdinalIgnoreCase);
        }

        private static bool IsInFolder(string path, string folder)
        {
            string dir = Path.GetFullPath(folder).TrimEnd(Path.DirectorySeparatorChar) + Path.DirectorySeparatorChar;
            return SamePath(path, folder) || path.StartsWith(dir, StringComparison.OrdinalIgnoreCase);
        }

        private static PMBLabel ToLabel(XElement e)
        {
            return new PMBLabel((Guid)e.Attribute("Guid"), (string)e.Attribute("Name"), (Guid)e.Attribute("Parent"));
        }

        /// <summary>
        /// The store's content for a query; empty when the store cannot be read.
        /// </summary>
        private static XElement ReadRoot()
        {
            try
            {
                return Load().Root;
            }
            catch (Exception e) when (e is IOException || e is UnauthorizedAccessException || e is XmlException)
            {
                return new XElement("PhotoLibrary");
            }
        }

        private static XDocument Load()
        {
            lock (m_Lock)
            {
                string file = StoreFile;
                return File.Exists(file) ? XDocument.Load(file) : new XDocument(new XElement("PhotoLibrary"));
            }
        }
    }
}
