/*
 * Checks the Outlook add-in's views and ribbon without running WPF. The first test reads each
 * compiled page from the controls assembly's resources as text and looks for the names of the
 * members it should bind. The second test builds the add-in's ribbon. It checks that the ribbon
 * markup names a callback for each window and that the ribbon class has a method of that name.
 */
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Resources;
using System.Text;
using Microsoft.Office.Interop.Outlook;
using Outlook2010AddIn;
using Xunit;

namespace Fax.Suite.Tests.Outlook
{
    public class OutlookViewsTests
    {
        // The compiled pages (BAML in OutlookAddInControls.g.resources) bind the model members the views show and run;
        // WPF can't load them here, so the BAML is read as text.
        [Fact]
        public void ViewsBindTheirModels()
        {
            // Maps each page resource name to the member names that must appear in its BAML; a
            // dotted name such as CurrentPage.ImagePage is a binding path.
            var pages = new Dictionary<string, string[]>
            {
                { "sizedtabs.baml", new[] { "FaxAddressing", "AddToNameCommand", "AddBccNameCommand", "CompanyName", "SenderFromName", "IsFineModeChecked",
                    "LookupBillingCodesCommand", "LookupLibraryDocumentsCommand", "SaveAsDefaultsCommand", "SecureDocsOptionsCommand", "TwoWay" } },
                { "smtppage.baml", new[] { "AddToNameCommand", "AddCcNameCommand", "TwoWay" } },
                { "billingcodelookup.baml", new[] { "SearchBillingCodesCommand", "BillingCodes", "SelectedBillingCode", "BillInfo1" } },
                { "libdocs.baml", new[] { "LibraryDocs", "SelectedDocs", "AddCommand", "MoveUpCommand", "MoveDownCommand", "DelCommand" } },
                { "faxstatuswindow.baml", new[] { "FolderTree", "FaxList", "RefreshViewCommand", "ViewFaxCommand", "DeleteFaxCommand", "TransmissionTime" } },
                { "userfaxingpreferences.baml", new[] { "IsUseOutlookFaxAddrChecked", "IsRemoveBusinessFaxChecked", "IsAllowAreaCodeParenChecked" } },
                { "controls/faxviewer.baml", new[] { "ThumbsModel", "NextPageCommand", "ZoomIn", "ReleaseFax", "ForwardFax", "UserScaleX" } },
                { "controls/thumbview.baml", new[] { "PageViews", "SelectedItem", "ThumbScaleX" } },
                { "controls/pageview.baml", new[] { "CurrentPage.ImagePage", "CurrentPage.Annotations" } },
            };
            var baml = new Dictionary<string, string>();
            var assembly = Assembly.Load("OutlookAddInControls");
            using (var reader = new ResourceReader(assembly.GetManifestResourceStream("OutlookAddInControls.g.resources")))
                foreach (DictionaryEntry entry in reader)
                    using (var text = new StreamReader((Stream)entry.Value, Encoding.UTF8))
                        baml[((string)entry.Key).Replace("src/", "")] = text.ReadToEnd();

            foreach (var page in pages)
                foreach (var member in page.Value)
                    Assert.True(baml[page.Key].Contains(member), page.Key + " binds " + member);
        }

        // The add-in's ribbon has a button for each window it opens, and each button's callback is on the ribbon.
        [Fact]
        public void RibbonOpensTheThreeWindows()
        {
            // Builds the ribbon through the add-in's own entry point, using a new Outlook
            // application object.
            var ribbon = new ThisAddIn(new ApplicationClass()).OnRequestRibbon();
            // Only the markup of the explorer ribbon is checked.
            var customUI = ribbon.GetCustomUI("Microsoft.Outlook.Explorer");

            foreach (var callback in new[] { "OnFaxStatus", "OnFaxingPreferences", "OnConversionOptions" })
            {
                Assert.Contains("onAction=\"" + callback + "\"", customUI);
                // GetMethod without binding flags finds only public methods, so each callback must
                // be public on the ribbon's runtime type.
                Assert.NotNull(ribbon.GetType().GetMethod(callback));
            }
        }
    }
}
