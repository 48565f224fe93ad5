/*
 * Stores message attachments under a base folder for each message type and copies them in and out.
 * An attachment is either a single file or a folder of files, named after the message id plus the
 * extension of its attachment file name. CreateCopy stores one, Duplicate copies a stored one
 * elsewhere under a name that also carries the owned count, and Delete or DeleteAll remove them.
 * Whether a stored attachment is a folder is decided by checking the disk, so the same name can
 * resolve to either form.
 */
using System;
using System.IO;
using Fax.Applications;
using Fax.Configuration;
using Fax.IO;
using Fax.Messaging.Queueing;

namespace Fax.Messaging
{
    public class MessageAttachments : IMessageAttachments
    {
        /// <summary>
        /// Root for every stored attachment; all names built by GetName are joined to it.
        /// </summary>
        private readonly string baseFolder;

        public MessageAttachments(Type messageType, string baseFolderPath = null)
        {
            // With no path given, the root defaults to DataFolder\MessageService\<type name>, so
            // each message type gets its own folder.
            if (baseFolderPath == null)
            {
                var productInfoProvider = ApplicationServices.Get<IProductInfoProvider>();
                var dataFolder = productInfoProvider.Info.DataFolder;
                baseFolderPath = Path.Combine(dataFolder, "MessageService", messageType.Name);
            }
            baseFolder = baseFolderPath;
        }

        public void CreateCopy(string sourcePath, Message message)
        {
            if (Directory.Exists(sourcePath))
            {
                string destinationFolder = GetFolder(message);
                Directory.CreateDirectory(destinationFolder);
                TransferFiles(sourcePath, destinationFolder);
            }
            else if (File.Exists(sourcePath))
            {
                string destinationFile = GetFile(message);
                // Overwrites a stored file that already has the same name.
                File.Copy(sourcePath, destinationFile, true);
            }
            else
            {
                throw new InvalidOperationException(string.Format("Message attachment location does not exist: {0}", sourcePath));
            }
        }

        public string Duplicate(Message message, string attachmentFolder)
        {
            // The copy's name includes the owned count, while the source is looked up without it;
            // e.g. id "42", owned count 3 and "scan.pdf" give "42;3.pdf".
            var name = GetName(message, true);
            if (IsFolder(message))
            {
                var sourceFolder = GetFolder(message);
                attachmentFolder = Path.Combine(attachmentFolder, name);
                Directory.CreateDirectory(attachmentFolder);
                TransferFiles(sourceFolder, attachmentFolder);
                return attachmentFolder;
            }

            string sourceFile = GetFile(message);
            Directory.CreateDirectory(attachmentFolder);
            string file = Path.Combine(attachmentFolder, name);
            // No overwrite flag, so this throws if the destination file already exists.
            File.Copy(sourceFile, file);
            return file;
        }

        public void Delete(Type type, Message message)
        {
            // A message without an attachment file name has nothing stored, so nothing is deleted.
            if (message.AttachmentFileName != null)
            {
                if (IsFolder(message))
                {
                    DirectoryHelper.DeleteTree(GetFolder(message));
                }
                else
                {
                    File.Delete(GetFile(message));
                }
            }
        }

        public void DeleteAll()
        {
            DirectoryHelper.DeleteTree(baseFolder);
        }
        
        private string GetFile(Message message, bool includeOwnedCount = false)
        {
            string name = GetName(message, includeOwnedCount);
            return Path.Combine(baseFolder, name);
        }

        private string GetFolder(Message message, bool includeOwnedCount = false)
        {
            string name = GetName(message, includeOwnedCount);
            return Path.Combine(baseFolder, name);
        }

        private bool IsFolder(Message message)
        {
            var name = GetName(message, false);
            string folder = Path.Combine(baseFolder, name);
            return Directory.Exists(folder);
        }

        /// <summary>
        /// Path.GetExtension yields an empty string when AttachmentFileName has no extension, which
        /// leaves just the id (plus the count).
        /// </summary>
        private static string GetName(Message message, bool includeOwnedCount)
        {
            string name = message.MessageId;
            if (includeOwnedCount)
                name += ";" + message.OwnedCount;
            name += Path.GetExtension(message.AttachmentFileName);
            return name;
        }

        private static void TransferFiles(string sourceFolder, string destinationFolder)
        {
            // Copies only top-level files, since no recursive option is given, and File.Copy
            // throws if a target name already exists.
            var sourceFiles = Directory.EnumerateFiles(sourceFolder, "*");
            foreach (var sourceFile in sourceFiles)
            {
                var destinationFile = Path.Combine(destinationFolder, Path.GetFileName(sourceFile));
                File.Copy(sourceFile, destinationFile);
            }
        }
    }
}
