/*
 * WCF contract that lists document folders, or gets one by id, for a principal, using types from
 * Fax.WebApi.Connector.
 */
using System.ServiceModel;
using Fax.WebApi.Connector;

namespace Grappler
{
    [ServiceContract]
    public interface IGrappleDocumentFolderService
    {
        [OperationContract]
        ResultSet<DocumentFolder> Get(GrappleApiPrincipal principal);

        [OperationContract]
        DocumentFolder GetSingle(GrappleApiPrincipal principal, string id);
    }
}
