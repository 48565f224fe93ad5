/*
 * Holds the text of an XLIFF <source> element; reading and writing come from XliffValueElement.
 */
using System.Diagnostics;

namespace Fax.Localization.Xliff
{
   [DebuggerDisplay("Text={Text}")]
   public class XliffSourceElement : XliffValueElement
   {
      private const string ElementName = "source";

      public XliffSourceElement()
         : base(ElementName)
      {
      }
   }
}
