// Stand-in for ControlMenu of Hummingbird.DM.Extensions.Interop.DOCSObjects (the DM client's document menu,
// vendor): only the members RfMenu calls. GetMenu returns IBCEnumVerbs, which RFeDocsOMExtender declares itself
// (021 src/Hummingbird), so RFeDocsOMExtender.csproj compiles this file (the DOCSObjects stand-in project can't
// see that interface).
namespace Hummingbird.DM.Extensions.Interop.DOCSObjects
{
    public interface ControlMenu
    {
        /// <summary>The verbs now on the menu, indexed from 1.</summary>
        IBCEnumVerbs GetMenu();

        void AddVerb(string bstrVerbID, string bstrMenuText, string bstrMenuID, string bstrAfterVerbID, int lFlags);

        void ChangeState(string bstrVerbID, int lState);
    }
}
