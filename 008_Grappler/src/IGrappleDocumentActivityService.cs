/*
 * WCF contract for document activity: a paged, ordered, text-searched list for an id, or one
 * entry, each taking a culture name.
 */
using System.ServiceModel;

namespace Grappler
{
    [ServiceContract]
    public interface IGrappleDocumentActivityService
    {
        [OperationContract]
        GrappleResultSet<GrappleDocumentActivity> Get(string id, int? skip, int? take, 
            GrappleDocumentActivityOrder order, string find, bool? detailed, string cultureName);

        [OperationContract]
        GrappleDocumentActivity GetSingle(string id, string cultureName);
    }
}
