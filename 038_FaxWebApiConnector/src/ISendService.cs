/*
 * Lists and reads send jobs as core views; Submit takes a full job and returns a string.
 */
namespace Fax.WebApi.Connector
{
    public interface ISendService
    {
        ResultSet<ConnectorSendJobCore> Get(string forUserId, SendJobOrder order, Paging paging);

        ConnectorSendJobCore GetSingle(string id);

        string Submit(ConnectorSendJob job);
    }
}
