/*
 * Code-behind for an SMTP addressing page. The To, CC and BCC buttons each push every binding in
 * the page back to its source, and TextBoxControls returns five fixed text box names.
 */
using System.Windows;
using System.Windows.Controls;
using OutlookAddInControls.Models;
using Fax;
using XamlTools = Fax.XamlTools;

namespace OutlookAddInControls
  {
  public partial class SmtpPage : UserControl
    {
    public SmtpPage( )
      {
      InitializeComponent( );
      }

    private SmtpAddressingModel Model
      {
      get
        {
        return DataContext as SmtpAddressingModel;
        }
      }

    private void ToButton_Click( object sender , RoutedEventArgs e )
      {
      XamlTools.BindingHelper.UpdateAllBindingSources( this );
      }

    private void CCButton_Click( object sender , RoutedEventArgs e )
      {
      XamlTools.BindingHelper.UpdateAllBindingSources( this );
      }

    private void BCCButton_Click( object sender , RoutedEventArgs e )
      {
      XamlTools.BindingHelper.UpdateAllBindingSources( this );
      }

    /// <summary>
    /// Returns a new array of five names on each call.
    /// </summary>
    public string[ ] TextBoxControls( )
      {
      return( new string[ ] { "ToName" , "ToCompany" , "FaxNumber" , "BillingCode1" , "BillingCode2" } );
      }

    }
  }
