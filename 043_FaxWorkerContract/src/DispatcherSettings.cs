/*
 * Holds the queue names and worker names of a dispatcher; both lists start empty, not null, so
 * callers can add to them without checks.
 */
using System.Collections.Generic;

namespace Fax.WorkerContract
{
    public class DispatcherSettings
    {
        public DispatcherSettings()
        {
            QueueNames = new List<string>();
            WorkerNames = new List<string>();
        }

        public List<string> QueueNames
        {
            get;
            set;
        }

        public List<string> WorkerNames
        {
            get;
            set;
        }
    }
}
