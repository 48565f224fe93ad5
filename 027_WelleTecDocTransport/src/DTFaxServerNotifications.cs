/*
 * Builds the MSMQ path for the single fax-server notification queue and moves AdmNotificationInfo
 * records through it. GetQueueFormat chooses a path template from the server name. Both transfer
 * methods pass that template and the caller's QueueBase to DTQueue, which opens the queue or, for
 * a local server, creates it.
 */
namespace WelleTec.DocTransport {
    using System;
    using System.Net;
    using System.Runtime.InteropServices;

    public class DtFaxServerNotifications : INotificationInfo {
        private const string QueueFormatOsForNotificationItems =
            "FormatName:Direct=OS:{0}\\private$\\Faxserver_Notification";

        private const string QueueFormatTcpForNotificationItems =
            "FormatName:Direct=TCP:{0}\\private$\\Faxserver_Notification";

        private const string LocalQueueFormatForNotificationItems =
            "{0}\\private$\\Faxserver_Notification";

        internal static string GetQueueFormat(DTQueue.QueueBase queueInfo) {
            var szFormat = QueueFormatOsForNotificationItems;
            if (queueInfo.QueueServerName == "." || queueInfo.QueueServerName == Environment.MachineName) {
                szFormat = LocalQueueFormatForNotificationItems;
            } else {
                IPAddress iIpAddress;
                if (IPAddress.TryParse(queueInfo.QueueServerName, out iIpAddress))
                    szFormat = QueueFormatTcpForNotificationItems;
            }
            return szFormat;
        }

        public void EnqueueFsNotification(ref DTQueue.QueueBase queueInfo, ref AdmNotificationInfo admNotify) {
            // The label carries the message text and the local time. The item is sent at priority
            // 1, which becomes Normal once DTQueue adds two.
            var szLabel = string.Format("Queuing Notification '{0}' @ {1}", admNotify.szMsg, DateTime.Now);
            DTQueue.EnqueueItem(GetQueueFormat(queueInfo), ref queueInfo, szLabel, admNotify, 1);
        }

        public void DequeueFsNotification(DTQueue.QueueBase queueInfo, ref AdmNotificationInfo admNotify) {
            DTQueue.DequeueItem(GetQueueFormat(queueInfo), queueInfo, 1, false, ref admNotify);
        }

        #region Nested type: AdmNotificationInfo

        [StructLayout(LayoutKind.Sequential, Pack = 2)]
        public struct AdmNotificationInfo {
            [MarshalAs(UnmanagedType.I4)] public int lEvent; // values in NDEVENT
            [MarshalAs(UnmanagedType.I4)] public int lID;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 22)] public string szUserID;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 140)] public string szMsg;
            [MarshalAs(UnmanagedType.U2)] public ushort usChannel;
        }

        #endregion

        #region Nested type: Filetime

        [StructLayout(LayoutKind.Sequential, Pack = 2)]
        public struct Filetime {
            [MarshalAs(UnmanagedType.U4)] public uint dwLowDateTime;
            [MarshalAs(UnmanagedType.U4)] public uint dwHighDateTime;
        }

        #endregion
    }
}
