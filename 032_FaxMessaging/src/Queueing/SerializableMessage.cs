/*
 * Converts a Message to and from a form XmlSerializer can write, for keeping it in a queue. The
 * constructor copies the envelope fields and stores the body as data-contract XML with its
 * assembly-qualified type name. ToMessage rebuilds a Message by deserializing that XML through
 * Body. Owner, ReleaseTime and DueTime are neither taken from the Message nor carried back into
 * it.
 */
using System;
using System.IO;
using System.Runtime.Serialization;
using System.Xml.Serialization;

namespace Fax.Messaging.Queueing
{
    /// <summary>
    /// A Message as it is stored in an MSMQ queue: the envelope fields, the body as data-contract XML with its type
    /// name, and the hold (owner, release time) or delay (due time) the queue keeps with it.
    /// </summary>
    public class SerializableMessage
    {
        /// <summary>
        /// XmlSerializer needs a public parameterless constructor to read the stored form back.
        /// </summary>
        public SerializableMessage()
        {
        }

        public SerializableMessage(Message message)
        {
            MessageId = message.MessageId;
            ExternalId = message.ExternalId;
            OwnedCount = message.OwnedCount;
            AttachmentFileName = message.AttachmentFileName;
            ResponseQueueId = message.ResponseQueueId;
            BodyType = message.Body.GetType().AssemblyQualifiedName;
            using (var writer = new StringWriter())
            {
                // The XmlWriter is disposed before writer.ToString() so that its buffered output
                // is flushed into the StringWriter; reading the string earlier could give
                // incomplete XML.
                using (var xml = System.Xml.XmlWriter.Create(writer))
                    new DataContractSerializer(message.Body.GetType()).WriteObject(xml, message.Body);
                BodyXml = writer.ToString();
            }
        }

        public string MessageId { get; set; }
        public string ExternalId { get; set; }
        public int OwnedCount { get; set; }
        public string AttachmentFileName { get; set; }
        public string ResponseQueueId { get; set; }
        public string BodyType { get; set; }
        public string BodyXml { get; set; }
        public Guid? Owner { get; set; }
        public DateTime ReleaseTime { get; set; }
        public DateTime DueTime { get; set; }

        [XmlIgnore]
        public object Body
        {
            // Deserializes BodyXml anew on every read, so each access returns a new object.
            // Type.GetType with true throws when BodyType cannot be loaded.
            get
            {
                using (var reader = System.Xml.XmlReader.Create(new StringReader(BodyXml)))
                    return new DataContractSerializer(Type.GetType(BodyType, true)).ReadObject(reader);
            }
        }

        public Message ToMessage()
        {
            return new Message(Body, MessageId)
            {
                ExternalId = ExternalId,
                OwnedCount = OwnedCount,
                AttachmentFileName = AttachmentFileName,
                ResponseQueueId = ResponseQueueId
            };
        }
    }
}
