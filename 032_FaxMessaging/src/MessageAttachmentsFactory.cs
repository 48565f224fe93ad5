/*
 * Creates a new MessageAttachments on each call, passing both arguments through unchanged.
 */
using System;

namespace Fax.Messaging
{
    public class MessageAttachmentsFactory : IMessageAttachmentsFactory
    {
        public IMessageAttachments Create(Type messageType, string baseFolderPath = null)
        {
            return new MessageAttachments(messageType, baseFolderPath);
        }
    }
}
