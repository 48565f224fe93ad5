/*
 * Pages through a document's metadata as ItemDescriptor entries, optionally verbose.
 */
namespace Fax.WebApi.Connector
{
    public interface IDocumentMetadataService
    {
        ResultSet<ItemDescriptor> Get(string documentId, bool verbose, Paging paging);
    }
}
