/*
 * Keeps a plist-style XML history file of projects under /plist/dict/array. Each entry is a dict
 * holding a VmcProject key followed by a dict of vmpPath, thumbnailPath and exportFilePathOrURL
 * key/string pairs. CreateProjectInfoXML writes a new file with one entry, AppendProjectInfoXML
 * adds an entry to an existing file, and DeleteProjectInfoXML removes entries by vmpPath. Each
 * public method reloads the whole file into the shared XmlDocument, edits it and saves it back, so
 * calls see each other's results only through the file. Exceptions are caught and reported as
 * false.
 */
using System;
using System.Xml;
using Briradex.PoolBar.FrameUI.DataModule.Project;


namespace Briradex.PoolBar.FrameUI.State.StagePage.VMCHistory
{
    /// <summary>
    /// class HistoryXMLWriter
    /// </summary>
    internal class HistoryXMLWriter
    {
        /// <summary>
        /// field const variable
        /// </summary>
        private const string KEY = "key";
        private const string STRING = "string";
        /// <summary>
        /// Seed document for a new file. The structure below it is built by appending children to
        /// this empty root.
        /// </summary>
        private const string PLIST = "<plist></plist>";
        private const string DICT = "dict";
        private const string VERSION = "version";
        private const string VERSION_1 = "1.0";
        /// <summary>
        /// Absolute XPath paths into the tree. In a freshly built file each one matches a single
        /// node, which is why callers take the first match.
        /// </summary>
        private const string PLIST_DICT = "/plist/dict";
        private const string ARRAY = "array";
        private const string VMCHISTORY = "VmcHistory";
        private const string PLIST_DICT_ARRAY = "/plist/dict/array";
        private const string PLIST_DICT_ARRAY_DICT = "/plist/dict/array/dict";
        private const string PLIST_DICT_ARRAY_DICT_DICT = "/plist/dict/array/dict/dict";
        private const string VMCPROJECT = "VmcProject";
        private const string VMPPATH = "vmpPath";
        private const string THUMBNAILPATH = "thumbnailPath";
        private const string EXPORTFILEPATHORURL = "exportFilePathOrURL";
        /// <summary>
        /// Selects every key element under a project dict whose text is exactly vmpPath. The value
        /// it names is the next sibling string element.
        /// </summary>
        private const string XML_VMPPATH = "/plist/dict/array/dict/dict/key[.=\"vmpPath\"]";

        /// <summary>
        /// instance variable
        /// </summary>
        private XmlDocument m_writerDocument;
        /// <summary>
        /// instance variable
        /// </summary>
        private string m_filePath = string.Empty;

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="XMLfilePath">string XMLfilePath</param>
        public HistoryXMLWriter(string XMLfilePath)
        {
            m_filePath = XMLfilePath;
            m_writerDocument = new XmlDocument();
            // With no resolver set, Load does not fetch external DTDs or entities referenced by
            // the file.
            m_writerDocument.XmlResolver = null;
        }
        #region Inner Method
        /// <summary>
        /// Creat Project Info Xml
        /// </summary>
        /// <param name="info">write info</param>
        /// <returns>if after write xml successfully,return true;else return false.</returns>
        public bool CreateProjectInfoXML(IProjectInfo info)
        {
            // With no path there is nothing to write, so the call fails before touching the
            // document.
            if (string.IsNullOrEmpty(m_filePath))
            {
                return false;
            }

            try
            {
                // LoadXml replaces whatever the shared document held from an earlier call, so the
                // file written contains only this one entry.
                this.m_writerDocument.LoadXml(PLIST);
                XmlElement root = this.m_writerDocument.DocumentElement;
                this.SetAttributeNode(root, VERSION, VERSION_1);
                this.AppendChild(root, DICT, "");
                XmlNodeList list = this.m_writerDocument.SelectNodes(PLIST_DICT);
                // Order matters here: each key element must come right before its value, because
                // HistoryXMLReader takes a key's NextSibling as its value.
                this.AppendChild(list[0], KEY, VMCHISTORY);
                this.AppendChild(list[0], ARRAY, "");
                list = this.m_writerDocument.SelectNodes(PLIST_DICT_ARRAY);
                this.AppendChild(list[0], DICT, "");
                list = this.m_writerDocument.SelectNodes(PLIST_DICT_ARRAY_DICT);
                this.AppendChild(list[0], KEY, VMCPROJECT);
                this.AppendChild(list[0], DICT, "");
                // Resulting tree: plist(version=1.0) > dict > key VmcHistory, array > dict > key
                // VmcProject, dict > three key/string pairs.
                list = this.m_writerDocument.SelectNodes(PLIST_DICT_ARRAY_DICT_DICT);
                this.AppendChild(list[0], KEY, VMPPATH);
                var str_vmppath = info.VmpPath;
                this.AppendChild(list[0], STRING, str_vmppath);
                this.AppendChild(list[0], KEY, THUMBNAILPATH);
                var str_thumbnailpath = info.ThumbnailPath;
                this.AppendChild(list[0], STRING, str_thumbnailpath);
                this.AppendChild(list[0], KEY, EXPORTFILEPATHORURL);
                var str_exportfilepath = info.ExportFilePathOrURL;
                this.AppendChild(list[0], STRING, str_exportfilepath);

                // The writer creates the file, replacing any existing one. Because no encoding is
                // given, it writes UTF-8.
                XmlTextWriter xw = new XmlTextWriter(m_filePath, null);
                xw.Formatting = Formatting.Indented;
                this.m_writerDocument.Save(xw);
                xw.Close();
            }
            catch
            {
                // Any exception, such as one from a null info or an unwritable path, becomes
                // false.
                return false;
            }

            return true;
        }

