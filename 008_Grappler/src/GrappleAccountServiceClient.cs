/*
 * Binds GrappleServiceClient to IGrappleAccountService, passing the host string unchanged to its
 * base.
 */
namespace Grappler
{
    public class GrappleAccountServiceClient
        : GrappleServiceClient<IGrappleAccountService>
    {
        public GrappleAccountServiceClient( string host )
            : base( host )
        { }
    }
}
