using System;
using System.Collections.Generic;

using Fax.Applications;
using Fax.Messaging.Queueing;
using WelleTec.Conversion.Scheduler;

namespace WelleTec.WorksrvNet
{
    /// <summary>
    /// .NET compliant class to expose network-entry mehods to the worksrv
    /// </summary>
    public class ISOConvert : IIsoConvert
    {
        private static readonly Dictionary<string, MessageQueue> queueCache;
        
        private readonly MessageQueue requestQueue;
        
        /// <summary>
        /// Static constructor meant to avoid repeating extra method calls
        /// within the class's constructor
        /// </summary>
        static ISOConvert()
        {
            queueCache = new Dictionary<string, MessageQueue>();

            // The factory is registered once per process, before any instance constructor runs and
            // looks it up.
            ApplicationServices.Register<IConversionQueueFactory>(new MsmqConversionQueueFactory(), null);
        }

        /// <summary>
        /// Default constructor opening the conversion request queue
        /// </summary>
        public ISOConvert()
        {
            var factory = ApplicationServices.Get<IConversionQueueFactory>(null);
            requestQueue = factory.Open("IsoConvRequest");
        }

        /// <summary>
        ///  Returns the queue that matches the given name
        /// </summary>
        private MessageQueue GetQueue(string queueName)
        {
            MessageQueue queue;
            lock (queueCache)
            {
                // Checked under the lock so that no read overlaps an Add, and two callers racing on
                // the same new name do not both create a queue, which would make Add throw on the
                // duplicate key.
                if (queueCache.TryGetValue(queueName, out queue))
                {
                    return queue;
                }

                var factory = ApplicationServices.Get<IConversionQueueFactory>(null);
                // Reply queues are created on first use and then reused for every later call with
                // that name.
                queue = factory.Create(queueName);

                queueCache.Add(queueName, queue);
            }

            return queue;
        }

        /// <summary>
        /// Adds the given ConversionRequest to the
        /// conversion request queue.
        /// </summary>
        public void EnqueueIceMessage(ConversionRequest request, string responseQueueId)
        {
            requestQueue.Enqueue(new Message(request)
            {
                ResponseQueueId = responseQueueId
            });
        }

        /// <summary>
        /// Retrieves the next ConversionResult from the
        /// conversion result queue.
        /// </summary>
        public ConversionResult DequeueIceMessage(TimeSpan maxWaitTime, string queueId)
        {
            Guid transactionId = Guid.NewGuid();

            var queue = GetQueue(queueId);
            // Claims the next result under a fresh transaction id for a 60 second hold, waiting at
            // most maxWaitTime; a null message means nothing arrived in time.
            var message = queue.TakeOwnership(transactionId, TimeSpan.FromSeconds(60), maxWaitTime);
            if (message == null)
            {
                return null;
            }
            // The result is removed only after it has been claimed, and with the same transaction
            // id.
            queue.Delete(transactionId, message);

            return (ConversionResult)message.Body;
        }
    }
}
