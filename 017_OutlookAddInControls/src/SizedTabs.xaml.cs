/*
 * Code-behind for a tabbed fax addressing control. The To, CC and BCC buttons push every binding
 * in the addressing, cover sheet and sending options tabs back to its source, and separate
 * handlers refresh a single tab. Leaving the time or date field tells the sending options of the
 * FormRegionModel in DataContext to update. Typing in the fax address switches the message type
 * between fax number and email address.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using OutlookAddInControls.Models;
using Fax;
using XamlTools = Fax.XamlTools;

namespace OutlookAddInControls
  {
  /// <summary>
  /// Interaction logic for SizedTabs.xaml
  /// </summary>
  public partial class SizedTabs : UserControl
    {
    public SizedTabs( )
      {
      InitializeComponent( );
      }

    /// <summary>
    /// The View Model for this view.
    /// </summary>
    private Models.FaxAddressingModel Model
      {
      get
        {
        return DataContext as Models.FaxAddressingModel;
        }
      }

    private void ToButton_Click( object sender , RoutedEventArgs e )
      {
      UpdateTabBindings( );
      }

    private void CCButton_Click( object sender , RoutedEventArgs e )
      {
      UpdateTabBindings( );
      }

    private void BCCButton_Click( object sender , RoutedEventArgs e )
      {
      UpdateTabBindings( );
      }

    private void RefreshSendingOptions( object sender, System.Windows.RoutedEventArgs e )
      {
      XamlTools.BindingHelper.UpdateAllBindingSources( UserControl.SendingOptionsTab );
      }

    private void RefreshCoverSheet(  object sender, System.Windows.RoutedEventArgs e )
      {
      XamlTools.BindingHelper.UpdateAllBindingSources( UserControl.CoverSheetTab );
      }

    /// <summary>
    /// Pushes the three tabs in a fixed order: addressing, then cover sheet, then sending options.
    /// </summary>
    private void UpdateTabBindings()
      {
      XamlTools.BindingHelper.UpdateAllBindingSources( UserControl.FaxAddressingTab );
      XamlTools.BindingHelper.UpdateAllBindingSources( UserControl.CoverSheetTab );
      XamlTools.BindingHelper.UpdateAllBindingSources( UserControl.SendingOptionsTab ); 
      }

    /// <summary>
    /// Controls names that are in the tabs need to update themselves when
    /// add and cc buttons are pressed.
    /// </summary>
    /// <returns></returns>
    public string[ ] ControlsToUpdate()
      {
      // A fixed list of nine control names; a new array is returned on every call.
      return( new string[ ] { "BillingCode1", "BillingCode2" , "FromName", "FromFaxNumber", 
        "FromVoiceNumber", "FromCompanyFax", "RecipientFaxID", "RecipientNotifyAddress", "Form"} );
      }

    private void Time_LostFocus( object sender , RoutedEventArgs e )
      {
      // The direct cast requires DataContext to be a FormRegionModel; any other type throws here.
      var context = ( FormRegionModel )DataContext;
      context.SendingOptions.UpdateTime( );
      }

    private void Date_LostFocus( object sender , RoutedEventArgs e )
      {
      var context = ( FormRegionModel )DataContext;
      context.SendingOptions.UpdateDate( );
      }

    /// <summary>
    /// Typing 'a@b' selects Emailaddress. Deleting the '@' while Emailaddress is selected switches
    /// to Faxnumber. If any other type is selected, text without '@' leaves the selection
    /// unchanged.
    /// </summary>
    private void FaxAddress_TextChanged( object sender , System.Windows.Controls.TextChangedEventArgs e )
      {
      if( ( !FaxAddress.Text.Contains( "@" ) ) && ( MessageType.SelectedIndex == (int)Outlook2010Tools.MessageTypes.Emailaddress ) )
        MessageType.SelectedIndex = (int)Outlook2010Tools.MessageTypes.Faxnumber;
      else if( FaxAddress.Text.Contains( "@" ) )
        MessageType.SelectedIndex = (int)Outlook2010Tools.MessageTypes.Emailaddress;
      }
    }
  }