        /// <summary>
        /// Apppend Project Info Xml
        /// </summary>
        /// <param name="info">write info</param>
        /// <returns>if after write xml successfully,return true;else return false.</returns>
        public bool AppendProjectInfoXML(IProjectInfo info)
        {
            if (string.IsNullOrEmpty(m_filePath))
            {
                return false;
            }

            try
            {
                // The file must already exist and contain the /plist/dict/array node. A missing
                // file or node raises an exception that is returned as false.
                this.m_writerDocument.Load(m_filePath);
                var appendtoNode = this.m_writerDocument.SelectSingleNode(PLIST_DICT_ARRAY);

                // Builds the same entry shape that CreateProjectInfoXML writes, with each key
                // element followed by its string value.
                var entryDict = this.m_writerDocument.CreateElement(DICT);
                var key_project = this.m_writerDocument.CreateElement(KEY);
                key_project.InnerText = VMCPROJECT;
                entryDict.AppendChild(key_project);
                var projectDict = this.m_writerDocument.CreateElement(DICT);
                var key_vmppath = this.m_writerDocument.CreateElement(KEY);
                key_vmppath.InnerText = VMPPATH;
                projectDict.AppendChild(key_vmppath);
                var value_vmppath = this.m_writerDocument.CreateElement(STRING);
                value_vmppath.InnerText = info.VmpPath;
                projectDict.AppendChild(value_vmppath);
                var key_thumbnailpath = this.m_writerDocument.CreateElement(KEY);
                key_thumbnailpath.InnerText = THUMBNAILPATH;
                projectDict.AppendChild(key_thumbnailpath);
                var value_thumbnailpath = this.m_writerDocument.CreateElement(STRING);
                value_thumbnailpath.InnerText = info.ThumbnailPath;
                projectDict.AppendChild(value_thumbnailpath);
                var key_exportfilepath = this.m_writerDocument.CreateElement(KEY);
                key_exportfilepath.InnerText = EXPORTFILEPATHORURL;
                projectDict.AppendChild(key_exportfilepath);
                var value_exportfilepath = this.m_writerDocument.CreateElement(STRING);
                value_exportfilepath.InnerText = info.ExportFilePathOrURL;
                projectDict.AppendChild(value_exportfilepath);
                entryDict.AppendChild(projectDict);

                // New entries go to the end of the first array, so the file keeps entries in the
                // order they were added.
                appendtoNode.AppendChild(entryDict);
                this.m_writerDocument.Save(m_filePath);
            }
            catch
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Delete Project Info XML
        /// </summary>
        /// <param name="filepath">by filepath deleted a element</param>
        /// <returns>if after write xml successfully,return true;else return false</returns>
        public bool DeleteProjectInfoXML(string filepath)
        {
            if (string.IsNullOrEmpty(m_filePath))
            {
                return false;
            }

            try
            {
                this.m_writerDocument.Load(this.m_filePath);
                // Every vmpPath key in the file is checked, so all entries with a matching path
                // are removed, not just the first.
                var nodevmpPath = this.m_writerDocument.SelectNodes(XML_VMPPATH);
                for (int listnum = 0; listnum < nodevmpPath.Count; listnum++)
                {
                    var keyNode = nodevmpPath[listnum];
                    var valueNode = keyNode.NextSibling;
                    // The comparison ignores case, so C:\A.vmp and c:\a.vmp match.
                    if (string.Compare(filepath, valueNode.InnerText, true) == 0)
                    {
                        // Two levels up from the key is the whole entry dict (key > project dict >
                        // entry dict), which is removed from the array.
                        var self_node = keyNode.ParentNode.ParentNode;
                        var parent_node = keyNode.ParentNode.ParentNode.ParentNode;
                        parent_node.RemoveChild(self_node);
                    }
                }

                // The file is saved even when nothing matched, and the method still returns true
                // in that case.
                this.m_writerDocument.Save(this.m_filePath);
            }
            catch
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Set Element's Attribute
        /// </summary>
        /// <param name="elem">Operate Element</param>
        /// <param name="attributeName">Attribute item name</param>
        /// <param name="value">Operate value</param>
        /// <returns>if is success return true;else return false.</returns>
        private bool SetAttributeNode(XmlElement elem, string attributeName, string value)
        {
            if (elem == null)
            {
                return false;
            }

            // The attribute is created by the shared document, so it belongs to that document and
            // can be attached to elem.
            var nodeAttribute = this.m_writerDocument.CreateAttribute(attributeName);

            if (nodeAttribute == null)
            {
                return false;
            }

            nodeAttribute.Value = value;
            elem.SetAttributeNode(nodeAttribute);
            return true;
        }

        /// <summary>
        /// Append Innert Text
        /// </summary>
        /// <param name="node">Operate Element</param>
        /// <param name="childName">childElemnet name</param>
        /// <param name="value">value</param>
        /// <returns>if is success return true;else return false.</returns>
        private bool AppendChild(XmlNode node, string childName, string value)
        {
            if (node == null)
            {
                return false;
            }

            // The element is created by the shared document, because appended nodes must come from
            // the same document. The value becomes its text, and an empty string yields an empty
            // element.
            var childNode = this.m_writerDocument.CreateElement(childName);

            if (childNode == null)
            {
                return false;
            }

            childNode.InnerText = value;
            node.AppendChild(childNode);
            return true;
        }
        #endregion
    }
}
