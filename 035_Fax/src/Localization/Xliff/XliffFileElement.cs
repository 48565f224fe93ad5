using System.Xml;
using System.Xml.Schema;
using System.Xml.Serialization;
using System.Diagnostics;

namespace Fax.Localization.Xliff {
  /// <summary>
  /// Used to store the file to serialize.
  /// </summary>
  [DebuggerDisplay("Original={Original}, SourceLanguage={SourceLanguage}, DateType={DataType}")]
  public class XliffFileElement {


    /// <summary>
    /// Initializes a new instance of the <see cref="XliffFileElement" /> class.
    /// </summary>
    public XliffFileElement() {
      // Every string attribute starts as empty rather than null, so each matching *Specified
      // property reads false until a value is assigned or read from the file.
      Original = "";
      SourceLanguage = "";
      DataType = "";
      Tool = "";
      Date = "";
      Category = "";
      TargetLanguage = "";
      ProductName = "";
      ProductVersion = "";
      BuildNumber = "";
      // A default header is created so that serializing a new file still writes a header element,
      // even though that element has no content of its own.
      Header = new XliffHeaderElement();
      // The default body needs to be created when serializing
      Body = new XliffBodyElement();
    }


    /// <summary>
    /// Gets or sets the original of this XLIFF file.
    /// </summary>
    [XmlAttribute(AttributeName="original")]
    public string Original {
      get;
      set;
    }

    /// <summary>
    /// Gets or sets the source language for this XLIFF file.
    /// </summary>
    [XmlAttribute(AttributeName="source-language")]
    public string SourceLanguage {
      get;
      set;
    }

    /// <summary>
    /// Gets or sets the datatype value for this XLIFF file.
    /// </summary>
    [XmlAttribute(AttributeName="datatype")]
    public string DataType {
      get;
      set;
    }

    /// <summary>
    /// Gets or sets the tool value for this XLIFF file.
    /// </summary>
    [XmlAttribute(AttributeName="tool")]
    public string Tool {
      get;
      set;
    }
    
    /// <summary>
    /// Gets value indicating whether tool was specified in the input file
    /// </summary>
    [XmlIgnore]
    public bool ToolSpecified {
      // XmlSerializer checks this property to decide whether the tool attribute is written, so an
      // empty string leaves the attribute out of the output entirely.
      get { return !string.IsNullOrEmpty(Tool); }
    }


    /// <summary>
    /// Gets or sets the date value for this XLIFF file.
    /// </summary>
    [XmlAttribute(AttributeName="date")]
    public string Date {
      get;
      set;
    }

    /// <summary>
    /// Gets value indicating if the date was specified in the input file.
    /// </summary>
    [XmlIgnore]
    public bool DateSpecified {
      // An empty date counts as unspecified, so the date attribute is written only when it has
      // text.
      get { return !string.IsNullOrEmpty(Date); }
    }


    /// <summary>
    /// Gets or sets the category value for this XLIFF file.
    /// </summary>
    [XmlAttribute(AttributeName="category")]
    public string Category {
      get;
      set;
    }

    /// <summary>
    /// Gets value indicating if the category was specified in the input file.
    /// </summary>
    [XmlIgnore]
    public bool CategorySpecified {
      // Category follows the same rule: it is written only when it is non-empty.
      get { return !string.IsNullOrEmpty(Category); }
    }


    /// <summary>
    /// Gets or sets the target language for this XLIFF file.
    /// </summary>
    [XmlAttribute(AttributeName="target-language")]
    public string TargetLanguage {
      get;
      set;
    }

    /// <summary>
    /// Gets value indicating whether target language is specified in the input file.
    /// </summary>
    [XmlIgnore]
    public bool TargetLanguageSpecified {
      // An empty target language leaves the target-language attribute out of the output, while
      // source-language is always written, even when empty.
      get { return !string.IsNullOrEmpty(TargetLanguage); }
    }


    /// <summary>
    /// Gets or sets the product name for this XLIFF file.
    /// </summary>
    [XmlAttribute(AttributeName="product-name")]
    public string ProductName {
      get;
      set;
    }

    /// <summary>
    /// Gets value indicating whether the product name is specified in this XLIFF file.
    /// </summary>
    [XmlIgnore]
    public bool ProductNameSpecified {
      // Product name, version and build number each have their own flag, so any one of them can be
      // left out on its own.
      get { return !string.IsNullOrEmpty(ProductName); }
    }


    /// <summary>
    /// Gets or sets the product version for this XLIFF file.
    /// </summary>
    [XmlAttribute(AttributeName="product-version")]
    public string ProductVersion {
      get;
      set;
    }

    /// <summary>
    /// Gets value indicating whether the product version is specified in this XLIFF file.
    /// </summary>
    [XmlIgnore]
    public bool ProductVersionSpecified {
      get { return !string.IsNullOrEmpty(ProductVersion); }
    }


    /// <summary>
    /// Gets or sets the build number for this XLIFF file.
    /// </summary>
    [XmlAttribute(AttributeName="build-num")]
    public string BuildNumber {
      get;
      set;
    }

    /// <summary>
    /// Gets value indicating whether the build number is specified in this XLIFF file.
    /// </summary>
    [XmlIgnore]
    public bool BuildNumberSpecified {
      get { return !string.IsNullOrEmpty(BuildNumber); }
    }


    /// <summary>
    /// Gets or sets the header element of this XLIFF document.
    /// </summary>
    [XmlElement(ElementName="header")]
    public XliffHeaderElement Header {
      // This can be set to null after construction, so code that writes the file should not assume
      // a header is present.
      get;
      set;
    }

    /// <summary>
    /// Gets or sets the body element of this XLIFF document.
    /// </summary>
    [XmlElement(ElementName="body")]
    public XliffBodyElement Body {
      get;
      set;
    }


  }

}
