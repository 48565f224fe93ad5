using System;
using System.Xml;
using System.Xml.Schema;
using System.Xml.Serialization;

namespace Fax.Localization.Xliff {


  /// <summary>
  /// Container for the header element with no custom content. Used for backwards compatibility.
  /// </summary>
  public class XliffHeaderElement : IXmlSerializable {

    private const string ElementName = "header";

    #region IXmlSerializable

    XmlSchema IXmlSerializable.GetSchema() {
      return null;
    }

    /// <summary>
    /// Reading accepts only a header with no attributes and no child elements; comments,
    /// whitespace and text inside it are skipped.
    /// </summary>
    void IXmlSerializable.ReadXml(XmlReader reader) {
      if (reader.HasAttributes) {
        // This element does not use any attributes, so if we find them then
        // the document structure is not what we expected.
        throw new XmlException(string.Format("XLIFF <{0}> element does not support any attributes.", ElementName));
      }
      // The empty flag has to be captured before ReadStartElement, because the reader moves past
      // the start tag and the value is lost after that.
      bool isEmptyElement = reader.IsEmptyElement;
      reader.ReadStartElement();
      while (!isEmptyElement) {
        reader.MoveToContent();  // Skip comments and white space
        if (reader.NodeType == XmlNodeType.Element) {
          throw new XmlException(string.Format("XLIFF <{0}> element does not support element '{1}'.", ElementName, reader.Name));
        } else if (reader.NodeType == XmlNodeType.EndElement) {
          // The loop ends only on this element's own end tag, compared without regard to case,
          // such as "HEADER".
          if (string.Compare(reader.Name, ElementName, StringComparison.InvariantCultureIgnoreCase) == 0) {
            isEmptyElement = true;
          }
          reader.ReadEndElement();
        } else {
          reader.Read();
        }
      }
    }

    /// <summary>
    /// Nothing is written here, so a header read from a file comes back as an empty element.
    /// </summary>
    void IXmlSerializable.WriteXml(XmlWriter writer) {
      // We don't have any content to add if we're writing, so skip it
    }

    #endregion

  }

}
