/*
 * Reads and writes the body element of an XLIFF document as a collection of translation units.
 * Each trans-unit child is parsed and written by XliffTranslationUnitElement's own
 * IXmlSerializable methods. Units are written in the collection's order, which is sorted by id.
 */
using System;
using System.Xml;
using System.Xml.Schema;
using System.Xml.Serialization;

namespace Fax.Localization.Xliff
{
    [System.Diagnostics.DebuggerDisplay("TranslationUnits={TranslationUnits.Count}")]
    public class XliffBodyElement : IXmlSerializable
    {
        private const string ElementName = "body";

        public XliffBodyElement()
        {
            TranslationUnits = new XliffTranslationUnitCollection();
        }

        public XliffTranslationUnitCollection TranslationUnits { get; set; }

        #region IXmlSerializable Members

        XmlSchema IXmlSerializable.GetSchema()
        {
            return null;
        }

        void IXmlSerializable.ReadXml(XmlReader reader)
        {
            // Any attribute on body is rejected before anything is read.
            if (reader.HasAttributes)
            {
                throw new XmlException(string.Format("XLIFF <{0}> element does not support any attributes.", ElementName));
            }

            // The flag is saved before ReadStartElement, which consumes a self-closing body in one
            // step. The same flag also ends the loop once the closing body tag has been read.
            bool isEmptyElement = reader.IsEmptyElement;
            reader.ReadStartElement();

            while (!isEmptyElement)
            {
                reader.MoveToContent();
                if (reader.NodeType == XmlNodeType.Element)
                {
                    // Element names match case-insensitively, and any child other than trans-unit
                    // throws.
                    if (String.Compare(reader.Name, "trans-unit", StringComparison.InvariantCultureIgnoreCase) == 0)
                    {
                        var unit = new XliffTranslationUnitElement();
                        ((IXmlSerializable)unit).ReadXml(reader);
                        TranslationUnits.Add(unit);
                    }
                    else
                    {
                        throw new XmlException(string.Format("XLIFF <{0}> element does not support element '{1}'.", ElementName, reader.Name));
                    }
                }
                else if (reader.NodeType == XmlNodeType.EndElement)
                {
                    if (String.Compare(reader.Name, ElementName, StringComparison.InvariantCultureIgnoreCase) == 0)
                    {
                        isEmptyElement = true;
                    }
                    reader.ReadEndElement();
                }
                else
                {
                    // Text, whitespace and comments between units are skipped.
                    reader.Skip();
                }
            }
        }

        /// <summary>
        /// Writes only the units, because the serializer itself writes the enclosing body start and
        /// end tags.
        /// </summary>
        void IXmlSerializable.WriteXml(XmlWriter writer)
        {
            foreach (XliffTranslationUnitElement translationUnit in TranslationUnits)
            {
                ((IXmlSerializable)translationUnit).WriteXml(writer);
            }
        }

        #endregion
    }
}
