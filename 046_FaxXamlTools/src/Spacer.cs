/*
 * A 5 by 5 control ignored by tab navigation and hit testing.
 */
using System.Windows.Controls;

namespace Fax.XamlTools
{
  public class Spacer : Control
  {
    public Spacer()
    {
      IsTabStop = false;
      IsHitTestVisible = false;
      Height = 5;
      Width = 5;
    }
  }
}
