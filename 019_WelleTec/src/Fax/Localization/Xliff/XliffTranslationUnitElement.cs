/*
 * Represents one XLIFF <trans-unit> with a write-once id, a source, an optional target and an
 * optional ts attribute, and reads and writes it through IXmlSerializable. Reading accepts only
 * the id and ts attributes and source and target children, and hands each child's text to
 * XliffValueElement. Writing emits the id, ts when non-empty, the source, and the target when
 * present. CopyTo and Clone duplicate content without sharing the target element.
 */
using System;
using System.Diagnostics;
using System.Xml;
using System.Xml.Schema;
using System.Xml.Serialization;

namespace Fax.Localization.Xliff
{
   [DebuggerDisplay("Id={Id}, Source={Source.Text}, Target={EvaluateTarget()}, ToolSpecific={ToolSpecific}")]
   public class XliffTranslationUnitElement : IXmlSerializable
   {
      #region Constants

      private const string ElementName = "trans-unit";
      private const string IDAttributeName = "id";
      private const string ToolSpecificAttributeName = "ts";
      private const string SourceElementName = "source";
      private const string TargetElementName = "target";

      #endregion

      #region Private fields

      private string id;

      #endregion

      #region Construction

      /// <summary>
      /// Leaves Id and Source null so ReadXml can set the id once; Source stays null until a
      /// &lt;source&gt; child is read.
      /// </summary>
      internal XliffTranslationUnitElement()
      {
      }

      public XliffTranslationUnitElement(string id)
      {
         Id = id;
         Source = new XliffSourceElement();
      }

      #endregion

      #region Public properties

      /// <summary>
      /// Set-once: assigning when an id already exists throws, so ReadXml on a unit built with an
      /// id fails at the id attribute.
      /// </summary>
      public string Id
      {
         get { return id; }
         private set
         {
            if (id != null)
            {
               throw new InvalidOperationException("Cannot change ID after it has been set.");
            }
            id = value;
         }
      }

      public XliffSourceElement Source { get; set; }

      public XliffTargetElement Target { get; set; }

      public string ToolSpecific { get; set; }

      #endregion

      #region Public methods

      /// <summary>
      /// Copies into other's existing Source, so other.Source must be non-null. The target is
      /// rebuilt so the two units never share one, and the id is not copied because it is
      /// write-once.
      /// </summary>
      public void CopyTo(XliffTranslationUnitElement other)
      {
         other.Source.Text = Source.Text;
         other.Target = Target == null ? null : new XliffTargetElement { Text = Target.Text };
         other.ToolSpecific = ToolSpecific;
      }

      public XliffTranslationUnitElement Clone()
      {
         var clone = new XliffTranslationUnitElement(Id);
         CopyTo(clone);
         return clone;
      }

      #endregion

      #region IXmlSerializable Members

      XmlSchema IXmlSerializable.GetSchema()
      {
         return null;
      }

      void IXmlSerializable.ReadXml(XmlReader reader)
      {
         if (!reader.HasAttributes)
         {
            throw new XmlException(string.Format("XLIFF <{0}> element is missing the required attribute '{1}'.", ElementName, IDAttributeName));
         }

         // Read attributes
         bool more = reader.MoveToFirstAttribute();
         while (more)
         {
            // Attribute names compare case-insensitively; any attribute other than id and ts
            // throws, and a unit with attributes but no id keeps a null id.
            if (string.Compare(reader.Name, IDAttributeName, StringComparison.InvariantCultureIgnoreCase) == 0)
            {
               Id = reader.Value;
            }
            else if (string.Compare(reader.Name, ToolSpecificAttributeName, StringComparison.InvariantCultureIgnoreCase) == 0)
            {
               ToolSpecific = reader.Value;
            }
            else
            {
               throw new XmlException(string.Format("XLIFF <{0}> element does not support attribute '{1}'.", ElementName, reader.Name));
            }

            more = reader.MoveToNextAttribute();
         }

         // Read child elements
         reader.ReadStartElement();
         
         // The ReadStartElement call above first moves the reader back from the last attribute to
         // the element, then steps past its start tag.
         bool done = false;
         while (!done)
         {
            // Move to the next element unless the reader already stands on an element or end tag
            if (reader.NodeType != XmlNodeType.Element && reader.NodeType != XmlNodeType.EndElement && !reader.Read())
            {
               // Read returning false means the input ended before </trans-unit>.
               throw new XmlException(string.Format("XLIFF <{0}> element is not closed.", ElementName));
            }
            
            if (reader.NodeType == XmlNodeType.Element)
            {
               if (string.Compare(reader.Name, SourceElementName, StringComparison.InvariantCultureIgnoreCase) == 0)
               {
                  // Each child's ReadXml consumes the whole child element and leaves the reader on
                  // the next node, which is why the loop calls Read only when not already on an
                  // element or end tag. A repeated <source> or <target> replaces the earlier one.
                  Source = new XliffSourceElement();
                  ((IXmlSerializable)Source).ReadXml(reader);
               }
               else if (string.Compare(reader.Name, TargetElementName, StringComparison.InvariantCultureIgnoreCase) == 0)
               {
                  Target = new XliffTargetElement();
                  ((IXmlSerializable)Target).ReadXml(reader);
               }
               else
               {
                  throw new XmlException(string.Format("XLIFF <{0}> element does not support the element or attribute '{1}'.", ElementName, reader.Name));
               }
            }
            else if (reader.NodeType == XmlNodeType.EndElement)
            {
               if (string.Compare(reader.Name, ElementName, StringComparison.InvariantCultureIgnoreCase) == 0)
               {
                  done = true;
               }
               reader.ReadEndElement();
            }
         }
      }

      /// <summary>
      /// Unlike XliffHeaderElement, this writes its own &lt;trans-unit&gt; start and end tags;
      /// Source is written unconditionally while the target is skipped when null.
      /// </summary>
      void IXmlSerializable.WriteXml(XmlWriter writer)
      {
         writer.WriteStartElement(ElementName);
         writer.WriteAttributeString(IDAttributeName, Id);
         if (!string.IsNullOrEmpty(ToolSpecific))
         {
            writer.WriteAttributeString(ToolSpecificAttributeName, ToolSpecific);
         }

         ((IXmlSerializable)Source).WriteXml(writer);
         if (Target != null)
         {
            ((IXmlSerializable)Target).WriteXml(writer);
         }

         writer.WriteEndElement();
      }

      #endregion
      /// <summary>
      /// Used by DebuggerDisplay so a unit without a target shows null instead of failing on
      /// Target.Text.
      /// </summary>
      private string EvaluateTarget()
      {
         if (Target == null)
            return null;
         return Target.Text;
      }
   }
}
