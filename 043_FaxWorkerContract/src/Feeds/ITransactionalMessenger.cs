/*
 * Messenger whose work on a message can be committed or rolled back.
 */
namespace Fax.WorkerContract.Feeds
{
    public interface ITransactionalMessenger : IMessenger
    {
        void Commit();
        void Rollback();
    }
}
