/*
 * Declares enqueueing and timed dequeueing of VmNotify records on a queue, with an option to peek.
 */
namespace WelleTec.DocTransport
{
    public interface IVmNotifyInfo
    {
        void EnqueueVmNotify(ref DTQueue.QueueBase queueInfo, DTVmNotify.VmNotify vmNotify);
        void DequeueVmNotify(DTQueue.QueueBase queueInfo, int secondsToWait, bool isAPeek, ref DTVmNotify.VmNotify vmNotify);
    }
}
