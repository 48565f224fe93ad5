namespace Outlook2010AddIn
{
    using System;
    using System.Windows.Forms;
    using System.Windows.Forms.Integration;
    using Microsoft.Office.Tools.Outlook;
    using OutlookAddInControls;
    using OutlookAddInControls.Models;

    /// <summary>
    /// The send-fax form region, shown for items of the fax message class: the fax tabs (SizedTabs) over the item's
    /// FormRegionModel, which fills recipients, cover sheet, sending options, billing codes and library documents
    /// from the WelleTec server and keeps them in the item's user properties, which go out with the item on send.
    /// </summary>
    internal class FaxAddressingRegion : FormRegionBase
    {
        internal const string MessageClass = "IPM.Note.WelleTec.Adv";

        public FaxAddressingRegion(Microsoft.Office.Interop.Outlook.Inspector inspector)
            : base(inspector)
        {
            this.FormRegionShowing += this.FaxAddressingRegion_FormRegionShowing;
        }

        internal FormRegionModel Model { get; private set; }

        private void FaxAddressingRegion_FormRegionShowing(object sender, EventArgs e)
        {
            this.Model = new FormRegionModel(this.OutlookItem);
            this.Controls.Add(new ElementHost { Dock = DockStyle.Fill, Child = new SizedTabs { DataContext = this.Model } });
        }
    }
}
