namespace Outlook2010AddIn
{
    using System;
    using System.Collections.Generic;
    using Microsoft.Office.Tools.Outlook;
    using OutlookAddInControls.Models;
    using Office = Microsoft.Office.Core;
    using Outlook = Microsoft.Office.Interop.Outlook;

    /// <summary>
    /// The add-in Outlook starts. It gives Office its ribbon (FaxRibbon: fax status, faxing preferences, conversion
    /// options). At startup it wraps the explorer (forwarded faxes go out as notes) and every inspector that opens a fax
    /// or SMTP fax item (fax state on save and send), shows that item's form region, and hands Outlook to the fax viewer
    /// (for forwarding).
    /// </summary>
    public partial class ThisAddIn : OutlookAddInBase
    {
        private OutlookExplorer explorer;

        private readonly List<OutlookInspector> inspectors = new List<OutlookInspector>();

        private readonly FaxRibbon ribbon = new FaxRibbon();

        public ThisAddIn(Outlook.Application application) : base(application)
        {
            this.Startup += this.ThisAddIn_Startup;
            this.Shutdown += this.ThisAddIn_Shutdown;
        }

        private void ThisAddIn_Startup(object sender, EventArgs e)
        {
            Globals.ThisAddIn = this;
            this.explorer = new OutlookExplorer(this.Application.ActiveExplorer());
            this.explorer.InvalidateControl += (s, e) => this.ribbon.InvalidateControl(e.ControlId);
            this.Application.Inspectors.NewInspector += this.Inspectors_NewInspector;
            this.SetFaxViewerApplication();
        }

        protected override Office.IRibbonExtensibility CreateRibbonExtensibilityObject()
        {
            return this.ribbon;
        }

        /// <summary>The fax viewer (OutlookAddInControls, WPF) forwards faxes through this Outlook.</summary>
        private void SetFaxViewerApplication()
        {
            FaxViewerModel.CurrentOlApplication = this.Application;
        }

        private void ThisAddIn_Shutdown(object sender, EventArgs e)
        {
            this.Application.Inspectors.NewInspector -= this.Inspectors_NewInspector;
        }

        private void Inspectors_NewInspector(Outlook.Inspector inspector)
        {
            // Only fax and SMTP fax items carry the fax properties the wrapper marks on save and send.
            var mailItem = inspector.CurrentItem as Outlook.MailItem;
            if (mailItem == null || (mailItem.MessageClass != FaxAddressingRegion.MessageClass && mailItem.MessageClass != SmtpAddressingRegion.MessageClass))
                return;
            var wrapper = new OutlookInspector(inspector);
            this.inspectors.Add(wrapper);
            wrapper.Close += (s, e) => this.inspectors.Remove(wrapper);
            this.ShowFormRegion(inspector, mailItem.MessageClass);
        }

        /// <summary>
        /// Shows the form region of the item's message class, as Outlook does for the classes the regions are
        /// registered for.
        /// </summary>
        private void ShowFormRegion(Outlook.Inspector inspector, string messageClass)
        {
            FormRegionBase region;
            if (messageClass == FaxAddressingRegion.MessageClass)
                region = new FaxAddressingRegion(inspector);
            else
                region = new SmtpAddressingRegion(inspector);
            Globals.FormRegions.Add(region);
            region.OnFormRegionShowing();
        }
    }
}
