// Stand-in for Hummingbird.DM.Extensions.Interop.VHELPER (the DM client's helper COM interop, vendor): the
// connector and browser coclasses and the browser callback interface, only the members RFeDocsOMExtender
// calls or implements. Plain objects that let the extension run; the DM client itself is not here.
using Hummingbird.DM.Extensions.Interop.DECore;

namespace Hummingbird.DM.Extensions.Interop.VHELPER
{
    public interface IBCBrowser
    {
        void ChangeMenuItem(string bstrVerbID, int lState);
        void BrowseObject(string bstrPath, short sFlags);
        int GetParentWindow();
        int GetBrowserInfo();
    }

    public interface IVBConnector
    {
        /// <summary>Connects the extension's sink to the DM application; returns the connection cookie.</summary>
        int Connect(object pApp, object pSink);
    }

    public class VBConnector : IVBConnector
    {
        public int Connect(object pApp, object pSink) { return 1; }
    }

    public interface VBBrowser
    {
        void ConnectToSession(IBCSession pSession, IBCBrowser pBrowser);
    }

    public class VBBrowserClass : VBBrowser
    {
        public void ConnectToSession(IBCSession pSession, IBCBrowser pBrowser) { }
    }
}
