using System;
using System.Xml.XPath;
using System.Globalization;

namespace WelleTec.Tools
{
    /// <summary>
    /// Supports localization for Xml documents
    /// </summary>
    public class XmlLocalizationProvider : LocalizationProvider
    {
        /// <summary>
        /// The key is quoted as an XPath literal and the culture placed directly into a string literal. The Module element's
        /// name is not part of the path, so moduleKey plays no part in the lookup; the first
        /// matching Key under any Module wins.
        /// </summary>
        private const string CultureQuery = "/Globalization/Module/Key[@Name={0}]/Culture[@Name='{1}']";
        private XPathDocument m_pathDocument;
        private string m_fileName;

        /// <summary>
        /// Should never use the constructor
        /// </summary>
        private XmlLocalizationProvider()
        {
        }

        private static string XPathLiteral(string value)
        {
            // XPath 1.0 literals cannot escape quotes, so mixed quotes are joined with concat().
            if (value == null || value.IndexOf('\'') < 0) return "'" + value + "'";
            if (value.IndexOf('"') < 0) return "\"" + value + "\"";
            return "concat('" + value.Replace("'", "',\"'\",'") + "')";
        }

        /// <summary>
        /// The constructor
        /// </summary>
        /// <param name="fileName"></param>
        public XmlLocalizationProvider(string fileName)
        {
            // The whole file is read once here. Later changes to the file are not seen by this
            // instance.
            m_pathDocument = new XPathDocument(fileName);
            // The default culture is fixed at "en" for this provider.
            DefaultCultureName = "en";
            m_fileName = fileName;
        }


        /// <summary>
        /// Finds the best localized value for the key based on the culture.
        /// Fallback for Foreign Language/Region (Parent Culture)
        /// Fallback for Default Language/Region (Key/Culture - Default CultureName)
        /// If no value is found, then the value will default to the referenceValue
        /// </summary>
        /// <param name="key">The key to use for reference</param>
        /// <param name="referenceValue">The default value to use, if no translation is found</param>
        /// <param name="culture">The culture to use to search for the best possible value</param>
        /// <param name="moduleKey">Additional parameter to further group keys of the same name</param>
        /// <returns></returns>
        public override string Find(string key, string referenceValue, CultureInfo culture, string moduleKey)
        {
            if (m_pathDocument == null)
            {
                m_pathDocument = new XPathDocument(m_fileName);
            }

            bool found = false;

            string returnValue = referenceValue;
            //Find the Foreign Language/Region (CultureInfo Name)
            string queryString = string.Format(CultureQuery, XPathLiteral(key), culture.Name.ToLower());
            // Culture names are lowercased before the query, and XPath attribute matching is
            // case-sensitive, so Culture Name attributes in the file must be lower case, such as
            // "fr-ca".
            XPathNavigator nav = m_pathDocument.CreateNavigator().SelectSingleNode(queryString);
            // The invariant culture's parent name is empty, so the parent step is skipped in that
            // case.
            if (nav == null && !string.IsNullOrEmpty(culture.Parent.Name))
            {
                //Find the Foreign Language (Parent Culture)
                queryString = string.Format(CultureQuery, XPathLiteral(key), culture.Parent.Name.ToLower());
                nav = m_pathDocument.CreateNavigator().SelectSingleNode(queryString);
            }

            if (nav == null)
            {
                //Find the Default Language/Region (this.DefaultCultureName)
                queryString = string.Format(CultureQuery, XPathLiteral(key), DefaultCultureName);
                // The last fallback is the default "en" entry for the same key.
                nav = m_pathDocument.CreateNavigator().SelectSingleNode(queryString);
            }

            if (nav != null)
            {
                found = true;
                // Value is the element's full text content.
                returnValue = nav.Value;
            }

            //unify string
            returnValue = DebugModify(returnValue, found);

            // This is the reference value, or the translated text, after DebugModify.
            return returnValue;
        }
    }
}
