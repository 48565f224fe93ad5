namespace Outlook2010AddIn
{
    using System.Runtime.InteropServices;
    using System.Windows;
    using System.Windows.Controls.Primitives;
    using OutlookAddInControls;
    using OutlookAddInControls.Models;
    using Office = Microsoft.Office.Core;

    /// <summary>
    /// The add-in's ribbon (Ribbon XML): one group on the Home tab of Outlook's main window with a button for each window
    /// the add-in opens by itself: the fax status browser, the user's faxing preferences and the conversion options.
    /// Office calls the callbacks by the names the XML gives.
    /// </summary>
    [ComVisible(true)]
    public class FaxRibbon : Office.IRibbonExtensibility
    {
        private const string CustomUI =
            "<customUI xmlns=\"http://schemas.microsoft.com/office/2009/07/customui\" onLoad=\"Ribbon_Load\">" +
            "<ribbon><tabs><tab idMso=\"TabMail\"><group id=\"WelleTecFax\" label=\"WelleTec Fax\">" +
            "<button id=\"FaxStatus\" label=\"Fax Status\" size=\"large\" onAction=\"OnFaxStatus\" />" +
            "<button id=\"FaxingPreferences\" label=\"Faxing Preferences\" onAction=\"OnFaxingPreferences\" />" +
            "<button id=\"ConversionOptions\" label=\"Conversion Options\" onAction=\"OnConversionOptions\" />" +
            "</group></tab></tabs></ribbon></customUI>";

        private Office.IRibbonUI ribbon;

        /// <summary>The group belongs to the main (explorer) window; the inspectors' ribbons are left as they are.</summary>
        public string GetCustomUI(string ribbonID)
        {
            return ribbonID == "Microsoft.Outlook.Explorer" ? CustomUI : null;
        }

        public void Ribbon_Load(Office.IRibbonUI ribbonUI)
        {
            this.ribbon = ribbonUI;
        }

        /// <summary>Has Office redraw a control of the ribbon (raised through OutlookExplorer.InvalidateControl).</summary>
        internal void InvalidateControl(string controlId)
        {
            if (this.ribbon != null)
                this.ribbon.InvalidateControl(controlId);
        }

        /// <summary>The fax status browser; it creates its FaxStatusModel (server connection, folders, faxes) when it loads.</summary>
        public void OnFaxStatus(Office.IRibbonControl control)
        {
            new FaxStatusWindow().Show();
        }

        /// <summary>The user's faxing preferences; OK writes them to the registry.</summary>
        public void OnFaxingPreferences(Office.IRibbonControl control)
        {
            var model = new UserFaxingPreferencesModel();
            if (new UserFaxingPreferences { DataContext = model }.ShowDialog() == true)
                model.Write();
        }

        /// <summary>
        /// The conversion options control in a window of its own, which closes with a true result on the control's OK
        /// button (Cancel closes it as a cancel button does).
        /// </summary>
        public void OnConversionOptions(Office.IRibbonControl control)
        {
            var window = new Window { Title = "Conversion Options", Content = new ConversionOptions(), SizeToContent = SizeToContent.WidthAndHeight, ResizeMode = ResizeMode.NoResize };
            window.AddHandler(ButtonBase.ClickEvent, new RoutedEventHandler((sender, e) =>
            {
                if (((FrameworkElement)e.OriginalSource).Name == "OK")
                    window.DialogResult = true;
            }));
            window.ShowDialog();
        }
    }
}
