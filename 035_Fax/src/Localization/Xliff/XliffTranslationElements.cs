using System;
using System.Xml;
using System.Xml.Schema;
using System.Xml.Serialization;
using System.Diagnostics;

namespace Fax.Localization.Xliff {
  #region XliffValueElement class

  /// <summary>
  /// Container holding the value of textual sub-elements contained within the localization sub-elements.
  /// </summary>
  [DebuggerDisplay("Text={Text}")]
  public abstract class XliffValueElement : IXmlSerializable {

    /// <summary>
    /// Name of the element that is written for this container.
    /// </summary>
    private readonly string elementName;

    /// <summary>
    /// Initializes a new instance of the <see cref="XliffValueElement" /> class.
    /// </summary>
    /// <param name="elementName">Name of the element that is being serialized.</param>
    protected XliffValueElement(string elementName)  {
      this.elementName = elementName;
      Text = "";
    }


    /// <summary>
    /// Converts the the value passed into a form that is appropriate for storing within an XML element.
    /// </summary>
    /// <param name="value">The value to convert.</param>
    /// <returns>The converted value of the <paramref name="value"/> parameter.</returns>
    public static string TranslateToStorageFormat(string value) {
      // Newlines and tabs are written as two-character escapes so they survive being stored in the
      // XML. A literal backslash followed by n in the source text is not escaped, so after a round
      // trip it comes back as a real newline.
      value = value.Replace("\n", "\\n");
      value = value.Replace("\t", "\\t");
      return value;
    }
    /// <summary>
    /// Converts a value that has been stored in an XML element into the original form.
    /// </summary>
    /// <param name="value">The value to convert.</param>
    /// <returns>The converted value of the <paramref name="value"/> parameter.</returns>
    public static string TranslateFromStorageFormat(string value) {
      // The replacements run in reverse order of TranslateToStorageFormat; each one maps a single
      // escape back to its character.
      value = value.Replace("\\n", "\n");
      value = value.Replace("\\t", "\t");
      return value;
    }


    #region IXmlSerializable

    /// <summary>
    /// Gets the text value of the element represented by this container.
    /// </summary>
    public string Text {
      get;
      set;
    }


    XmlSchema IXmlSerializable.GetSchema() {
      return null;
    }
    void IXmlSerializable.ReadXml(XmlReader reader) {
      if (reader.HasAttributes) {
        // This element uses an attribute, but we are not interesting in those
        reader.MoveToAttribute("xml:lang");
        reader.MoveToElement();
      }
      // ReadElementString reads the text and also consumes the end tag, which leaves the reader
      // after this element.
      string content = reader.ReadElementString();
      Text = TranslateFromStorageFormat(content);
    }

    void IXmlSerializable.WriteXml(XmlWriter writer)  {
      writer.WriteStartElement(elementName);
      string value = TranslateToStorageFormat(Text);
      writer.WriteString(value);
      writer.WriteEndElement();
    }

    #endregion


  }

  #endregion

  #region XliffSourceElement class

  /// <summary>
  /// Container that holds the value of the source element within a translation unit element.
  /// </summary>
  [DebuggerDisplay("Text={Text}")]
  public class XliffSourceElement : XliffValueElement {

    private const string ElementName = "source";

    /// <summary>
    /// Initializes a new instance of the <see cref="XliffSourceElement" /> class.
    /// </summary>
    public XliffSourceElement()
      : base(ElementName) {
    }

  }

  #endregion

  #region XliffTargetElement class

  /// <summary>
  /// Container that holds the value of the target element within a translation unit element.
  /// </summary>
  [DebuggerDisplay("Text={Text}")]
  public class XliffTargetElement : XliffValueElement {

    private const string ElementName = "target";

    /// <summary>
    /// Initializes a new instance of the <see cref="XliffTargetElement" /> class.
    /// </summary>
    public XliffTargetElement()
      : base(ElementName) {
    }

  }

  #endregion

  #region XliffTranslationUnitElement class

  /// <summary>
  /// XML container for a translation unit element in the XLIFF format.
  /// </summary>
  [DebuggerDisplay("Id={Id}, Source={Source.Text}, Target={EvaluateTarget()}, ToolSpecific={ToolSpecific}")]
  public class XliffTranslationUnitElement : IXmlSerializable {

    private const string ElementName = "trans-unit";
    private const string IDAttributeName = "id";
    private const string ToolSpecificAttributeName = "ts";
    private const string SourceElementName = "source";
    private const string TargetElementName = "target";

    private string id;


    internal XliffTranslationUnitElement() {
    }
    /// <summary>
    /// Initializes a new instance of the <see cref="XliffTranslationUnitElement" /> class.
    /// </summary>
    /// <param name="id">The ID value that will uniquely identify this translation unit element within a body XLIFF element.</param>
    public XliffTranslationUnitElement(string id) {
      Id = id;
      Source = new XliffSourceElement();
    }


    /// <summary>
    /// Gets or sets the unique identifier for this element.
    /// </summary>
    public string Id {
      get { return id; }
      private set {
        // The ID can be set only once. ReadXml on an instance that already has an ID, or a second
        // id attribute, throws here.
        if (id != null) {
          throw new InvalidOperationException("Cannot change ID after it has been set.");
        }
        id = value;
      }
    }

