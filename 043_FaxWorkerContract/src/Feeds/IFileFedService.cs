/*
 * Contract for services that process one file path per call.
 */
using System;

namespace Fax.WorkerContract.Feeds
{
    public interface IFileFedService
    {
        TimeSpan InitialTimeEstimate { get; }

        void ProcessFile(IMessenger messenger, string path);
    }
}
