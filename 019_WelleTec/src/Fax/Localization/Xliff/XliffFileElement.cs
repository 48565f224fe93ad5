using System.Xml.Serialization;

namespace Fax.Localization.Xliff
{
	using System.Diagnostics;

	[DebuggerDisplay("Original={Original}, SourceLanguage={SourceLanguage}, DateType={DataType}")]
   public class XliffFileElement
   {
      public XliffFileElement()
      {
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

         Header = new XliffHeaderElement();
         Body = new XliffBodyElement();
      }

      /// <summary>
      /// Original, source-language and datatype have no Specified flag, so they are written even
      /// when empty.
      /// </summary>
      [XmlAttribute(AttributeName = "original")]
      public string Original { get; set; }

      [XmlAttribute(AttributeName = "source-language")]
      public string SourceLanguage { get; set; }

      [XmlAttribute(AttributeName = "datatype")]
      public string DataType { get; set; }

      [XmlAttribute(AttributeName = "tool")]
      public string Tool { get; set; }

      /// <summary>
      /// XmlSerializer reads a matching XxxSpecified property to decide whether to write Xxx, so
      /// these optional attributes are omitted when empty; XmlIgnore keeps the flag itself out of
      /// the XML.
      /// </summary>
      [XmlIgnore]
      public bool ToolSpecified { get { return !string.IsNullOrEmpty(Tool); } }

      [XmlAttribute(AttributeName = "date")]
      public string Date { get; set; }

      [XmlIgnore]
      public bool DateSpecified { get { return !string.IsNullOrEmpty(Date); } }

      [XmlAttribute(AttributeName = "category")]
      public string Category { get; set; }

      [XmlIgnore]
      public bool CategorySpecified { get { return !string.IsNullOrEmpty(Category); } }

      [XmlAttribute(AttributeName = "target-language")]
      public string TargetLanguage { get; set; }

      [XmlIgnore]
      public bool TargetLanguageSpecified { get { return !string.IsNullOrEmpty(TargetLanguage); } }

      [XmlAttribute(AttributeName = "product-name")]
      public string ProductName { get; set; }

      [XmlIgnore]
      public bool ProductNameSpecified { get { return !string.IsNullOrEmpty(ProductName); } }

      [XmlAttribute(AttributeName = "product-version")]
      public string ProductVersion { get; set; }

      [XmlIgnore]
      public bool ProductVersionSpecified { get { return !string.IsNullOrEmpty(ProductVersion); } }

      [XmlAttribute(AttributeName = "build-num")]
      public string BuildNumber { get; set; }

      [XmlIgnore]
      public bool BuildNumberSpecified { get { return !string.IsNullOrEmpty(BuildNumber); } }

      [XmlElement(ElementName = "header")]
      public XliffHeaderElement Header { get; set; }

      [XmlElement(ElementName = "body")]
      public XliffBodyElement Body { get; set; }
   }
}
