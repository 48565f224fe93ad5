/*
 * Builds the purge tool's main form and reads the purge configuration that each option page
 * derives from its controls. Before any box is checked, a page yields nulls. Checking a box turns
 * its field on, while a field whose box stays unchecked comes back null or empty even if its
 * control holds a value. The WinForms collection keeps these tests from running in parallel with
 * other form tests.
 */
using System;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using DBPurge;
using DBPurger;
using WelleTec.Api.Common;
using Xunit;

namespace Fax.Suite.Tests.Purge
{
    /// <summary>
    /// The purge configuration each option page of DBPurge's main window builds: only what its boxes select.
    /// </summary>
    [Collection("WinForms")]
    public class PurgeOptionsTests
    {
        /// <summary>
        /// Looks the box up by name among the page's direct children; a wrong name makes the cast
        /// yield null and the assignment throw NullReferenceException.
        /// </summary>
        static void Check(Control page, string name) { ((CheckBox)page.Controls[name]).Checked = true; }

        [Fact]
        public void EachOptionPageSelectsWhatItsBoxesSay()
        {
            Sta.Run(() =>
            {
                    using (var form = new frmDBPurge())
                    {
                        FaxesOptions faxes = form.optionsDeletedFaxes;
                        PurgeConfigFaxes none = faxes.PurgeConfigFaxes;
                        Assert.Null(none.StartDate);
                        Assert.Null(none.EndDate);
                        Assert.Null(none.Users);
                        Check(faxes, "cbStartDate");
                        ((DateTimePicker)faxes.Controls["udtStartDate"]).Value = new DateTime(2024, 3, 5, 15, 45, 0);
                        Check(faxes, "cbUsers");
                        PurgeConfigFaxes some = faxes.PurgeConfigFaxes;
                        // Only the date part is kept; the 15:45 time of day is dropped.
                        Assert.Equal(new DateTime(2024, 3, 5), some.StartDate);
                        Assert.Null(some.EndDate);
                        // The users box checked with nobody selected gives an empty list, not
                        // null.
                        Assert.Empty(some.Users);

                        BillingCodesOptions billing = form.optionsBillingCodes;
                        billing.Controls["editBillCode1Filter"].Text = "A%";
                        billing.Controls["editBillCode2Filter"].Text = "B%";
                        Check(billing, "cbBillCode1Filter");
                        Assert.Equal("A%", billing.PurgeConfigBillCodes.BillCode1Filter);
                        // Filter 2 was typed in but its box was left unchecked, so it comes back
                        // as an empty string, not null.
                        Assert.Equal("", billing.PurgeConfigBillCodes.BillCode2Filter);

                        var requests = (CheckedListBox)form.optionsWorkRequests.Controls["lbType"];
                        // With no type checked yet, the mask is zero.
                        Assert.Equal((RFApi32.REQUESTS)0, form.optionsWorkRequests.BaseRequestType);
                        requests.SetItemChecked(1, true);
                        requests.SetItemChecked(2, true);
                        // The mask (matched as REQTYPE & mask) selects the two checked types and no other listed type.
                        uint mask = (uint)form.optionsWorkRequests.BaseRequestType;
                        Assert.Equal(new[] { "Deleting Files", "Printing Fax" },
                            requests.Items.Cast<WorkRequestType>().Where(t => ((uint)t.Request & mask) != 0).Select(t => t.Description));

                        var tables = (CheckedListBox)form.optionsOrphans.Controls["lbType"];
                        // The orphan list offers exactly two tables in this order, so index 1 is
                        // Notes.
                        Assert.Equal(new[] { "DocFiles", "Notes" }, tables.Items.Cast<object>().Select(o => o.ToString()));
                        tables.SetItemChecked(1, true);
                        // With only Notes checked, the result is the Notes flag alone.
                        Assert.Equal(PurgeConfigOrphans.Tables.Notes, form.optionsOrphans.PurgeConfigOrphans.PurgeTables);
                    }
            });
        }
    }
}
