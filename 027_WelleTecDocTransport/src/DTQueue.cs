// ReSharper disable InconsistentNaming

namespace WelleTec.DocTransport {
    using System;
    using System.IO;
    using System.Linq;
    using System.Messaging;
    using System.Runtime.InteropServices;
    using static WelleTec.Api.Common.RFApi32;
    using Tools;

    public class DTQueue {
        /// <summary>
        /// Bit in SendInfo.Flags that limits an item to the channels from its StartChannel to its
        /// EndChannel. When the bit is clear, any channel may take the item.
        /// </summary>
        private const uint SendinfoflagChannelRange = 0x10000;

        [DllImport("advapi32.dll", SetLastError = true, CharSet = CharSet.Auto)]
        private static extern bool LookupAccountSid(
            string lpSystemName,
            IntPtr Sid,
            System.Text.StringBuilder lpName,
            ref int cchName,
            System.Text.StringBuilder lpReferencedDomainName,
            ref int cchReferencedDomainName,
            out int peUse);

        [DllImport("advapi32.dll", SetLastError = true, CharSet = CharSet.Auto)]
        private static extern bool ConvertStringSidToSid(string sStringSid, out IntPtr pSid);

        /// <summary>
        /// Resolves a string SID to an account name in two calls. The first LookupAccountSid call,
        /// with null buffers, only returns the name and domain lengths, and the second fills
        /// buffers of those sizes. A SID string that fails to convert throws ApplicationException
        /// with the Win32 error code. With prependDomain the result is "domain\name".
        /// </summary>
        private static string GetNameFromSid(string sid, bool prependDomain) {
            IntPtr sidPtr;
            int peUse;
            var nameLength = 0;
            var domainLength = 0;

            if (!ConvertStringSidToSid(sid, out sidPtr))
                throw new ApplicationException(string.Format("ConvertStringSidToSid failed with error {0}",
                    Marshal.GetLastWin32Error()));

            LookupAccountSid(null, sidPtr, null, ref nameLength, null, ref domainLength, out peUse);
            var name = new System.Text.StringBuilder(nameLength);
            var domain = new System.Text.StringBuilder(domainLength);
            LookupAccountSid(null, sidPtr, name, ref nameLength, domain, ref domainLength, out peUse);
            Marshal.FreeHGlobal(sidPtr);
            return prependDomain ? string.Format("{0}\\{1}", domain, name) : name.ToString();
        }

        /// <summary>
        /// Builds the path with the server at {0} and QueueName at {1}; a server name that is empty
        /// or equals this machine's name becomes ".". A missing local queue is created, granted
        /// generic read and write for the group resolved from the SID, and set to send recoverable
        /// messages by default. A missing remote queue yields null, which callers must handle.
        /// queueInfo is passed by ref so that a RemoteScheduleFailed set in Exists reaches the
        /// caller.
        /// </summary>
        internal static MessageQueue GetQueue(string queueFormat, ref QueueBase queueInfo) {
            var szServerName = queueInfo.QueueServerName;
            if (string.CompareOrdinal(Environment.MachineName, szServerName) == 0 ||
                string.CompareOrdinal(szServerName, "") == 0) {
                szServerName = ".";
            }
            var szMsmqQueuePath = string.Format(queueFormat, szServerName, queueInfo.QueueName);

            MessageQueue mq;

            if (Exists(szServerName, szMsmqQueuePath, ref queueInfo.RemoteScheduleFailed)) {
                mq = new MessageQueue(szMsmqQueuePath);
            } else {
                if (szServerName != ".")
                    return null;

                mq = MessageQueue.Create(szMsmqQueuePath);
                var ace = new MessageQueueAccessControlEntry(new Trustee(GetNameFromSid("S-1-1-0", false), null,
                        TrusteeType.Group),
                    MessageQueueAccessRights.GenericRead | MessageQueueAccessRights.GenericWrite);
                mq.SetPermissions(ace);
                mq.DefaultPropertiesToSend.Recoverable = true;
            }
            return mq;
        }

