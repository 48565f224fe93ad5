/*
 * Binds GrappleServiceClient to IGrapplePrinterService, passing hostName unchanged to its base.
 */
namespace Grappler
{
    public class GrapplePrinterServiceClient
        : GrappleServiceClient<IGrapplePrinterService>
    {
        public GrapplePrinterServiceClient( string hostName )
            : base( hostName )
        { }
    }
}
