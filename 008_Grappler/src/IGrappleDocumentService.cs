/*
 * Declares the WCF contract for documents: listing, single fetch with optional tags, page data and
 * images, file download, delete and undelete, emptying trash, printing, routing, forwarding,
 * import and release.
 */
using System.ServiceModel;

namespace Grappler
{
    /// <summary>
    /// Document operations; lists page with skip and take.
    /// </summary>
    [ServiceContract]
    public interface IGrappleDocumentService
    {
        [OperationContract]
        GrappleResultSet<GrappleDocument> Get(string forOwnerId, GrappleDocumentWhere grapplerWhere, int? skip,
                                              int? take, GrappleDocumentOrder toGrapplerDocumentOrder, string text);

        [OperationContract]
        GrappleDocument GetSingle(string id, bool includeTags);

        /// <summary>
        /// GetPages, GetPage and GetImage take the same nullable hdpi, vdpi, width and height
        /// arguments, so a page's data and its image can be asked for with matching values.
        /// </summary>
        [OperationContract]
        GrappleResultSet<GrappleDocumentPage> GetPages(string id, double? hdpi, double? vdpi, int? width, int? height,
            int? skip, int? take);

        [OperationContract]
        GrappleDocumentPage GetPage(string id, int pageIndex, double? hdpi, double? vdpi, int? width, int? height);

        [OperationContract]
        byte[] GetImage(string id, int pageIndex, double? hdpi, double? vdpi, int? width, int? height);

        /// <summary>
        /// Returns the whole file as one byte array, in the GrappleDocumentFileFormat given: Tiff
        /// or Pdf.
        /// </summary>
        [OperationContract]
        byte[] GetDocument(string id, GrappleDocumentFileFormat format);

        /// <summary>
        /// removeFiles is nullable, so a caller can pass null as well as true or false.
        /// </summary>
        [OperationContract]
        bool Delete(string id, bool? removeFiles);

        [OperationContract]
        void EmptyTrash(GrappleApiPrincipal grappleApiPrincipal);

        [OperationContract]
        void UnDelete(string id);

        [OperationContract]
        void Print(GrappleApiPrincipal grappleApiPrincipal, string id, string printerId);

        [OperationContract]
        void Route(GrappleApiPrincipal grappleApiPrincipal, string id, string userToRouteTo, string auditComment);

        [OperationContract]
        void Forward(GrappleApiPrincipal grappleApiPrincipal, string id, string userToForwardTo, string auditComment);

        [OperationContract]
        void ForwardToNewNumber(GrappleApiPrincipal grappleApiPrincipal, string id, string faxNumber);

        /// <summary>
        /// Takes a GalagaImportDocument and returns a string.
        /// </summary>
        [OperationContract]
        string Import(GalagaImportDocument document);
        
        [OperationContract]
        void Release(GrappleApiPrincipal grappleApiPrincipal, string id);
    }
}
