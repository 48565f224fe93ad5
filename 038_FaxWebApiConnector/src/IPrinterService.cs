/*
 * Lists printers for a user with paging, or reads one by id.
 */
namespace Fax.WebApi.Connector
{
    public interface IPrinterService
    {
        ResultSet<Printer> Get(string forUserId, Paging paging);

        Printer GetSingle(string id);
    }
}
