using System;
using System.Collections.Generic;
using System.Messaging;
using System.Runtime.InteropServices;
using System.Net;

namespace WelleTec.DocTransport
{
    /// <summary>
    /// handles the send status queue
    /// if the DTStatusStruct changes, all of this will need updating!!!!
    /// Do not modify this version if talking to a 7.2/7.3/7.4/7.5 WelleTec!!!!
    /// Implements interface IStatusInfo
    /// </summary>
    public class DTStatus : IStatusInfo
    {
        #region Queue Constants

        /// <summary>
        /// Remote hosts use Direct=OS by name or Direct=TCP by IP; a local host uses the plain path
        /// form.
        /// </summary>
        const string QueueStatusOsFormat = @"FormatName:Direct=OS:{0}\private$\Faxserver_SendStatus";
        const string QueueStatusTcpFormat = @"FormatName:Direct=TCP:{0}\private$\Faxserver_SendStatus";
        const string LocalQueueStatusFormat = @"{0}\private$\Faxserver_SendStatus";
        const string QueueRemoteStatusCheckFormat = @"{0}\private$\DocTransport_RemoteSendStatusCheck";
        const string QueueTempRemoteStatusFormat = @"{0}\private$\DocTransport_TempRemoteSendStatusCheck";
        const string QueueRemoteSendsOsFormat = @"FormatName:Direct=OS:{0}\private$\DocTransport_RemoteSends";
        const string QueueRemoteSendsTcpFormat = @"FormatName:Direct=TCP:{0}\private$\DocTransport_RemoteSends";
        const string LocalQueueRemoteSendsFormat = @"{0}\private$\DocTransport_RemoteSends";

        #endregion //Queue Constants
        /// <summary>
        /// Wrapper to return send status queue format
        /// </summary>
        /// <param name="queueInfo"></param>
        /// <returns></returns>
        internal static string GetSendStatusQueueFormat(DTQueue.QueueBase queueInfo)
        {
            // Host names that are neither local nor an IP keep the OS format, resolved by name.
            var queueFormat = DTStatus.QueueStatusOsFormat;

            IPAddress IPAddr;
            // Only "." or the exact machine name count as local; "localhost" or a local IP take
            // the remote formats.
            if (queueInfo.QueueServerName == "." || queueInfo.QueueServerName == Environment.MachineName)
            {
                queueFormat = DTStatus.LocalQueueStatusFormat;
            }
            else if (IPAddress.TryParse(queueInfo.QueueServerName, out IPAddr))
            {
                queueFormat = DTStatus.QueueStatusTcpFormat;
            }
            else
            {
                //Use DNS/NBT
            }
            return queueFormat;
        }

        /// <summary>
        /// Picks the remote-sends queue path the same way GetSendStatusQueueFormat does: the plain
        /// path for the local machine, Direct=TCP for an IP address, Direct=OS otherwise.
        /// </summary>
        internal static string GetRemoteSendsQueueFormat(DTQueue.QueueBase queueInfo)
        {
            var queueFormat = DTStatus.QueueRemoteSendsOsFormat;

            IPAddress IPAddr;
            if (queueInfo.QueueServerName == "." || queueInfo.QueueServerName == Environment.MachineName)
            {
                queueFormat = DTStatus.LocalQueueRemoteSendsFormat;
            }
            else if (IPAddress.TryParse(queueInfo.QueueServerName, out IPAddr))
            {
                queueFormat = DTStatus.QueueRemoteSendsTcpFormat;
            }
            else
            {
                //Use DNS/NBT
            }
            return queueFormat;
        }

