using System.Diagnostics;
using System.Xml;
using System.Xml.Schema;
using System.Xml.Serialization;

namespace Fax.Localization.Xliff
{
   [DebuggerDisplay("Text={Text}")]
   public abstract class XliffValueElement : IXmlSerializable
   {
      private readonly string elementName;
      
      /// <summary>
      /// elementName is the tag that WriteXml writes, so each subclass fixes it as "source" or
      /// "target".
      /// </summary>
      protected XliffValueElement(string elementName)
      {
         this.elementName = elementName;
         Text = "";
      }

      public string Text { get; set; }

      /// <remarks>
      /// Tabs and new lines are two important things to preserve, but because of XML's design they are not preservered by default
      /// and will be stored exactly as they appear. To combat this we replace the new lines with the typical escape sequence like
      /// you would find in any programming language. It is well supported throughout XLIFF documents and a bit more readable that way.
      /// 
      /// For more details on preserving different types of data see:
      /// http://msdn.microsoft.com/en-us/library/aa903357.aspx
      /// </remarks>
      public static string TranslateToStorageFormat(string value)
      {
         value = value.Replace("\n", "\\n");
         value = value.Replace("\t", "\\t");
         return value;
      }

      /// <summary>
      /// Translates escape sequences (see <see cref="TranslateToStorageFormat"/>) back to
      /// normal characters.
      /// </summary>
      public static string TranslateFromStorageFormat(string value)
      {
         value = value.Replace("\\n", "\n");
         value = value.Replace("\\t", "\t");
         return value;
      }

      #region IXmlSerializable Members

      XmlSchema IXmlSerializable.GetSchema()
      {
         return null;
      }

      void IXmlSerializable.ReadXml(XmlReader reader)
      {
         // The reader is moved to xml:lang and straight back to the element, so the attribute's
         // value is never used. ReadElementString needs the reader positioned on the element.
         if (reader.HasAttributes)
         {
            reader.MoveToAttribute("xml:lang");
            reader.MoveToElement();
         }

         // Read the element contents, and swap out any "\n" sequences for actually newlines
         string text = reader.ReadElementString();
         Text = TranslateFromStorageFormat(text);
      }

      void IXmlSerializable.WriteXml(XmlWriter writer)
      {
         writer.WriteStartElement(elementName);
         
         // Convert newlines to typical escape sequence so that they are preserved
         // within the XML file.
         string text = TranslateToStorageFormat(Text);
         
         // Write out the string's element contents
         writer.WriteString(text);

         writer.WriteEndElement();
      }

      #endregion
   }
}
