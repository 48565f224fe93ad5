// Example for the Outlook add-in (015): plays Outlook's part here, where Outlook and the VSTO runtime can't be had.
// It creates the add-in over the stand-in Outlook (Microsoft.Office.Interop.Outlook.ApplicationClass), loads its ribbon
// and presses each button of it, raises its startup, opens a fax item with the fields of the fax form (the add-in wraps
// the inspector and shows the fax form region), saves and sends it, and prints the item's fax state.
using System;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;
using Microsoft.Office.Core;
using Microsoft.Office.Interop.Outlook;
using Outlook2010AddIn;

public static class Program
{
    static void Main()
    {
        var outlook = new ApplicationClass();
        var addIn = new ThisAddIn(outlook);
        PressRibbonButtons(addIn.OnRequestRibbon());
        try
        {
            addIn.OnStartup();
            Console.WriteLine("Add-in started.");
        }
        catch (System.Exception e)
        {
            Console.WriteLine("Add-in startup stopped: " + e.GetType().FullName + ": " + e.Message);
        }

        var mail = (MailItem)outlook.CreateItem(OlItemType.olMailItem);
        mail.MessageClass = "IPM.Note.WelleTec.Adv";
        mail.Subject = "Example fax";
        foreach (string name in ("RFState RFBI1 RFBI2 RFFaxServerName RFSendFCS RFFCSFile RFFromName RFPersonalVoiceNumber RFPersonalFaxNumber " +
            "RFGeneralFaxNumber RFFaxRes RFLibDocList RFPreviewFax RFSmartResume RFSecureSendID RFRecipientNotifyAddress RFSecureDocsEnabled " +
            "RFSDCreatePDF RFSDPDFPassword RFSDPDFPrint RFSDPDFChange RFSDPDFCopy RFSDPDFAnnotate RFSDPDFSaveAs RFSDUseCertifiedDelivery " +
            "RFDelaySend RFDelaySendTime RFFormOverlay RFUseFormOverlay RFPdfAttachType").Split(' '))
            mail.UserProperties.Add(name, OlUserPropertyType.olText).Value = "";
        mail.UserProperties["RFState"].Value = "RF_NEW";
        mail.UserProperties["RFSecureDocsEnabled"].Value = "1";
        mail.UserProperties["RFSDCreatePDF"].Value = "1";
        mail.UserProperties["RFSDPDFPassword"].Value = "secret";

        try
        {
            mail.Display();
        }
        catch (System.Exception e)
        {
            Console.WriteLine("Showing the fax form region failed: " + e.GetType().FullName + ": " + e.Message);
        }
        Console.WriteLine("Open inspectors: " + outlook.Inspectors.Count);

        mail.Save();
        Console.WriteLine("After save: RFState = " + mail.UserProperties["RFState"].Value);
        mail.Send();
        Console.WriteLine("After send: RFState = " + mail.UserProperties["RFState"].Value + ", RFSDPDFPassword = " + mail.UserProperties["RFSDPDFPassword"].Value);
        Console.WriteLine("Open inspectors: " + outlook.Inspectors.Count);
        addIn.OnShutdown();
    }

    /// <summary>
    /// As Office does with the main window's ribbon: asks for its Ribbon XML, calls its onLoad callback, then each
    /// button's onAction callback (by the name the XML gives).
    /// </summary>
    static void PressRibbonButtons(IRibbonExtensibility ribbon)
    {
        var customUI = XElement.Parse(ribbon.GetCustomUI("Microsoft.Outlook.Explorer"));
        ribbon.GetType().GetMethod((string)customUI.Attribute("onLoad")).Invoke(ribbon, new object[] { new RibbonUI() });
        foreach (var button in customUI.Descendants().Where(e => e.Name.LocalName == "button"))
        {
            var onAction = (string)button.Attribute("onAction");
            string result;
            try
            {
                ribbon.GetType().GetMethod(onAction).Invoke(ribbon, new object[] { new RibbonControl() });
                result = "window closed";
            }
            catch (System.Exception e)
            {
                var cause = e is TargetInvocationException ? e.InnerException : e;
                result = "stopped: " + cause.GetType().FullName + ": " + cause.Message;
            }
            Console.WriteLine("Ribbon button \"" + (string)button.Attribute("label") + "\" (" + onAction + "): " + result);
        }
    }

    class RibbonUI : IRibbonUI
    {
        public void InvalidateControl(string ControlID) { }
    }

    class RibbonControl : IRibbonControl
    {
    }
}
