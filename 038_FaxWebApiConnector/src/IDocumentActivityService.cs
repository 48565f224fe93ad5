/*
 * Reads one document's activity entries with filter, search, sort and paging, or a single entry by
 * id.
 */
namespace Fax.WebApi.Connector
{
    public interface IDocumentActivityService
    {
        ResultSet<DocumentActivity> Get(string documentId, DocumentActivityWhere where, Search search, DocumentActivityOrder order, Paging paging);

        DocumentActivity GetSingle(string id);
    }

}
