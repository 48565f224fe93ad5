// Stand-in for office.dll, the Office shared primary interop assembly: the ribbon (Fluent UI) interfaces that the Outlook
// add-in (015) implements and calls, with the names and shapes of the real assembly (members the suite does not call are
// left out).
namespace Microsoft.Office.Core
{
    /// <summary>Implemented by an add-in that customizes the ribbon: Office asks it for the Ribbon XML of each ribbon id.</summary>
    public interface IRibbonExtensibility
    {
        string GetCustomUI(string RibbonID);
    }

    /// <summary>The loaded ribbon, handed to the onLoad callback of the Ribbon XML.</summary>
    public interface IRibbonUI
    {
        void InvalidateControl(string ControlID);
    }

    /// <summary>The control whose callback Office calls (a button's onAction).</summary>
    public interface IRibbonControl
    {
    }
}
