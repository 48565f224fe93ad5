/*
 * Declares enqueueing and dequeueing of receive activity records on a queue; dequeue can peek and
 * returns a string.
 */
namespace WelleTec.DocTransport
{
    public interface IDTReceive
    {
        void EnqueueActivity(ref DTQueue.QueueBase queueInfo, DTReceive.ActLogReceive actLogReceive);
        string DequeueActivity(DTQueue.QueueBase queueInfo, bool isAPeek, ref DTReceive.ActLogReceive actLogReceive);
    }
}
