using System;
using System.Diagnostics;
using System.Xml;
using System.Xml.Schema;
using System.Xml.Serialization;

namespace Fax.Localization.Xliff
{
    /// <summary>
    /// Represents the XLIFF &lt;body&gt; element.
    /// </summary>
    [DebuggerDisplay("TranslationUnits={TranslationUnits.Count}")]
    public class XliffBodyElement : IXmlSerializable
    {
        /// <summary>
        /// The XML tag for this element.
        /// </summary>
        private const string ElementName = "body";

        /// <summary>
        /// Initializes a new instance of the <see cref="XliffBodyElement"/> class.
        /// </summary>
        public XliffBodyElement()
        {
            // Created up front so ReadXml can add units directly. An empty collection makes
            // WriteXml emit no children.
            this.TranslationUnits = new XliffTranslationUnitCollection();
        }

        /// <summary>
        /// Gets or sets the translation units contained by this element.
        /// </summary>
        public XliffTranslationUnitCollection TranslationUnits { get; set; }

        /// <summary>
        /// This method always returns null.
        /// </summary>
        /// <returns>
        /// An <see cref="T:System.Xml.Schema.XmlSchema"/> that describes the XML representation of the object that is produced by the <see cref="M:System.Xml.Serialization.IXmlSerializable.WriteXml(System.Xml.XmlWriter)"/> method and consumed by the <see cref="M:System.Xml.Serialization.IXmlSerializable.ReadXml(System.Xml.XmlReader)"/> method.
        /// </returns>
        XmlSchema IXmlSerializable.GetSchema()
        {
            return null;
        }

        /// <summary>
        /// Generates an object from its XML representation.
        /// </summary>
        /// <param name="reader">The <see cref="T:System.Xml.XmlReader"/> stream from which the object is deserialized.</param>
        void IXmlSerializable.ReadXml(XmlReader reader)
        {
            // Namespace declarations count as attributes in XmlReader, so a body with xmlns on it
            // is rejected too.
            if (reader.HasAttributes)
            {
                // XLIFF body elements do not have attributes
                throw new XmlException(string.Format("XLIFF <{0}> element does not support any attributes.", ElementName));
            }

            // Must be read before ReadStartElement moves past the tag. For an empty body the loop
            // never runs and no end tag is expected.
            bool readAllChilren = reader.IsEmptyElement;
            reader.ReadStartElement();

            while (!readAllChilren)
            {
                reader.MoveToContent();

                XmlNodeType nodeType = reader.NodeType;
                if (nodeType == XmlNodeType.Element)
                {
                    // The name match ignores case, so "TRANS-UNIT" is accepted.
                    if (string.Compare(reader.Name, "trans-unit", StringComparison.InvariantCultureIgnoreCase) == 0)
                    {
                        // translation unit
                        XliffTranslationUnitElement transitionUnit = new XliffTranslationUnitElement();
                        ((IXmlSerializable)transitionUnit).ReadXml(reader);
                        // Add throws if a unit with the same id, ignoring case, was already read.
                        this.TranslationUnits.Add(transitionUnit);
                    }
                    else
                    {
                        throw new XmlException(string.Format("XLIFF <{0}> element does not support element '{1}'.", ElementName, reader.Name));
                    }
                }
                else if (nodeType == XmlNodeType.EndElement)
                {
                    // Only the matching body end tag stops the loop. Any other end tag is consumed
                    // and reading continues.
                    if (string.Compare(reader.Name, ElementName, StringComparison.InvariantCultureIgnoreCase) == 0)
                    {
                        readAllChilren = true;
                    }

                    reader.ReadEndElement();
                }
                else
                {
                    // Text and other non-element content inside body is discarded.
                    reader.Skip();
                }
            }
        }

        /// <summary>
        /// Converts an object into its XML representation.
        /// </summary>
        /// <param name="writer">The <see cref="T:System.Xml.XmlWriter"/> stream to which the object is serialized.</param>
        void IXmlSerializable.WriteXml(XmlWriter writer)
        {
            // Only the units are written. The serializer calling WriteXml writes the body start
            // and end tags itself. Units come out in id order.
            foreach (var unit in this.TranslationUnits)
            {
                ((IXmlSerializable)unit).WriteXml(writer);
            }
        }
    }
}
