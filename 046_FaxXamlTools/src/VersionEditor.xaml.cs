using System.Windows.Controls;

namespace Fax.XamlTools
{
  /// <summary>
  /// Interaction logic for VersionEditor.xaml
  /// </summary>
  public partial class VersionEditor : UserControl
  {
    /// <summary>
    /// The constructor only loads the XAML. The grid is empty.
    /// </summary>
    public VersionEditor()
    {
      InitializeComponent();
    }
  }
}
