/*
 * Preferences dialog whose OK button sets DialogResult to true before closing, so ShowDialog
 * returns true; closing it any other way makes ShowDialog return false.
 */
using System.Windows;
 
namespace OutlookAddInControls
  {
  /// <summary>
  /// Interaction logic for UserFaxingPreferences.xaml
  /// </summary>
  public partial class UserFaxingPreferences : Window
    {
    public UserFaxingPreferences( )
      {
      InitializeComponent( );
      }

    private void OK_Click( object sender , RoutedEventArgs e )
      {
      DialogResult = true;
      Close( );
      }
    }
  }
