/*
 * Keeps one in-memory XML configuration document whose root element is "configuration". It loads
 * from a file, edits the document and saves it back. Load and Save catch I/O and XML errors and
 * report them as a bool; a failed Load resets the document through Clear, so later calls still
 * find a root element. GetNode finds elements by slash path and, on request, creates each missing
 * ancestor first. The pair helpers add or update child elements that carry two attributes, and the
 * appSettings readers use GetNode to look up "add" elements by their key attribute.
 */
using System;
using System.Xml;

namespace WelleTec.Tools
{
    /// <summary>
    /// Encapsulates management of app.exe.config and web.config files.
    /// </summary>
    public class AppConfig
    {
        /// <summary>
        /// The one document that every member reads and edits. Clear replaces it with a new
        /// instance, so nodes obtained earlier through Doc or GetNode then belong to the discarded
        /// document.
        /// </summary>
        private XmlDocument doc;

        public AppConfig()
        {
            Clear();
        }

        public void Clear()
        {
            doc = new XmlDocument();
            // With no resolver, external resources referenced by a loaded file, such as DTDs, are
            // not fetched.
            doc.XmlResolver = null;
            doc.AppendChild(doc.CreateXmlDeclaration("1.0", "utf-8", null));
            // GetNode and the appSettings readers start from DocumentElement, so this root must
            // always exist.
            doc.AppendChild(doc.CreateElement("configuration"));
        }

        public bool Load(string strConfigFile)
        {
            bool bLoadedOk = false;

            try
            {
                doc.Load(strConfigFile);
                bLoadedOk = true;
            }
            catch (System.IO.IOException)
            { }   // Ignore...
            catch (System.Xml.XmlException)
            { }   // Ignore...
            catch (UnauthorizedAccessException)
            { }   // Ignore...

            // After any caught failure the document is reset to the bare declaration plus root, so
            // a false result always leaves an empty configuration.
            if (!bLoadedOk)
                Clear();

            return bLoadedOk;
        }

        public bool Save(string strConfigFile)
        {
            bool bSavedOk = false;

            try
            {
                doc.Save(strConfigFile);
                bSavedOk = true;
            }
            catch (System.IO.IOException)
            { }   // Ignore...
            catch (System.Xml.XmlException)
            { }   // Ignore...

            return bSavedOk;

        }

        /// <summary>
        /// Paths are absolute XPath, so they name the root too, as in "/configuration/appSettings".
        /// Invalid paths throw ArgumentException. A missing node gives null unless bAutoCreate is
        /// set.
        /// </summary>
        public XmlNode GetNode(string strPath, bool bAutoCreate)
        {
            if (strPath == null || strPath.Length == 0 || strPath[0] != '/')
                throw new ArgumentException(
                    "Path must be non-null, non-empty and start with '/'", strPath);

            // The Length > 1 test lets the bare "/" through, because auto-creation uses it as the
            // parent of a one-segment path.
            if (strPath.Length > 1 && strPath[strPath.Length - 1] == '/')
                throw new ArgumentException(
                    "Path cannot contain a trailing '/'", strPath);

            if (strPath.IndexOf("//") != -1)
                throw new ArgumentException(
                    "Path cannot contain consecutive '/' characters.", strPath);

            XmlNode node = doc.DocumentElement.SelectSingleNode(strPath);
            if (node == null)
                if (bAutoCreate)
                {
                    // Trace for a missing "/configuration/appSettings/x": nSlash points at the
                    // last '/', strLastElement is "x", and the parent path becomes
                    // "/configuration/appSettings".
                    int nSlash = strPath.LastIndexOf('/');
                    string strLastElement = strPath.Substring(nSlash + 1);
                    // For a one-segment path such as "/a", nSlash is 0, and Substring(0, 0) would
                    // give "", which the first check rejects. The parent path is therefore "/"
                    // instead.
                    if (nSlash == 0) nSlash = 1;

                    strPath = strPath.Substring(0, nSlash);

                    // The recursion climbs until it meets an existing ancestor, then appends each
                    // missing element on the way back down.
                    XmlNode parent = GetNode(strPath, bAutoCreate);
                    node = doc.CreateElement(strLastElement);
                    parent.AppendChild(node);
                }

            return node;
        }

