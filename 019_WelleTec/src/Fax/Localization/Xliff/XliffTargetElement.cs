/*
 * Holds the text of an XLIFF <target> element; reading and writing come from XliffValueElement.
 */
using System.Diagnostics;

namespace Fax.Localization.Xliff
{
   [DebuggerDisplay("Text={Text}")]
   public class XliffTargetElement : XliffValueElement
   {
      private const string ElementName = "target";

      public XliffTargetElement()
         : base(ElementName)
      {
      }
   }
}
