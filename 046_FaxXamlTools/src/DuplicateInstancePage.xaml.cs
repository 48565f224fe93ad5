/*
 * Code-behind for a user control whose only logic is loading its markup.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;

namespace Fax.XamlTools
{
  public partial class DuplicateInstancePage : UserControl
  {
    public DuplicateInstancePage()
    {
      InitializeComponent();
    }
  }
}
