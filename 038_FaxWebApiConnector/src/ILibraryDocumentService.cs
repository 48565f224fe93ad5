/*
 * Lists library documents for a user with paging, or reads one by id.
 */
namespace Fax.WebApi.Connector
{
    public interface ILibraryDocumentService
    {
        ResultSet<LibraryDocument> Get(string forUserId, Paging paging);

        LibraryDocument GetSingle(string id);
    }
}
