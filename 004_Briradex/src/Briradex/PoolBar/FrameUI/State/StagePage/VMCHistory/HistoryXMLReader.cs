using System.Collections.Generic;
using System.Xml;

namespace Briradex.PoolBar.FrameUI.State.StagePage.VMCHistory
{
    /// <summary>
    /// class HistoryXMLReader
    /// </summary>
    internal class HistoryXMLReader
    {
        #region instance variable
        /// <summary>
        /// instance variable
        /// </summary>
        private XmlDocument m_readerDocument;
        /// <summary>
        /// instance variable
        /// </summary>
        private string m_filePath = string.Empty;
        #endregion

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="XMLfilePath">string XMLfilePath</param>
        public HistoryXMLReader(string XMLfilePath)
        {
            m_filePath = XMLfilePath;
            m_readerDocument = new XmlDocument();
            // With no resolver, Load does not fetch external DTDs or entities that the file refers
            // to.
            m_readerDocument.XmlResolver = null;
        }

        #region Inner Method
        /// <summary>
        /// Get Project items's property
        /// </summary>
        /// <param name="param">property's name</param>
        /// <returns>return a list,every list is the property of  project</returns>
        public IList<string> GetPropertyList(string param)
        {
            IList<string> retList = new List<string>();
            // An empty param gives an empty list. This method has no catch, so a missing file or a
            // bad XPath throws to the caller.
            if (string.IsNullOrEmpty(param))
            {
                return retList;
            }

            this.m_readerDocument.Load(m_filePath);
            // param is an XPath expression that selects key elements, for example the writer's
            // vmpPath key path. The result holds one value per match, in document order.
            XmlNodeList nodenamelist = m_readerDocument.SelectNodes(param);
            for (int listnum = 0; listnum < nodenamelist.Count; listnum++)
            {
                var keyNode = nodenamelist[listnum];
                var valueNode = keyNode.NextSibling;
                // A matched key with no following sibling makes valueNode null, and this line
                // throws.
                retList.Add(valueNode.InnerText);
            }
            return retList;
        }

        /// <summary>
        /// Get element's property
        /// </summary>
        /// <param name="param">element name</param>
        /// <returns>map to xml's element value</returns>
        public string GetProperty(string param)
        {
            string str_ret = string.Empty;
            if (string.IsNullOrEmpty(param))
            {
                return str_ret;
            }

            try
            {
                // Every call reloads the file, so the result reflects the latest saved writes.
                this.m_readerDocument.Load(m_filePath);
                var node = this.m_readerDocument.DocumentElement;
                str_ret = this.GetProperty(node, param);
            }
            catch
            {
                return string.Empty;
            }

            return str_ret;
        }

        /// <summary>
        /// Get element and attribute's property
        /// </summary>
        /// <param name="param">element name</param>
        /// <param name="attribute">attribute name</param>
        /// <returns>map to xml's attribute value</returns>
        public string GetProperty(string param, string attribute)
        {
            string str_ret = string.Empty;
            if (string.IsNullOrEmpty(param) || string.IsNullOrEmpty(attribute))
            {
                return str_ret;
            }

            try
            {
                this.m_readerDocument.Load(m_filePath);
                var node = this.m_readerDocument.DocumentElement;
                str_ret = this.GetProperty(node, param, attribute);
            }
            catch
            {
                return string.Empty;
            }

            return str_ret;
        }

        /// <summary>
        /// Get element's property
        /// </summary>
        /// <param name="node">node param</param>
        /// <param name="name">element name</param>
        /// <returns>map to xml's element value</returns>
        private string GetProperty(XmlNode node, string name)
        {
            string str_ret = string.Empty;
            // param is an element name, not XPath, and the comparison is case-sensitive. InnerText
            // includes the text of all descendants.
            if (string.Compare(node.Name, name) == 0)
            {
                str_ret = node.InnerText;
                return str_ret;
            }

            for (int num = 0; num < node.ChildNodes.Count; num++)
            {
                str_ret = this.GetProperty(node.ChildNodes[num], name);
                // The search is depth-first and the first non-empty text wins. An element that
                // matches by name but is empty is passed over, so an empty result means either not
                // found or empty.
                if (!string.IsNullOrEmpty(str_ret))
                {
                    break;
                }
            }

            return str_ret;
        }

        /// <summary>
        /// Get element and attribute's property
        /// </summary>
        /// <param name="node">node param</param>
        /// <param name="name">element name</param>
        /// <param name="attribute">attribute name</param>
        /// <returns>map to xml's attribute value</returns>
        private string GetProperty(XmlNode node, string name, string attribute)
        {
            string str_ret = string.Empty;
            if (string.Compare(node.Name, name) == 0)
            {
                var attributes = node.Attributes;
                // If the attribute is absent, the indexer gives null and this throws. The public
                // overload turns that into an empty string.
                str_ret = attributes[attribute].Value;
                return str_ret;
            }

            for (int num = 0; num < node.ChildNodes.Count; num++)
            {
                str_ret = this.GetProperty(node.ChildNodes[num], name, attribute);
                if (!string.IsNullOrEmpty(str_ret))
                {
                    break;
                }
            }

            return str_ret;
        }

        /// <summary>
        /// Get element's property
        /// </summary>
        /// <param name="param">element name</param>
        /// <returns>map to xml's element value</returns>
        public string GetDictProperty(string param)
        {
            string str_ret = string.Empty;
            if (string.IsNullOrEmpty(param))
            {
                return str_ret;
            }

            try
            {
                this.m_readerDocument.Load(m_filePath);
                // param is XPath to a key element. The value is the text of the element that
                // follows it. A missing node ends in the catch and gives an empty string.
                var node = this.m_readerDocument.SelectSingleNode(param);
                var nextNode = node.NextSibling;
                str_ret = nextNode.InnerText;
            }
            catch
            {
                return string.Empty;
            }

            return str_ret;
        }
        #endregion
    }
}
