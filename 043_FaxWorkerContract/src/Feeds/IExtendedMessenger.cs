/*
 * Messenger that lets a service settle its messages and check whether that has happened.
 */
namespace Fax.WorkerContract.Feeds
{
    public interface IExtendedMessenger : IMessenger
    {
        void Complete();
        bool Incomplete();

        bool IsFinished { get; }
    }
}