        /// <summary>
        /// For "." this asks MSMQ directly. For a remote server it lists that machine's private
        /// queues and accepts any whose lowercased name ends with the path's last segment,
        /// backslash included, e.g. "\faxserver_notification". If the lookup throws, a remote
        /// server is flagged in remoteScheduleFailed and still reported as existing; a local
        /// failure reports false.
        /// </summary>
        internal static bool Exists(string server, string queue, ref bool remoteScheduleFailed) {
            try {
                if (server == ".") {
                    return MessageQueue.Exists(queue);
                }
                var queueToFind = queue.Substring(queue.LastIndexOf(Path.DirectorySeparatorChar))
                    .ToLower();
                return MessageQueue.GetPrivateQueuesByMachine(server).Any(messageQueue =>
                    messageQueue.QueueName.ToLower()
                        .EndsWith(queueToFind));
            } catch (Exception) {
                if (server != ".")
                    remoteScheduleFailed = true;
                return server != ".";
            }
        }

        /// <summary>
        /// Serialises item as XML by its runtime type, so item must not be null, and sends it as
        /// recoverable. Priority is offset by two onto MessagePriority, so 1 gives Normal (3).
        /// Returns the id MSMQ assigned on send.
        /// </summary>
        internal static string EnqueueItem<T>(string queueFormat, ref QueueBase queueInfo, string label, T item,
            short priority) {
            using (var q = GetQueue(queueFormat, ref queueInfo)) {
                q.Formatter = new XmlMessageFormatter(new[] {item.GetType()});
                var message = new Message(item) {
                    Label = label,
                    Recoverable = true,
                    Priority = (MessagePriority) (2 + priority)
                };
                q.Send(message, label);
                return message.Id;
            }
        }

        internal static string EnqueueItem<T>(string queueFormat, ref QueueBase queueInfo, string label, T item,
            short priority,
            string correlationId) {
            using (var q = GetQueue(queueFormat, ref queueInfo)) {
                q.Formatter = new XmlMessageFormatter(new[] {item.GetType()});
                var message = new Message(item) {
                    Label = label,
                    Recoverable = true,
                    CorrelationId = correlationId,
                    Priority = (MessagePriority) (2 + priority)
                };
                q.Send(message, label);
                return message.Id;
            }
        }

        /// <summary>
        /// If the message is not received within expirationTime, MSMQ posts a negative
        /// acknowledgement to the administration queue. That queue is opened with the same
        /// queueFormat as the main one, so expirationQueueInfo must differ in the fields the format
        /// uses in order to reach a separate queue.
        /// </summary>
        internal static string EnqueueItem<T>(string queueFormat, ref QueueBase queueInfo, string label, T item,
            short priority,
            string correlationId, ref QueueBase expirationQueueInfo, TimeSpan expirationTime) {
            using (var q = GetQueue(queueFormat, ref queueInfo)) {
                using (var qExpire = GetQueue(queueFormat, ref expirationQueueInfo)) {
                    q.Formatter = new XmlMessageFormatter(new[] {item.GetType()});
                    var message = new Message(item) {
                        Label = label,
                        Recoverable = true,
                        CorrelationId = correlationId,
                        Priority = (MessagePriority) (2 + priority),
                        AdministrationQueue = qExpire,
                        TimeToBeReceived = expirationTime,
                        AcknowledgeType = AcknowledgeTypes.NotAcknowledgeReceive
                    };
                    q.Send(message, label);
                    return message.Id;
                }
            }
        }

