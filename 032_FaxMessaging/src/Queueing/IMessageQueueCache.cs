using System;

namespace Fax.Messaging.Queueing
{
    public interface IMessageQueueCache
    {
        MessageQueue Get(Type messageType, bool createIfNotExists);
        void Add(Type messageType, MessageQueue queue);
    }

    public interface IMessageQueueFactory
    {
        MessageQueue Open(Type messageType, bool createIfNotExists);
    }

    /// <summary>
    /// How a message endpoint takes a message: None removes it as it is taken; Acid holds it until it is deleted
    /// (done) or requeued (undone), or until its hold runs out.
    /// </summary>
    public enum TransactionMode
    {
        None,
        Acid
    }
}
