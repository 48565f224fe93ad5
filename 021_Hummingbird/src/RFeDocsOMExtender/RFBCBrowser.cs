/*
 * Implements IBCBrowser with no behavior: the two void members do nothing and both int members
 * return 0.
 */
using Hummingbird.DM.Extensions.Interop.VHELPER;

namespace RFeDocsOMExtender
{
    internal class RFBCBrowser : IBCBrowser
    {
        public void ChangeMenuItem(string bstrVerbID, int lState)
        {
        }
        public void BrowseObject(string bstrPath, short sFlags)
        {
        }
        public int GetParentWindow()
        {
            return 0;
        }
        public int GetBrowserInfo()
        {
            return 0;
        }
    }
}
