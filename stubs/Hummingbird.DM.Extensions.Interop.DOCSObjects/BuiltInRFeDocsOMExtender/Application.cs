// Stand-in for the coclass interface Application of Hummingbird.DM.Extensions.Interop.DOCSObjects (the DM
// client's object model, vendor). It derives from IApplication, which RFeDocsOMExtender declares itself
// (021 src/Hummingbird), so RFeDocsOMExtender.csproj compiles this file (the DOCSObjects stand-in project can't
// see that interface). Same IID as IApplication, as coclass interfaces have.
using System.Runtime.InteropServices;

namespace Hummingbird.DM.Extensions.Interop.DOCSObjects
{
    [ComImport]
    [Guid("1CF0DE76-8CAE-11D1-82A2-0060083F9B01")]
    public interface Application : IApplication
    {
    }
}
