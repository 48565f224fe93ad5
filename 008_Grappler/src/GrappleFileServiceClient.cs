namespace Grappler
{
    /// <summary>
    /// Encapsulate a WCF channel for the GrappleFileService. This class disposes the underlying IClientChannel object after use.
    /// </summary>
    public class GrappleFileServiceClient
        : GrappleServiceClient<IGrappleFileService>
    {
        public GrappleFileServiceClient( string host )
            : base( host )
        { }
    }
}
