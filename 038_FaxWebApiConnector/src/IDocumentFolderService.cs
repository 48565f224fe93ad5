/*
 * Lists all document folders without paging, or reads one by id.
 */
namespace Fax.WebApi.Connector
{
    public interface IDocumentFolderService
    {
        ResultSet<DocumentFolder> Get();

        DocumentFolder GetSingle(string id);
    }
}
