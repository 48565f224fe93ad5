/*
 * Reads and writes the XLIFF <header> element as an always-empty element. Reading rejects any
 * attribute or child element and skips text and comments until the closing tag; writing adds no
 * content.
 */
using System;
using System.Xml;
using System.Xml.Schema;
using System.Xml.Serialization;

namespace Fax.Localization.Xliff
{
   public class XliffHeaderElement : IXmlSerializable
   {
      private const string ElementName = "header";

      #region IXmlSerializable Members

      XmlSchema IXmlSerializable.GetSchema()
      {
         return null;
      }

      void IXmlSerializable.ReadXml(XmlReader reader)
      {
         if (reader.HasAttributes)
         {
            throw new XmlException(string.Format("XLIFF <{0}> element does not support any attributes.", ElementName));
         }

         // Captured before ReadStartElement, which consumes a self-closing <header/> entirely; the
         // loop then must not run, since no end tag follows.
         bool isEmptyElement = reader.IsEmptyElement;
         
         reader.ReadStartElement();
         
         // Comments and whitespace are skipped by MoveToContent and text is read past; the loop ends
         // only on the matching </header> end tag.
         while (!isEmptyElement)
         {
            reader.MoveToContent();
            if (reader.NodeType == XmlNodeType.Element)
            {
               throw new XmlException(string.Format("XLIFF <{0}> element does not support element '{1}'.", ElementName, reader.Name));
            }

            if (reader.NodeType == XmlNodeType.EndElement)
            {
               if (string.Compare(reader.Name, ElementName, StringComparison.InvariantCultureIgnoreCase) == 0)
               {
                  isEmptyElement = true;
               }

               reader.ReadEndElement();
            }
            else
            {
               reader.Read();
            }
         }
      }

      /// <summary>
      /// Writes no attributes or content, matching the only form ReadXml accepts.
      /// </summary>
      void IXmlSerializable.WriteXml(XmlWriter writer)
      {
      }

      #endregion
   }
}
