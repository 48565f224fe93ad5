/*
 * Declares document operations: user-scoped listing with filter, search, sort and paging,
 * optionally with tags; page descriptions and page images with optional dpi and pixel size;
 * whole-document bytes as Tiff or Pdf; sending, cancelling and retrying by id; routing and
 * forwarding to users with an audit comment; printing; trash and folder handling; import from a
 * TempFile returning a string; and annotation. Delete's removeFiles defaults to false.
 */
using System.Collections.Generic;

namespace Fax.WebApi.Connector
{
    public interface IDocumentService
    {
        ResultSet<ConnectorDocument> Get(string forUserId, DocumentWhere where, Search search, DocumentOrder order, Paging paging, bool includeTags);

        ConnectorDocument GetSingle(string id, bool includeTags);

        ResultSet<DocumentPage> GetPages(string id, double? hdpi, double? vdpi, int? width, int? height, int? skip, int? take);

        DocumentPage GetPage(string id, int pageIndex, double? hdpi, double? vdpi, int? width, int? height);

        byte[] GetImage(string id, int pageIndex, PageLoadReason reason, double? hdpi, double? vdpi, int? width, int? height);

        byte[] GetAs(string id, PageLoadReason reason, DocumentFileFormat format);

        bool Delete(string id, bool? removeFiles = false);

        void SendNow(string id);

        void Cancel(string id);

        void Retry(string id, string faxNumber);

        void Route(string id, string userId, string auditComment);

        void Forward(string id, IEnumerable<string> userIds, string auditComment);

        void Print(string id, string printerId);

        void EmptyTrash();

        void Undelete(string id);

        string Import(ImportDocument document, TempFile image);

        void Annotate(DocumentAnnotations documentAnnotations);

        void EmptyFolder(string id);

        void ReleaseHold(string id);
    }
}