        #region Local Send Status
        /// <summary>
        /// Enqueues status information
        /// </summary>
        /// <param name="queueInfo">queue info</param>
        /// <param name="checkXmit">check xmit result to queue</param>
        /// <param name="progress">current progress</param>
        public void EnqueueStatus(ref DTQueue.QueueBase queueInfo, ref DTStatus.ChkXmitResult checkXmit, int progress)
        {
            string messageHeader = "Queuing Status for " + checkXmit.Ale.FaxGUID + " @ " + DateTime.Now;
            // CurrentProgress is set on every call, so the queued status carries the current
            // progress.
            checkXmit.CurrentProgress = progress;
            // Progress 2 gets priority 1, progress 4 gets 2, progress 0, 1 and 3 get 3; any other
            // value keeps 1.
            short priority = 1;
            switch (progress)
            {
                case 2:
                    priority = 1;
                    break;
                case 4:
                    priority = 2;
                    break;
                case 0:
                    priority = 3;
                    break;
                case 1:
                    priority = 3;
                    break;
                case 3:
                    priority = 3;
                    break;
            }

            //enqueue the send status
            DTQueue.EnqueueItem<DTStatus.ChkXmitResult>(DTStatus.GetSendStatusQueueFormat(queueInfo), ref queueInfo, messageHeader, checkXmit, priority);
        }

        /// <summary>
        /// DTStatus.DequeueStatus
        /// </summary>
        /// <param name="queueInfo">queue info</param>
        /// <param name="secondsToWait">0 if no wait, otherwise wait that long</param>
        /// <param name="isAPeek">true to only peek at the message</param>
        /// <param name="checkXmit">ChkXmitResult to fill out</param>
        /// <returns></returns>
        public void DequeueStatus(DTQueue.QueueBase queueInfo, int secondsToWait, bool isAPeek, ref DTStatus.ChkXmitResult checkXmit)
        {
            DTQueue.DequeueItem<DTStatus.ChkXmitResult>(DTStatus.GetSendStatusQueueFormat(queueInfo), queueInfo, secondsToWait, isAPeek, ref checkXmit);
        }
        #endregion //Local Send Status

        #region Remote Send Status
        /// <summary>
        /// Enqueue an activity log entry so the remote sender can check on it.
        /// </summary>
        /// <param name="queueInfo"></param>
        /// <param name="activityLogEntry"></param>
        /// <param name="progress"></param>
        /// <param name="timeToExpireMessage"></param>
        public void EnqueueRemoteStatus(ref DTQueue.QueueBase queueInfo, DTSend.ActivityLogEntry activityLogEntry, int progress, int timeToExpireMessage)
        {
            // Progress 2 and 4 go to the temporary queue; all others go to the long-lived
            // status-check queue.
            var queueFormat = QueueRemoteStatusCheckFormat;

            // The remote-status formats have no FormatName prefix, so GetQueue receives a plain
            // path here, unlike the send-status queue.
            if (progress == 4 || progress == 2) { queueFormat = QueueTempRemoteStatusFormat; }

            using (var queue = DTQueue.GetQueue(queueFormat, ref queueInfo))
            {
                queue.Formatter = new XmlMessageFormatter(new Type[] { typeof(DTSend.ActivityLogEntry) });
                var messageHeader = "Queuing Status for " + activityLogEntry.FaxGUID + " @ " + DateTime.Now;
                var message = new Message(activityLogEntry)
                {
                    Label = messageHeader
                  ,
                    Recoverable = true
                  ,
                    CorrelationId = activityLogEntry.FaxGUID
                };
                if (progress == 4 || progress == 2)
                {
                    // Negative acknowledgements for expired temporary messages are sent to the
                    // status-check queue, so the entry survives there.
                    var adminQueue = message.AdministrationQueue = DTQueue.GetQueue(QueueRemoteStatusCheckFormat, ref queueInfo);
                    try
                    {
                        message.AcknowledgeType = AcknowledgeTypes.NotAcknowledgeReceive;
                        //tell the receiving machine to expire this message after x seconds.
                        if (timeToExpireMessage <= 0) { timeToExpireMessage = 30; }
                        message.TimeToBeReceived = TimeSpan.FromSeconds(timeToExpireMessage);
                    }
                    finally
                    {
                        // The queue object is disposed, but the message keeps its administration
                        // queue setting; only the handle is freed.
                        if (adminQueue != null) { ((IDisposable)adminQueue).Dispose(); }
                    }
                }
                // Recoverable stores the message on disk so it survives a queue-service restart.
                queue.Send(message, messageHeader);
            }
        }

