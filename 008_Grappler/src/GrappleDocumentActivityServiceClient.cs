namespace Grappler
{
    /// <summary>
    /// Encapsulate a WCF channel for the GrappleDocumentActivityService. This class disposes the underlying IClientChannel object after use.
    /// </summary>
    public class GrappleDocumentActivityServiceClient
        : GrappleServiceClient<IGrappleDocumentActivityService>
    {
        public GrappleDocumentActivityServiceClient( string host )
            : base( host )
        { }
    }
}
