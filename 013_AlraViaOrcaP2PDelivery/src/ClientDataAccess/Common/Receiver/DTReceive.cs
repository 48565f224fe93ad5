/*
 * Passes fax receive records to the fax server and reads back its answers through two private MSMQ
 * queues on this machine. DTReceive writes an ActLogReceive as XML to the receive queue and
 * returns the id MSMQ gave the message. DTReceiveResponse polls the response queue without waiting
 * and returns null while no answer is there. The structs are the message bodies, so their public
 * fields make up the XML layout both sides read.
 */
using System;
using System.Messaging;

namespace AlraVia.Orca.P2PDelivery.ClientDataAccess.Common.Receiver
{
    /// <summary>
    /// Puts a receive record on the fax server's DocTransport receive queue (the same private MSMQ queue and
    /// record layout WelleTec.DocTransport reads). Returns the queue message id.
    /// </summary>
    public class DTReceive : IDTReceive
    {
        /// <summary>
        /// The ".\private$\" form names a private queue on the local computer rather than a remote
        /// one.
        /// </summary>
        public const string ReceiveQueuePath = @".\private$\DocTransportReceive";

        public string EnqueueActivity(ref ActLogReceive myActivityLog)
        {
            // The formatter must list the body type so the struct is written as XML that the
            // reader can turn back into the same type.
            using (var queue = new MessageQueue(ReceiveQueuePath) { Formatter = new XmlMessageFormatter(new[] { typeof(ActLogReceive) }) })
            {
                // Recoverable makes MSMQ store the message on disk so it survives a restart of the
                // queue service; the label only carries the local send time.
                var message = new Message(myActivityLog) { Label = "Queuing Receive @ " + DateTime.Now, Recoverable = true };
                queue.Send(message);
                // Message.Id is filled in by Send, so it is read only after the send.
                return message.Id;
            }
        }

        /// <summary>
        /// XmlMessageFormatter writes these public fields by name, so renaming, retyping or
        /// removing one changes the XML the reader gets.
        /// </summary>
        public struct ActLogReceive
        {
            public int OldID;
            public ushort EventType;
            public short Unit;
            public short NumPages;
            public short BadPages;
            public Sres CallResult;
            public Sres FaxResult;
            public string RemoteFaxID;
            public short BoardType;
            public short FaxOrData;
            public string PhoneNumber;
            public string Filename;
            public Systemtime When;
            public ushort ElapsedTime;
            public ushort GoodPageCount;
            public string TransportType;
            public uint TransportError;
            public ushort Flags;
            public ushort ISDNCauseValue;
            public string ANI;
            public uint[] AOCData;
            public string MsgFromTransport;
            public string ServerName;
            public int RemoteID;
            public uint AuditFlags;
            public uint AuditSubscriberID;
            public short Protocol;
            public string CXMessageID;
            public string AuditToName;
            public string AuditToCompany;
        }

        public struct Sres
        {
            public short Status;
            public short LineStatus;
        }

        public struct Systemtime
        {
            public short Year;
            public short Month;
            public short DayOfWeek;
            public short Day;
            public short Hour;
            public short Minute;
            public short Second;
            public short Milliseconds;
        }
    }

    /// <summary>
    /// Reads the fax server's answers to receive records from the DocTransport receive-response queue.
    /// Returns null when no answer is waiting, else whether the delivery succeeded.
    /// </summary>
    public class DTReceiveResponse : IDTReceiveResponse
    {
        public const string ResponseQueuePath = @".\private$\DocTransportReceiveResponse";

        public bool? DequeueActivity(ref ActLogReceiveResponse myActivityLog)
        {
            using (var queue = new MessageQueue(ResponseQueuePath) { Formatter = new XmlMessageFormatter(new[] { typeof(ActLogReceiveResponse) }) })
            {
                try
                {
                    // With a zero timeout Receive removes and returns the first waiting message,
                    // or throws IOTimeout at once when the queue is empty.
                    myActivityLog = (ActLogReceiveResponse)queue.Receive(TimeSpan.Zero).Body;
                }
                catch (MessageQueueException ex) when (ex.MessageQueueErrorCode == MessageQueueErrorCode.IOTimeout)
                {
                    // myActivityLog is left as the caller passed it.
                    return null;
                }
                // The caller gets the whole answer through the ref argument; the return value is
                // just its success flag.
                return myActivityLog.DeliverySuccess;
            }
        }

        public struct ActLogReceiveResponse
        {
            public bool DeliverySuccess;
            public string MessageId;
            public string Remarks;
        }
    }
}