        /// <summary>
        /// Peeks or receives the next message, waiting up to secondsToWait; a timeout surfaces as a
        /// MessageQueueException. item must be non-null because its type sets the formatter. It is
        /// replaced with the body, and the message id is returned. queueInfo is a copy here, so a
        /// RemoteScheduleFailed set while opening stays local.
        /// </summary>
        internal static string DequeueItem<T>(string queueFormat, QueueBase queueInfo, int secondsToWait,
            bool isAPeek,
            ref T item) {
            using (var q = GetQueue(queueFormat, ref queueInfo)) {
                q.Formatter = new XmlMessageFormatter(new[] {item.GetType()});
                var timeOut = new TimeSpan(0, 0, secondsToWait);
                var message = isAPeek ? q.Peek(timeOut) : q.Receive(timeOut);

                if (message != null) {
                    item = (T) message.Body;
                    return message.Id;
                }
                return string.Empty;
            }
        }

        /// <summary>
        /// Waits only 1 ms, so the message with this id must already be queued. A peek leaves it in
        /// the queue and a receive removes it.
        /// </summary>
        internal static void DequeueItemById<T>(string queueFormat, QueueBase queueInfo, string msmqId, bool isAPeek,
            ref T item) {
            using (var q = GetQueue(queueFormat, ref queueInfo)) {
                q.Formatter = new XmlMessageFormatter(new[] {item.GetType()});
                var message = isAPeek
                    ? q.PeekById(msmqId, new TimeSpan(0, 0, 0, 0, 1))
                    : q.ReceiveById(msmqId, new TimeSpan(0, 0, 0, 0, 1));

                if (message != null) {
                    item = (T) message.Body;
                }
            }
        }

        /// <summary>
        /// These correlation-id overloads take no timeout, so they only see messages already
        /// present and do not wait.
        /// </summary>
        internal static void DequeueItemByCorrelationId<T>(string queueFormat, QueueBase queueInfo, string msmqId,
            bool isAPeek, ref T item) {
            using (var q = GetQueue(queueFormat, ref queueInfo)) {
                q.Formatter = new XmlMessageFormatter(new[] {item.GetType()});
                var message = isAPeek ? q.PeekByCorrelationId(msmqId) : q.ReceiveByCorrelationId(msmqId);

                if (message != null) {
                    item = (T) message.Body;
                }
            }
        }

        public void EmptyLocalQueues(QueueBase queueInfo) {
        }

        /// <summary>
        /// Creates any missing local queue the service uses. Every call runs against "." with an
        /// empty QueueName, so a format containing {1} gets an empty name. The last three paths
        /// have no placeholders.
        /// </summary>
        public static void MakeNeededQueues() {
            var queueInfo = new QueueBase {QueueServerName = ".", QueueName = ""};
            GetQueue(DTSend.GetSendFaxQueueFormat(queueInfo), ref queueInfo);
            GetQueue(DTSend.GetDeletedFaxQueueFormat(queueInfo), ref queueInfo);
            GetQueue(DTSend.GetSendCheckQueueFormat(queueInfo), ref queueInfo);
            GetQueue(DTStatus.GetSendStatusQueueFormat(queueInfo), ref queueInfo);
            GetQueue(DtFaxServerNotifications.GetQueueFormat(queueInfo), ref queueInfo);
            GetQueue(DTStatus.GetRemoteSendsQueueFormat(queueInfo), ref queueInfo);
            GetQueue(@".\private$\FaxServerEvent", ref queueInfo);
            GetQueue(@".\private$\FaxServerEventOwned", ref queueInfo);
            GetQueue(@".\private$\deferred", ref queueInfo);
        }

