/*
 * Binds GrappleServiceClient to IGrappleBillingCodeService, passing the host string unchanged to
 * its base.
 */
namespace Grappler
{
    public class GrappleBillingCodeServiceClient
        : GrappleServiceClient<IGrappleBillingCodeService>
    {
        public GrappleBillingCodeServiceClient( string host )
            : base( host )
        { }
    }
}