        /// <summary>
        /// Dequeue activity log entry so we can update it.  This is the local site, checking on remote sends
        /// </summary>
        /// <param name="queueInfo"></param>
        /// <param name="secondsToWait"></param>
        /// <param name="isAPeek"></param>
        /// <param name="activityLogEntry"></param>
        public void DequeueRemoteStatus(DTQueue.QueueBase queueInfo, int secondsToWait, bool isAPeek, ref DTSend.ActivityLogEntry activityLogEntry)
        {
            // Reads only the long-lived status-check queue; entries with progress 2 or 4 are in
            // the temporary queue and need the by-correlation method.
            DTQueue.DequeueItem<DTSend.ActivityLogEntry>(QueueRemoteStatusCheckFormat, queueInfo, secondsToWait, isAPeek, ref activityLogEntry);
        }

        /// <summary>
        /// Dequeue specific name.  If you can find it, dequeue it and return the activity entry.
        /// </summary>
        /// <param name="queueInfo"></param>
        /// <param name="isAPeek"></param>
        /// <param name="progress"></param>
        /// <param name="faxGuid"></param>
        /// <param name="activityLogEntry"></param>
        public void DequeueRemoteStatusByCorrelation(DTQueue.QueueBase queueInfo, bool isAPeek, int progress, string faxGuid, ref DTSend.ActivityLogEntry activityLogEntry)
        {
            // Uses the same progress-to-queue choice as EnqueueRemoteStatus, so a lookup needs the
            // same progress value the entry was queued with.
            var queueFormat = QueueRemoteStatusCheckFormat;

            if (progress == 4 || progress == 2) { queueFormat = QueueTempRemoteStatusFormat; }

            using (var queue = DTQueue.GetQueue(queueFormat, ref queueInfo))
            {
                queue.Formatter = new XmlMessageFormatter(new Type[] { typeof(DTSend.ActivityLogEntry) });
                // The timeout is 1 ms; with no matching message the call throws
                // MessageQueueException instead of returning null.
                var message = isAPeek ? queue.PeekByCorrelationId(faxGuid, new TimeSpan(0, 0, 0, 0, 1)) : queue.ReceiveByCorrelationId(faxGuid, new TimeSpan(0, 0, 0, 0, 1));
                if (message != null)
                {
                    //then there was a message in the queue
                    activityLogEntry = (DTSend.ActivityLogEntry)message.Body;
                }
            }
        }
        #endregion //Remote Send Status

        #region Queue Remote Sends

        /// <summary>
        /// Enqueue a remote send to the destination
        /// </summary>
        /// <param name="queueInfo"></param>
        /// <param name="activityLogEntry"></param>
        public void EnqueueRemoteSend(ref DTQueue.QueueBase queueInfo, DTSend.ActivityLogEntry activityLogEntry)
        {
            string messageHeader = "Queuing RemoteSend for " + activityLogEntry.FaxGUID + " @ " + DateTime.Now;
            // The TimeToBeReceived of one day lets a remote send that is never picked up expire
            // instead of building up.
            using (var queue = DTQueue.GetQueue(GetRemoteSendsQueueFormat(queueInfo), ref queueInfo))
            {
                queue.Formatter = new XmlMessageFormatter(new Type[] { typeof(DTSend.ActivityLogEntry) });

                var message = new Message(activityLogEntry)
                {
                    Label = messageHeader,
                    Recoverable = true,
                    TimeToBeReceived = TimeSpan.FromDays(1), //make the messages expire if they are not dequeued
                    CorrelationId = activityLogEntry.FaxGUID
                };

                queue.Send(message, messageHeader);
            }
        }

        /// <summary>
        /// Sends the new entry first and then removes the old one by its Id, so a matching entry is
        /// never missing from the queue.
        /// </summary>
        public void ReplaceRemoteSend(ref DTQueue.QueueBase queueInfo, DTSend.ActivityLogEntry activityLogEntry)
        {
            string messageHeader = @"Queuing RemoteSend for " + activityLogEntry.FaxGUID + " @ " + DateTime.Now;
            using (var queue = DTQueue.GetQueue(GetRemoteSendsQueueFormat(queueInfo), ref queueInfo))
            {
                queue.Formatter = new XmlMessageFormatter(new Type[] { typeof(DTSend.ActivityLogEntry) });
                Message removeMessage = null;
                try
                {
                    // With no match this throws after the 1 ms timeout; the finally still sends
                    // the new entry, and the exception then leaves the method.
                    removeMessage = queue.PeekByCorrelationId(activityLogEntry.FaxGUID, new TimeSpan(0, 0, 0, 0, 1)); //peek without removing
                }
                finally
                {
                    var message = new Message(activityLogEntry)
                    {
                        Label = messageHeader
                      ,
                        Recoverable = true
                      ,
                        TimeToBeReceived = TimeSpan.FromDays(1) //make the messages expire if they are not dequeued
                      ,
                        CorrelationId = activityLogEntry.FaxGUID
                    };

                    queue.Send(message, messageHeader);

                    // Removal is by the message Id, not the correlation id, so the entry just sent
                    // is not removed.
                    if (removeMessage != null) { queue.ReceiveById(removeMessage.Id); }
                }
            }
        }

