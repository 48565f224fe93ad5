/*
 * Binds GrappleServiceClient to IGrappleContactService, passing the host string unchanged to its
 * base.
 */
namespace Grappler
{
    public class GrappleContactServiceClient
        : GrappleServiceClient<IGrappleContactService>
    {
        public GrappleContactServiceClient( string host )
            : base( host )
        { }
    }
}
