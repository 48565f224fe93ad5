using System;
using System.Collections.Generic;
using System.Messaging;

namespace Fax.Messaging.Queueing
{
    /// <summary>
    /// One MSMQ queue, read and written with an XML formatter; with a label only the messages carrying that label
    /// are listed.
    /// </summary>
    public class MsmqAccessor
    {
        private readonly string path;
        private readonly string label;

        public MsmqAccessor(string path, bool createIfNotExists, string label = null)
        {
            this.path = path;
            this.label = label;
            if (createIfNotExists && !System.Messaging.MessageQueue.Exists(path))
                System.Messaging.MessageQueue.Create(path).Dispose();
        }

        public string Path
        {
            get { return path; }
        }

        private System.Messaging.MessageQueue Open<T>()
        {
            var queue = new System.Messaging.MessageQueue(path) { Formatter = new XmlMessageFormatter(new[] { typeof(T) }) };
            queue.MessageReadPropertyFilter.SetAll();
            return queue;
        }

        public IEnumerable<MsmqMessageInfo<T>> Iterator<T>()
        {
            using (var queue = Open<T>())
            using (var enumerator = queue.GetMessageEnumerator2())
                while (enumerator.MoveNext())
                    if (label == null || enumerator.Current.Label == label)
                        yield return new MsmqMessageInfo<T>(enumerator.Current.Id, (T)enumerator.Current.Body);
        }

        public string Send<T>(T body, string messageLabel)
        {
            using (var queue = Open<T>())
            using (var message = new System.Messaging.Message(body) { Label = messageLabel ?? label ?? "", Recoverable = true })
            {
                queue.Send(message);
                return message.Id;
            }
        }

        /// <summary>
        /// The first message, or default when none comes within the timeout.
        /// </summary>
        public T Receive<T>(TimeSpan timeout)
        {
            using (var queue = Open<T>())
                return Timed(() => (T)queue.Receive(timeout).Body);
        }

        public T Dequeue<T>(string id, TimeSpan timeout)
        {
            using (var queue = Open<T>())
                return Timed(() => (T)queue.ReceiveById(id, timeout).Body);
        }

        public T Peek<T>(string id, TimeSpan timeout)
        {
            using (var queue = Open<T>())
                return Timed(() => (T)queue.PeekById(id, timeout).Body);
        }

        /// <summary>
        /// True when a message is in the queue within the timeout.
        /// </summary>
        public bool WaitForMessage(TimeSpan timeout)
        {
            using (var queue = Open<object>())
                return Timed(() => queue.Peek(timeout) != null);
        }

        public void Purge()
        {
            using (var queue = new System.Messaging.MessageQueue(path))
                queue.Purge();
        }

        public void Delete()
        {
            if (System.Messaging.MessageQueue.Exists(path))
                System.Messaging.MessageQueue.Delete(path);
        }

        private static T Timed<T>(Func<T> read)
        {
            try
            {
                return read();
            }
            catch (MessageQueueException e)
            {
                // A timeout, or a message taken by someone else meanwhile, leaves nothing to return.
                if (e.MessageQueueErrorCode == MessageQueueErrorCode.IOTimeout || e.MessageQueueErrorCode == MessageQueueErrorCode.MessageNotFound)
                    return default(T);
                throw;
            }
            catch (InvalidOperationException)
            {
                // ReceiveById and PeekById report a message that is not there this way.
                return default(T);
            }
        }
    }

    public class MsmqMessageInfo<T>
    {
        public MsmqMessageInfo(string id, T message)
        {
            Id = id;
            Message = message;
        }

        public string Id { get; private set; }
        public T Message { get; private set; }
    }
}
