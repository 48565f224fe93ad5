/*
 * Contracts for storing files beside queued messages: a factory, keyed by message type and an
 * optional base folder, yields a store that copies, duplicates and deletes attachments per
 * message.
 */
using System;
using Fax.Messaging.Queueing;

namespace Fax.Messaging
{
    /// <summary>
    /// Files or folders kept alongside queued messages.
    /// </summary>
    public interface IMessageAttachments
    {
        void CreateCopy(string sourcePath, Message message);
        string Duplicate(Message message, string attachmentFolder);
        void Delete(Type type, Message message);
        void DeleteAll();
    }

    public interface IMessageAttachmentsFactory
    {
        IMessageAttachments Create(Type messageType, string baseFolderPath = null);
    }
}
