/*
 * Binds GrappleServiceClient to IGrappleLibraryDocumentService, passing the host string unchanged
 * to its base.
 */
namespace Grappler
{
    public class GrappleLibraryDocumentServiceClient
        : GrappleServiceClient<IGrappleLibraryDocumentService>
    {
        public GrappleLibraryDocumentServiceClient( string host )
            : base( host )
        { }
    }
}
