/*
 * Shows the fax status window. On load, and after each connection-settings dialog, it builds a
 * fresh FaxStatusModel, binds it as DataContext and loads the fax list only when the model's
 * connection reports connected. Tree selection changes are passed to the model, and a
 * double-clicked list row opens that fax's image. A load failure shows a message and closes the
 * window.
 */
using System;
using System.Windows;
using OutlookAddInControls.Models;
using Fax;

namespace OutlookAddInControls
  {
  /// <summary>
  /// Interaction logic for FaxStatusWindow.xaml
  /// </summary>
  public partial class FaxStatusWindow : Window
    {
    private FaxStatusModel model;

    public FaxStatusWindow( )
      {
      InitializeComponent( );
      // The fax viewers opened from the list are owned by this window.
      FaxModel.parentWindow = this;
      }

    private void ExitMenuClick( object sender, RoutedEventArgs e )
      {
      Close( );
      }

    private void ConfigureConnectionClick( object sender, RoutedEventArgs e )
      {
      SetRFConnection();
      }

    private void SetRFConnection()
      {
      ConfigureServerModel configServerModel = new ConfigureServerModel();
      ConfigureServer configureServer = new ConfigureServer( configServerModel );
      configureServer.DataContext = configServerModel;
      // ShowDialog returns true only when the dialog sets a true DialogResult; a false or null
      // result leaves the settings unwritten.
      bool? isClosed = configureServer.ShowDialog();

      // If the user clicked on finish, write the changes.
      if(isClosed != null && isClosed == true)
        {
        configServerModel.Write( );
        }
      // Runs whatever the dialog result, so the window rebinds to a new model built after any
      // written settings.
      SetDataContext( );
      }

    private void WindowLoaded( object sender, RoutedEventArgs e )
      {
      SetDataContext( );
      }

    private void SetDataContext()
      {
      try
        {
        // Each call replaces the model, dropping any selection or list held by the previous one.
        model = new FaxStatusModel();
        DataContext = model;
        
        if(model.Connection.IsConnected)
          {
          model.LoadFaxList( );
          }
        }
      catch( Exception )
        {
        MessageBox.Show( string.Format( new Fax.Localization.LocalizedString( GetType( ) , "FaxStatusLoadError" ,
          "Error loading faxes. {0}Please contact your WelleTec Administrator." ) , Environment.NewLine ) );
        Close( );
        }
      }

    private void TreeViewSelectedItemChanged( object sender, RoutedPropertyChangedEventArgs<object> e )
      {
      var item = e.NewValue as FolderTreeItemModel;
      if(item != null)
        {
        model.UpdateSelectedItem( item );
        }
      }

    private void ListViewItemMouseDoubleClick( object sender, System.Windows.Input.MouseButtonEventArgs e )
      {
      var item = ( System.Windows.Controls.ListViewItem )sender;
      var fax = ( FaxModel )item.Content;
      fax.ViewFaxImage( );
      }
    }
  }
