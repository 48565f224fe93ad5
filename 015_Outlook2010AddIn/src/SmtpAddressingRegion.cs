namespace Outlook2010AddIn
{
    using System;
    using System.Windows.Forms;
    using System.Windows.Forms.Integration;
    using Microsoft.Office.Tools.Outlook;
    using OutlookAddInControls;
    using OutlookAddInControls.Models;

    /// <summary>
    /// The SMTP form region, shown for items of the SMTP message class: the recipient page (SmtpPage) over the item's
    /// SmtpRegionModel (fax recipients and billing codes of an e-mail sent through the WelleTec server).
    /// </summary>
    internal class SmtpAddressingRegion : FormRegionBase
    {
        internal const string MessageClass = "IPM.Note.WelleTec.Smtp";

        public SmtpAddressingRegion(Microsoft.Office.Interop.Outlook.Inspector inspector)
            : base(inspector)
        {
            this.FormRegionShowing += this.SmtpAddressingRegion_FormRegionShowing;
        }

        internal SmtpRegionModel Model { get; private set; }

        private void SmtpAddressingRegion_FormRegionShowing(object sender, EventArgs e)
        {
            this.Model = new SmtpRegionModel(this.OutlookItem);
            this.Controls.Add(new ElementHost { Dock = DockStyle.Fill, Child = new SmtpPage { DataContext = this.Model.SmtpAddressing } });
        }
    }
}