    /// <summary>
    /// Gets or sets the source element for this translation unit.
    /// </summary>
    public XliffSourceElement Source {
      get;
      set;
    }

    /// <summary>
    /// Gets or sets the target element for this translation unit.
    /// </summary>
    public XliffTargetElement Target {
      get;
      set;
    }
    
    /// <summary>
    /// Gets or sets an override for the tool.
    /// </summary>
    public string ToolSpecific {
      get;
      set;
    }


    /// <summary>
    /// Copies the value of this element to the other element specified.
    /// </summary>
    /// <param name="other">The other element to copy to.</param>
    public void CopyTo(XliffTranslationUnitElement other) {
      other.Source.Text = Source.Text;
      // The target is copied into a fresh element so the two units never share one, while a null
      // target stays null.
      other.Target = Target != null ? new XliffTargetElement() {
        Text = Target.Text
      } : null;
      other.ToolSpecific = ToolSpecific;
    }
    /// <summary>
    /// Creates a clone of this object.
    /// </summary>
    /// <returns>Clone of this object.</returns>
    public XliffTranslationUnitElement Clone() {
      // Clone goes through the public constructor because Id can be set only once, and CopyTo does
      // not copy it.
      XliffTranslationUnitElement result = new XliffTranslationUnitElement(Id);
      CopyTo(result);
      return result;
    }

    #region IXmlSerializable

    XmlSchema IXmlSerializable.GetSchema() {
      return null;
    }

    void IXmlSerializable.ReadXml(XmlReader reader) {
      // An element with no attributes is rejected, since at least the id attribute is required.
      if (!reader.HasAttributes) {
        throw new XmlException(string.Format("XLIFF <{0}> element is missing the required attribute '{1}'.", ElementName, IDAttributeName));
      }
      // Attempt to find our ID attribute and parse it into our container
      for (bool gotAttribute = reader.MoveToFirstAttribute(); gotAttribute; gotAttribute = reader.MoveToNextAttribute()) {
        if (string.Compare(reader.Name, IDAttributeName, StringComparison.InvariantCultureIgnoreCase) == 0) {
          Id = reader.Value;
        } else if (string.Compare(reader.Name, ToolSpecificAttributeName, StringComparison.InvariantCultureIgnoreCase) == 0) {
          ToolSpecific = reader.Value;
        } else {
          // Any attribute other than id or ts, including xml:lang, makes the whole read fail.
          throw new XmlException(string.Format("XLIFF <{0}> element does not support attribute '{1}'.", ElementName, reader.Name));
        }
      }
      // Move to the first sub-element
      reader.ReadStartElement();  // Read to next element
      bool isEmptyElement = false;
      while (!isEmptyElement) {
        // Read moves on only when the reader does not already stand on an element or end tag.
        if (reader.NodeType != XmlNodeType.Element && reader.NodeType != XmlNodeType.EndElement && !reader.Read()) {
          throw new XmlException(string.Format("XLIFF <{0}> element is not closed.", ElementName));
        }
        if (reader.NodeType == XmlNodeType.Element) {
          if (string.Compare(reader.Name, SourceElementName, StringComparison.InvariantCultureIgnoreCase) == 0) {
            Source = new XliffSourceElement();
            ((IXmlSerializable)Source).ReadXml(reader);
          } else if (string.Compare(reader.Name, TargetElementName, StringComparison.InvariantCultureIgnoreCase) == 0) {
            Target = new XliffTargetElement();
            ((IXmlSerializable)Target).ReadXml(reader);
          } else {
            // Only source and target children are allowed; any other element stops the read with
            // an exception.
            throw new XmlException(string.Format("XLIFF <{0}> element does not support the element or attribute '{1}'.", ElementName, reader.Name));
          }
        } else if (reader.NodeType == XmlNodeType.EndElement) {
          // Only the end tag of trans-unit stops the loop. Nested end tags are consumed and
          // reading continues.
          if (string.Compare(reader.Name, ElementName, StringComparison.InvariantCultureIgnoreCase) == 0) {
            isEmptyElement = true;
          }
          reader.ReadEndElement();
        }
      }
    }

    void IXmlSerializable.WriteXml(XmlWriter writer) {
      writer.WriteStartElement(ElementName);
      writer.WriteAttributeString(IDAttributeName, Id);
      // The ts attribute is left out when ToolSpecific is null or empty.
      if (!string.IsNullOrEmpty(ToolSpecific)) {
        writer.WriteAttributeString(ToolSpecificAttributeName, ToolSpecific);
      }
      ((IXmlSerializable)Source).WriteXml(writer);
      // A null Target writes no target element, so the unit reads back as untranslated.
      if (Target != null) {
        ((IXmlSerializable)Target).WriteXml(writer);
      }
      writer.WriteEndElement();
    }

    #endregion

    private string EvaluateTarget() {
      if (Target == null) {
        return null;
      } else {
        return Target.Text;
      }
    }

  }

  #endregion

}
