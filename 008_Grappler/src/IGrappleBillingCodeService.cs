/*
 * WCF contract for billing codes: a list paged by nullable skip and take, or one code by id.
 */
using System.ServiceModel;

namespace Grappler
{
    [ServiceContract]
    public interface IGrappleBillingCodeService
    {
        [OperationContract]
        GrappleResultSet<GrappleBillingCode> Get(int? skip, int? take);

        [OperationContract]
        GrappleBillingCode GetSingle(string id);
    }
}