        /// <summary>
        /// Appends an element of the form &lt;name key="..." value="..."/&gt; and does not check
        /// for an existing one.
        /// </summary>
        public XmlNode AppendNewKeyValuePair(
            XmlNode nodeParent, string strElementName, string strKey, string strValue)
        {
            return AppendNewPair(
                nodeParent, strElementName,
                "key", strKey, "value", strValue);
        }
        public XmlNode AppendNewNameValuePair(XmlNode nodeParent, string strElementName, string strName, string strValue)
        {
            return AppendNewPair(nodeParent, strElementName,
                "name", strName, "value", strValue);
        }

        /// <summary>
        /// Always creates a new element, even when a matching one exists. Attributes are added in
        /// argument order, and the new node is returned.
        /// </summary>
        public XmlNode AppendNewPair(XmlNode nodeParent, string strElementName,
            string strAttrName1, string strAttrValue1,
            string strAttrName2, string strAttrValue2)
        {
            XmlNode node = doc.CreateElement(strElementName);

            XmlAttribute attr1 = doc.CreateAttribute(strAttrName1);
            attr1.Value = strAttrValue1;
            XmlAttribute attr2 = doc.CreateAttribute(strAttrName2);
            attr2.Value = strAttrValue2;

            node.Attributes.Append(attr1);
            node.Attributes.Append(attr2);

            nodeParent.AppendChild(node);
            return node;
        }

        /// <summary>
        /// Updates the value of the element with this key if one exists; otherwise appends a new
        /// one.
        /// </summary>
        public XmlNode SetKeyValuePair(
            XmlNode nodeParent, string strElementName,
            string strKey, string strValue)
        {
            return SetNewPair(nodeParent, strElementName,
                "key", strKey, "value", strValue);
        }

        public XmlNode SetNewPair(XmlNode nodeParent, string strElementName,
            string strAttrName1, string strAttrValue1,
            string strAttrName2, string strAttrValue2)
        {
            // Selects only direct children. Example: ("add", "key", "Timeout") builds the XPath
            // "add[@key='Timeout']", and the first match wins.
            XmlNode newParent = nodeParent.SelectSingleNode(
                string.Format("{0}[@{1}='{2}']", strElementName, strAttrName1, strAttrValue1));
            if (newParent != null)
            {
                // Only the second attribute is rewritten; the matched element keeps its position
                // and is returned.
                newParent.Attributes[strAttrName2].Value = strAttrValue2;
                return newParent;
            }

            return AppendNewPair(nodeParent, strElementName,
                strAttrName1, strAttrValue1, strAttrName2, strAttrValue2);
        }

        /// <summary>
        /// Returns strDefault when the appSettings element or the key is missing. Otherwise it
        /// returns the value attribute as stored.
        /// </summary>
        public string GetAppSettingsKeyValue(string strKey, string strDefault)
        {
            XmlNode nodeSettings = GetNode("/configuration/appSettings", false);
            if (nodeSettings == null)
                return strDefault;

            XmlNode node = nodeSettings.SelectSingleNode(string.Format("add[@key='{0}']", strKey));
            if (node == null)
                return strDefault;

            return node.Attributes["value"].Value;
        }
        /// <summary>
        /// Same lookup as the overload above, with string.Empty as the fallback.
        /// </summary>
        public string GetAppSettingsKeyValue(string strKey)
        {
            XmlNode nodeSettings = GetNode("/configuration/appSettings", false);
            if (nodeSettings == null)
                return string.Empty;

            XmlNode node = nodeSettings.SelectSingleNode(string.Format("add[@key='{0}']", strKey));
            if (node == null)
                return string.Empty;

            return node.Attributes["value"].Value;
        }

        public XmlDocument Doc
        {
            get { return doc; }
        }
    }
}