        /// <summary>
        /// Dequeue the specified remote send if possible.
        /// </summary>
        /// <param name="queueInfo"></param>
        /// <param name="isAPeek"></param>
        /// <param name="faxGuid"></param>
        /// <param name="activityLogEntry"></param>
        public void DequeueRemoteSendByCorrelation(DTQueue.QueueBase queueInfo, bool isAPeek, string faxGuid, ref DTSend.ActivityLogEntry activityLogEntry)
        {
            using (var queue = DTQueue.GetQueue(GetRemoteSendsQueueFormat(queueInfo), ref queueInfo))
            {
                queue.Formatter = new XmlMessageFormatter(new Type[] { typeof(DTSend.ActivityLogEntry) });
                // The 1 ms timeout makes this a single check; a missing message raises
                // MessageQueueException.
                var message = isAPeek ? queue.PeekByCorrelationId(faxGuid, new TimeSpan(0, 0, 0, 0, 1)) : queue.ReceiveByCorrelationId(faxGuid, new TimeSpan(0, 0, 0, 0, 1));
                if (message != null)
                {
                    activityLogEntry = (DTSend.ActivityLogEntry)message.Body;
                }
            }
        }
        #endregion //Queue Remote Sends

        /// <summary>
        /// Progress of a send as ChkXmitResult.CurrentProgress carries it; 0 means not started. Only
        /// the value callers use is named.
        /// </summary>
        public enum ChkXmitStatus
        {
            NotStarted = 0
        }

        /// <summary>
        /// Check transmission result
        /// WARNING Matches DCSTATUS - do not use in 7.3/7.4 apis!
        /// If this changes, then DTQUEUEAPI32.cpp(and .h) will
        /// need to be updated as it is marshaling based on structure position.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 2)]
        public struct ChkXmitResult
        {
            /// <summary>
            /// Sequential layout with Pack = 2 means unmanaged code reads the fields by position;
            /// reordering or resizing any field breaks that.
            /// </summary>
            public DTSend.ActivityLogEntry Ale;
            [MarshalAs(UnmanagedType.U2)]
            public ushort PagesInFront;            //Number of pages for send ahead of me unknown = WPARM_UNAVAIL
            [MarshalAs(UnmanagedType.I4)]
            public int WaitHint;                //Nominal number of seconds
            [MarshalAs(UnmanagedType.U4)]
            public uint Flags;                    //Diagnostic information
            [MarshalAs(UnmanagedType.U1)]
            public byte NotifyUser;                //Notification WPARam -- with code
            /// <summary>
            /// A fixed buffer of 512 characters; longer strings are cut short when marshaled.
            /// </summary>
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 512)]
            public string LCRAlertList;                //target of exception, as string
            public Filetime delaySendTime;
            [MarshalAs(UnmanagedType.I4)]
            public int CurrentProgress;
        }

        /// <summary>
        /// WARNING Matches DCSTATUS - do not use in 7.3/7.4 apis!
        /// If this changes, then DTQUEUEAPI32.cpp(and .h) will
        /// need to be updated as it is marshaling based on structure position.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 2)]
        public struct Filetime
        {
            /// <summary>
            /// The two halves make one 64-bit file time: (high &lt;&lt; 32) | low.
            /// </summary>
            [MarshalAs(UnmanagedType.U4)]
            public uint dwLowDateTime;
            [MarshalAs(UnmanagedType.U4)]
            public uint dwHighDateTime;
        }
    }
}
