/*
 * Carries received-fax records and their delivery responses over two local MSMQ queues, using
 * DTQueue's generic enqueue and dequeue. Records are sent at priority 1, with a label stamped with
 * the local time. When a record is read back, its BoardType is set to 8 if its transport message
 * starts with the P2P prefix. The nested structs fix a packed native layout for these records.
 */
namespace WelleTec.DocTransport {
    using System.Runtime.InteropServices;

    public class DTReceive : IDTReceive {
        /// <summary>
        /// Only {0} appears in these paths, so the caller's QueueName does not select the queue.
        /// GetQueue turns an empty or local server name into ".".
        /// </summary>
        private const string LocalQueueFormatForReceive = "{0}\\private$\\DocTransportReceive";
        private const string LocalQueueFormatForResponse = "{0}\\private$\\DocTransportReceiveResponse";

        public void EnqueueActivity(ref DTQueue.QueueBase queueInfo, ActLogReceive actLogReceive) {
            var label = "Queuing Receive @ " + System.DateTime.Now;
            DTQueue.EnqueueItem(LocalQueueFormatForReceive, ref queueInfo, label, actLogReceive, 1);
        }

        /// <summary>
        /// Waits up to one second for the next record, peeking at it or removing it, and returns
        /// its message id. The BoardType rewrite changes only the copy handed back, also on a peek,
        /// and needs MsgFromTransport to be non-null.
        /// </summary>
        public string DequeueActivity(DTQueue.QueueBase queueInfo, bool isAPeek, ref ActLogReceive actLogReceive) {
            var returnValue = DTQueue.DequeueItem(LocalQueueFormatForReceive, queueInfo, 1, isAPeek, ref actLogReceive);

            // Qualify non-fax receives.
            if (actLogReceive.MsgFromTransport.StartsWith("Received via P2P from")) {
                actLogReceive.BoardType = 8;
            }
            return returnValue;
        }

        public void EnqueueActivityResponse(ref DTQueue.QueueBase queueInfo, ActLogReceiveResponse actLogResponse) {
            var label = "Queuing Response @ " + System.DateTime.Now;
            DTQueue.EnqueueItem(LocalQueueFormatForResponse, ref queueInfo, label, actLogResponse, 1);
        }

        #region Nested type: ActLogReceive

        /// <summary>
        /// Field order, 2-byte packing and the SizeConst widths fix the native layout. AOCData must
        /// hold exactly three values when marshaled, and strings longer than SizeConst minus one
        /// characters are cut.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 2)]
        public struct ActLogReceive {
            [MarshalAs(UnmanagedType.I4)] public int OldID;

            [MarshalAs(UnmanagedType.U2)] public ushort EventType;
            [MarshalAs(UnmanagedType.I2)] public short Unit;
            [MarshalAs(UnmanagedType.I2)] public short NumPages;
            [MarshalAs(UnmanagedType.I2)] public short BadPages;
            public Sres CallResult;
            public Sres FaxResult;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 48)] public string RemoteFaxID;
            [MarshalAs(UnmanagedType.I2)] public short BoardType;
            [MarshalAs(UnmanagedType.I2)] public short FaxOrData;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 32)] public string PhoneNumber;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 128)] public string Filename;
            public Systemtime When;
            [MarshalAs(UnmanagedType.U2)] public ushort ElapsedTime;
            [MarshalAs(UnmanagedType.U2)] public ushort GoodPageCount;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 32)] public string TransportType;

            [MarshalAs(UnmanagedType.U4)] public uint TransportError;
            [MarshalAs(UnmanagedType.U2)] public ushort Flags;

            [MarshalAs(UnmanagedType.U2)] public ushort ISDNCauseValue;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 32)] public string ANI;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 3)] public uint[] AOCData;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 96)] public string MsgFromTransport;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 48)] public string ServerName;
            [MarshalAs(UnmanagedType.I4)] public int RemoteID;
            [MarshalAs(UnmanagedType.U4)] public uint AuditFlags;
            [MarshalAs(UnmanagedType.U4)] public uint AuditSubscriberID;
            [MarshalAs(UnmanagedType.U2)] public short Protocol;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 16)] public string CXMessageID;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 60)] public string AuditToName;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 60)] public string AuditToCompany;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 64)] public string FaxGUID;
            [MarshalAs(UnmanagedType.I8)] public long BigAuditSubscriberID;
        }

        #endregion

        #region Nested type: ActLogReceiveResponse

        /// <summary>
        /// Answer posted to the response queue by EnqueueActivityResponse. MessageId and Remarks
        /// are capped at 79 and 199 characters when marshaled.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 2)]
        public struct ActLogReceiveResponse {
            [MarshalAs(UnmanagedType.U1)] public bool DeliverySuccess;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 80)] public string MessageId;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 200)] public string Remarks;
        }

        #endregion

        #region Nested type: sres

        /// <summary>
        /// Pairs a status with a line status and is used for both CallResult and FaxResult.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 2)]
        public struct Sres {
            [MarshalAs(UnmanagedType.I2)] public short Status;
            [MarshalAs(UnmanagedType.I2)] public short LineStatus;
        }

        #endregion

        #region Nested type: systemtime

        /// <summary>
        /// Follows the Win32 SYSTEMTIME field order, with each field marshaled as 16 bits.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 2)]
        public struct Systemtime {
            [MarshalAs(UnmanagedType.U2)] public short Year;
            [MarshalAs(UnmanagedType.U2)] public short Month;
            [MarshalAs(UnmanagedType.U2)] public short DayOfWeek;
            [MarshalAs(UnmanagedType.U2)] public short Day;
            [MarshalAs(UnmanagedType.U2)] public short Hour;
            [MarshalAs(UnmanagedType.U2)] public short Minute;
            [MarshalAs(UnmanagedType.U2)] public short Second;
            [MarshalAs(UnmanagedType.U2)] public short Milliseconds;
        }

        #endregion
    }
}
