/*
 * Lists billing codes for a user with paging, or reads one by id.
 */
namespace Fax.WebApi.Connector
{
    public interface IBillingCodesService
    {
        ResultSet<BillingCode> Get(string forUserId, Paging paging);

        BillingCode GetSingle(string id);
    }
}
