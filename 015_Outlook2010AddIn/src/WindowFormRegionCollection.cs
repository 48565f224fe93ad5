/*
 * A typed collection of the form regions open in one Outlook window. Each property walks the
 * collection in order and returns the first region whose runtime type matches. It returns null
 * when no such region is present.
 */
namespace Outlook2010AddIn {
  using Microsoft.Office.Tools.Outlook;
  using System.Collections.Generic;
  using System.Diagnostics;

  [DebuggerNonUserCode]
  internal sealed class WindowFormRegionCollection : Microsoft.Office.Tools.Outlook.FormRegionCollectionBase {
    internal FaxAddressingRegion FaxAddressingRegion {
      get {
        foreach (IFormRegion formRegion in ((System.Collections.Generic.IEnumerable<Microsoft.Office.Tools.Outlook.IFormRegion>)this)) {
          // The comparison uses the exact runtime type, so an instance of a subclass does not
          // match.
          if (formRegion.GetType() == typeof(FaxAddressingRegion)) {
            return (FaxAddressingRegion)formRegion;
          }
        }
        return null;
      }
    }

    internal SmtpAddressingRegion SmtpAddressingRegion {
      get {
        foreach (IFormRegion formRegion in ((System.Collections.Generic.IEnumerable<Microsoft.Office.Tools.Outlook.IFormRegion>)this)) {
          if (formRegion.GetType() == typeof(SmtpAddressingRegion)) {
            return (SmtpAddressingRegion)formRegion;
          }
        }
        return null;
      }
    }

    public WindowFormRegionCollection(System.Collections.Generic.IList<IFormRegion> list) :
      base(list) {

    }
  }
}
