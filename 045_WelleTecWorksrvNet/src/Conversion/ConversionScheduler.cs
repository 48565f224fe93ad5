using System;
using Fax.Messaging.Queueing;

namespace WelleTec.Conversion.Scheduler
{
    // The IsoConv service's contract as ISOConvert uses it. The service (WelleTec.Conversion.Scheduler, which reads
    // "IsoConvRequest") is not in the checkout; only the members called here are written.

    /// <summary>
    /// Entry methods through which the worksrv asks for isolated conversions and collects their results.
    /// </summary>
    public interface IIsoConvert
    {
        void EnqueueIceMessage(ConversionRequest request, string responseQueueId);
        ConversionResult DequeueIceMessage(TimeSpan maxWaitTime, string queueId);
    }

    /// <summary>
    /// Opens an existing conversion queue or creates it when missing.
    /// </summary>
    public interface IConversionQueueFactory
    {
        MessageQueue Open(string queueName);
        MessageQueue Create(string queueName);
    }

    /// <summary>
    /// Conversion queues are MSMQ private queues on this machine.
    /// </summary>
    public class MsmqConversionQueueFactory : IConversionQueueFactory
    {
        public MessageQueue Open(string queueName)
        {
            return new MsmqMessageQueue(null, queueName, false);
        }

        public MessageQueue Create(string queueName)
        {
            return new MsmqMessageQueue(null, queueName, true);
        }
    }

    /// <summary>
    /// A conversion asked of the IsoConv service; its fields are the service's, which the checkout does not hold.
    /// </summary>
    public class ConversionRequest
    {
    }

    /// <summary>
    /// The IsoConv service's answer to a ConversionRequest.
    /// </summary>
    public class ConversionResult
    {
    }
}
