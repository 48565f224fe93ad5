/*
 * Holds a serializable message: an arbitrary body, an ID that is a new GUID unless supplied, and
 * routing data such as an external ID, owned count, attachment file name and response queue.
 * Equality, hashing and the operators look only at body and ID.
 */
using System;
using System.Runtime.Serialization;

namespace Fax.Messaging.Queueing
{
    [DataContract]
    public class Message
    {
        protected Message()
        {

        }

        /// <summary>
        /// The "N" format gives 32 hex digits without hyphens, so each message gets a fresh ID.
        /// </summary>
        public Message(object body) : this(body, Guid.NewGuid().ToString("N"))
        {
        }

        public Message(object body, string messageId)
        {
            Body = body;
            MessageId = messageId;
        }

        [DataMember]
        public object Body { get; protected set; }

        [DataMember]
        public string MessageId { get; protected set; }

        [DataMember]
        public string ExternalId { get; internal set; }

        [DataMember]
        public int OwnedCount { get; internal set; }

        [DataMember]
        public string AttachmentFileName { get; set; }

        [DataMember]
        public string ResponseQueueId { get; set; }

        public override bool Equals(object obj)
        {
            if (ReferenceEquals(null, obj))
            {
                return false;
            }

            if (ReferenceEquals(this, obj))
            {
                return true;
            }

            if (!(obj is Message))
            {
                return false;
            }

            return Equals((Message)obj);
        }

        public bool Equals(Message other)
        {
            if (ReferenceEquals(null, other))
            {
                return false;
            }

            if (ReferenceEquals(this, other))
            {
                return true;
            }

            // The static object.Equals treats two null bodies as equal, while the other message's
            // MessageId is dereferenced and must not be null.
            return Equals(other.Body, Body) && other.MessageId.Equals(MessageId);
        }

        public override int GetHashCode()
        {
            // A null body contributes 0, leaving just the ID's hash; multiplying by 397 spreads
            // the body hash before the XOR.
            return ((Body != null ? Body.GetHashCode() : 0)*397) ^ MessageId.GetHashCode();
        }

        public static bool operator ==(Message message1, Message message2)
        {
            if (ReferenceEquals(message1, message2))
            {
                return true;
            }

            // Reached only when the references differ, so a single null side means unequal.
            if (ReferenceEquals(message1, null) || ReferenceEquals(message2, null))
            {
                return false;
            }

            return message1.Equals(message2);
        }

        public static bool operator !=(Message message1, Message message2)
        {
            return !(message1 == message2);
        }

        public override string ToString()
        {
            if (Body == null)
            {
                // With no body, falls back to the default object text, the type name.
                return base.ToString();
            }

            return Body.ToString();
        }
    }
}
