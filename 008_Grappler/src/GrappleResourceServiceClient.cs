/*
 * Binds GrappleServiceClient to IGrappleResourceService, passing the host string unchanged to its
 * base.
 */
namespace Grappler
{
    public class GrappleResourceServiceClient
        : GrappleServiceClient<IGrappleResourceService>
    {
        public GrappleResourceServiceClient( string host )
            : base( host )
        { }
    }
}
