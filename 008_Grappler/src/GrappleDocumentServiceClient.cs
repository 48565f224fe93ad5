namespace Grappler
{
    /// <summary>
    /// Encapsulate a WCF channel for the GrappleDocumentService. This class disposes the underlying IClientChannel object after use.
    /// </summary>
    public class GrappleDocumentServiceClient
        : GrappleServiceClient<IGrappleDocumentService>
    {
        public GrappleDocumentServiceClient( string host )
            : base( host )
        { }
    }
}
