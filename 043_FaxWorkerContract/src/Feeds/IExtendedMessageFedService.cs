/*
 * Contract for services that settle each single message themselves through the extended messenger.
 */
using System;
using System.Threading;

namespace Fax.WorkerContract.Feeds
{
    public interface IExtendedMessageFedService<in TMessage>
    {
        TimeSpan InitialTimeEstimate { get; }

        void ProcessMessage(IExtendedMessenger messenger, CancellationToken cancellationToken, TMessage message);
    }
}
