// Stand-in for Hummingbird.DM.Extensions.Interop.DECore (the DM client's core COM interop, vendor): the
// BC session coclass, only what RFeDocsOMExtender's RFWrapper uses. A plain object; the DM client is not here.
namespace Hummingbird.DM.Extensions.Interop.DECore
{
    public interface IBCSession
    {
    }

    public interface BCSession : IBCSession
    {
    }

    public class BCSessionClass : BCSession
    {
    }
}
