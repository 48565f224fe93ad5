/*
 * Reports work limits, reads WorkState snapshots by id one at a time or in bulk, and requests
 * cancellation.
 */
namespace Fax.WebApi.Connector
{
    public interface IWorkService
    {
        WorkServiceSettings GetSettings();

        WorkState<TResult>[] Get<TResult>(string[] ids);

        WorkState<TResult> TryGetSingle<TResult>(string workId);

        WorkState<TResult> TryRequestCancellation<TResult>(string workId);
    }
}