        /// <summary>
        /// Walks the local send queue without removing anything, adding 1 to QueueDepth and each
        /// SendInfo's Pages to QueuePageCount. Because it adds to the current values, the caller
        /// zeroes them first; e.g. messages of 2, 5 and 1 pages add 3 and 8. MoveNext stops after 1
        /// ms with no further message.
        /// </summary>
        public void GetLocalQueueDepth(ref QueueBase queueInfo) {
            using (var q = GetQueue("{0}\\private$\\DocTransport_LocalSend_{1}", ref queueInfo)) {
                q.Formatter = new XmlMessageFormatter(new[] {typeof (DTSend.SendInfo)});
                using (var messageEnumerator = q.GetMessageEnumerator2()) {
                    while (messageEnumerator.MoveNext(new TimeSpan(0, 0, 0, 0, 1))) {
                        var message = messageEnumerator.Current;
                        if (message != null) {
                            var sendInfo = (DTSend.SendInfo) message.Body;
                            queueInfo.QueueDepth++;
                            queueInfo.QueuePageCount += sendInfo.Pages;
                        }
                    }
                }
            }
        }

        public void GetAllLocalQueueCounts(ref QueueBase queueInfo) {
            using (var q = GetQueue("{0}\\private$\\DocTransport_LocalSend_{1}", ref queueInfo)) {
                q.Formatter = new XmlMessageFormatter(new[] {typeof (DTSend.SendInfo)});
                using (var messageEnumerator = q.GetMessageEnumerator2()) {
                    while (messageEnumerator.MoveNext(new TimeSpan(0, 0, 0, 0, 1))) {
                        var message = messageEnumerator.Current;
                        if (message != null) {
                            var sendInfo = (DTSend.SendInfo) message.Body;
                            queueInfo.QueueDepth++;
                            queueInfo.QueuePageCount += sendInfo.Pages;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Takes the first SendInfo whose PhoneNumber matches callGroupedPhoneNumber, ignoring
        /// case, and whose pages still fit the group. With 10 pages left, a 4-page item (10 - 4 = 6
        /// &gt;= 0) is taken and a 12-page item (-2) is skipped. The match is received by id
        /// through a second queue handle; if nothing matches, FileNotFoundException is thrown.
        /// </summary>
        public void DequeueSendInfoForCallGrouping(QueueBase queueInfo, ref DTSend.SendInfo sendInfo,
            string callGroupedPhoneNumber, long pagesLeftInCallGroup) {
            var foundIt = false;
            using (var q = GetQueue("{0}\\private$\\DocTransport_LocalSend_{1}", ref queueInfo)) {
                q.Formatter = new XmlMessageFormatter(new[] {typeof (DTSend.SendInfo)});
                using (var messageEnumerator = q.GetMessageEnumerator2()) {
                    while (messageEnumerator.MoveNext(new TimeSpan(0, 0, 0, 0, 100))) {
                        var message = messageEnumerator.Current;
                        if (message != null) {
                            var sendInfo1 = (DTSend.SendInfo) message.Body;
                            if (string.Compare(sendInfo1.PhoneNumber, callGroupedPhoneNumber,
                                StringComparison.InvariantCultureIgnoreCase) == 0) {
                                if ((pagesLeftInCallGroup - sendInfo1.Pages) >= 0) {
                                    DequeueItemById("{0}\\private$\\DocTransport_LocalSend_{1}", queueInfo, message.Id, false,
                                        ref sendInfo);
                                    foundIt = true;
                                    break;
                                }
                            }
                        }
                    }
                }
            }
            if (!foundIt)
                throw new FileNotFoundException();
        }

        /// <summary>
        /// Returns false when the send queue cannot be opened or no item fits. An unflagged item
        /// goes to any channel. A flagged item is taken only when ChannelQueue lies within
        /// StartChannel..EndChannel inclusive, e.g. channel 3 takes a 1-4 item but not a 5-8 one.
        /// The first match is received and true is returned.
        /// </summary>
        public static bool DequeueSendInfoForChannelSpecific(QueueBase queueInfo, ref DTSend.SendInfo sendInfo) {
            using (var q = GetQueue("{0}\\private$\\DocTransport_LocalSend_{1}", ref queueInfo)) {
                if (q == null)
                    return false;

                q.Formatter = new XmlMessageFormatter(new[] {typeof (DTSend.SendInfo)});
                using (var messageEnumerator = q.GetMessageEnumerator2()) {
                    while (messageEnumerator.MoveNext(new TimeSpan(0, 0, 0, 0, 100))) {
                        var message = messageEnumerator.Current;
                        if (message != null) {
                            var sendInfo1 = (DTSend.SendInfo) message.Body;

                            if ((sendInfo1.Flags & SendinfoflagChannelRange) == 0) {
                                try {
                                    DequeueItemById("{0}\\private$\\DocTransport_LocalSend_{1}", queueInfo, message.Id, false,
                                        ref sendInfo);
                                } catch (Exception) {
                                    continue;
                                }
                                return true;
                            }
                            if (queueInfo.ChannelQueue >= sendInfo1.StartChannel &&
                                queueInfo.ChannelQueue <= sendInfo1.EndChannel) {
                                try {
                                    DequeueItemById("{0}\\private$\\DocTransport_LocalSend_{1}", queueInfo, message.Id, false,
                                        ref sendInfo);
                                } catch (Exception) {
                                    continue;
                                }
                                return true;
                            }
                        }
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Removes the message carrying faxGuid as its correlation id, or only looks at it when
        /// isAPeek is set. The body is discarded, so only the message's presence matters.
        /// </summary>
        internal static void DequeueStringByCorrelationId(string faxQueueFormat, QueueBase queueInfo, string faxGuid,
            bool isAPeek) {
            using (var q = GetQueue(faxQueueFormat, ref queueInfo)) {
                q.Formatter = new XmlMessageFormatter(new[] {typeof (string)});
                if (isAPeek) {
                    q.PeekByCorrelationId(faxGuid);
                } else {
                    q.ReceiveByCorrelationId(faxGuid);
                }
            }
        }

        /// <summary>
        /// Sends a body-less marker keyed by faxGuid that MSMQ discards after 8 hours with no
        /// dead-letter copy. A negative priority, such as the default -1, keeps Message's default
        /// priority; 0 and above are offset by two.
        /// </summary>
        internal static void EnqueueStringWithCorrelationId(string faxQueueFormat, QueueBase queueInfo, string label,
            string faxGuid, short priority = -1) {
            using (var q = GetQueue(faxQueueFormat, ref queueInfo)) {
                q.Formatter = new XmlMessageFormatter(new[] {typeof (string)});
                var mm = new Message {
                    Label = label,
                    Recoverable = true,
                    CorrelationId = faxGuid,
                    AcknowledgeType = AcknowledgeTypes.None,
                    UseDeadLetterQueue = false,
                    TimeToBeReceived = TimeSpan.FromHours(8)
                };
                if (priority >= 0) {
                    mm.Priority = (MessagePriority) (2 + priority);
                }
                q.Send(mm, label);
            }
        }

        #region Nested type: QueueBase

        /// <summary>
        /// Field order, 2-byte packing and the SizeConst widths fix a native layout. A string
        /// longer than SizeConst minus one characters is cut when marshaled.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 2)]
        public struct QueueBase {
            /// <summary>
            /// Goes to {0} in GetQueue; "." or this machine's name means the local machine.
            /// </summary>
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 80)] public string QueueServerName;

            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 256)] public string QueueName;

            [MarshalAs(UnmanagedType.U4)] public uint QueuePageCount;

            [MarshalAs(UnmanagedType.U4)] public uint QueueDepth;

            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 256)] public string QueueDirectory;

            /// <summary>
            /// Channel number tested against a SendInfo's channel range.
            /// </summary>
            [MarshalAs(UnmanagedType.I2)] public short ChannelQueue;

            [MarshalAs(UnmanagedType.I2)] public short MaximumChannels;

            /// <summary>
            /// Set by Exists when listing a remote server's queues throws; it is marshaled as one
            /// byte.
            /// </summary>
            [MarshalAs(UnmanagedType.U1)] public bool RemoteScheduleFailed;
        }

        #endregion
    }
}
// ReSharper restore InconsistentNaming
