namespace Grappler
{
    /// <summary>
    /// Encapsulate a WCF channel for the GrappleDocumentFolderService. This class disposes the underlying IClientChannel object after use.
    /// </summary>
    public class GrappleDocumentFolderServiceClient
        : GrappleServiceClient<IGrappleDocumentFolderService>
    {
        public GrappleDocumentFolderServiceClient( string host )
            : base( host )
        { }
    }
}
