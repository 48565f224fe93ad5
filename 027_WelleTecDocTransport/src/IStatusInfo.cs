/*
 * Declares queue operations for three record flows: transmit-check status, remote status and
 * remote sends. Most dequeue methods can peek instead of removing, and two of them wait a given
 * number of seconds.
 */
namespace WelleTec.DocTransport
{
    public interface IStatusInfo
    {
        void EnqueueStatus(ref DTQueue.QueueBase queueInfo, ref DTStatus.ChkXmitResult checkXmit, int progress);
        void DequeueStatus(DTQueue.QueueBase queueInfo, int secondsToWait, bool isAPeek, ref DTStatus.ChkXmitResult checkXmit);

        void EnqueueRemoteStatus(ref DTQueue.QueueBase queueInfo, DTSend.ActivityLogEntry activityLogEntry, int progress, int timeToExpireMessage);
        void DequeueRemoteStatus(DTQueue.QueueBase queueInfo, int secondsToWait, bool isAPeek, ref DTSend.ActivityLogEntry activityLogEntry);
        /// <summary>
        /// The correlation variants take a fax GUID alongside the peek flag, and this one also
        /// takes a progress value.
        /// </summary>
        void DequeueRemoteStatusByCorrelation(DTQueue.QueueBase queueInfo, bool isAPeek, int progress, string faxGuid, ref DTSend.ActivityLogEntry activityLogEntry);

        void EnqueueRemoteSend(ref DTQueue.QueueBase queueInfo, DTSend.ActivityLogEntry activityLogEntry);
        void DequeueRemoteSendByCorrelation(DTQueue.QueueBase queueInfo, bool isAPeek, string faxGuid, ref DTSend.ActivityLogEntry activityLogEntry);

    }
}
