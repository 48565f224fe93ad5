using System;

namespace Fax.WorkerContract.Feeds
{
    /// <summary>
    /// Messenger assigned to a specific feed and service.
    /// It allows to instruct a feed about feed instructions related to a message.
    /// </summary>
    public interface IMessenger
    {
        /// <summary>
        /// Requests additional time for a message.
        /// </summary>
        /// <param name="time">The time to add to the message.</param>
        void RequestAdditionalTime(TimeSpan time);
    }
}
