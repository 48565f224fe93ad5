/*
 * Declares enqueueing and dequeueing of notification records on a queue; the dequeue fills the
 * record through ref.
 */
namespace WelleTec.DocTransport
{
    public interface INotificationInfo
    {
        void EnqueueFsNotification(ref DTQueue.QueueBase queueInfo, ref DtFaxServerNotifications.AdmNotificationInfo admNotify);
        void DequeueFsNotification(DTQueue.QueueBase queueInfo, ref DtFaxServerNotifications.AdmNotificationInfo admNotify);
    }
}
