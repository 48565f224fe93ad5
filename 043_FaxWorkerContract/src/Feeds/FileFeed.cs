/*
 * Feeds a file-processing service one file at a time. Each call takes ownership of a queue
 * message, passes its string body to the service as the file path, and deletes the message whether
 * or not processing succeeded. The queue comes from criteria that are refetched at most about once
 * a minute. The feed acts as the service's messenger, so requests for extra time apply to the
 * message it currently holds. Folder errors are logged as critical, but the same text is not
 * logged again within a day.
 */
using System;
using System.Threading;
using Fax.Diagnostics;
using Fax.Localization;
using Fax.Messaging.Queueing;

namespace Fax.WorkerContract.Feeds
{
    public class FileFeed : IMessenger, IFeed
    {
        private readonly IFileFedService service;
        private readonly IFileFedServiceCriteriaFactory criteriaFactory;
        private readonly string description;
        /// <summary>
        /// Stays Guid.Empty, so every ownership, time update and delete uses the same owner id.
        /// </summary>
        private readonly Guid ownerId;

        private IFileFedServiceCriteria criteria;
        private DateTime? lastCriteriaUpdate;
        private Message fileMessage;
        private string mostRecentErrorMessage;
        private DateTime mostRecentErrorMessageTime;

        /// <summary>
        /// Criteria are refetched once they are older than this, so queue changes take effect
        /// within about a minute.
        /// </summary>
        private readonly TimeSpan updateCriteriaInterval = TimeSpan.FromSeconds(60);

        private static readonly Log log = new Log("FileFeed", "FileFeed diagnostics.");

        public FileFeed(
            IFileFedService service,
            IFileFedServiceCriteriaFactory criteriaFactory,
            string description)
        {
            this.service = service;
            this.criteriaFactory = criteriaFactory;
            this.description = description;

            ownerId = Guid.Empty;
        }

        public void RequestAdditionalTime(TimeSpan time)
        {
            // Only valid while TryProcessMessage runs, because fileMessage is cleared after each
            // file.
            if (fileMessage == null)
                throw new InvalidOperationException(
                    new LocalizedString(GetType(), "RequestAdditionalTimeMessageNull", "Cannot request additional time when no message is being processed."));

            criteria.Queue.UpdateAutoReleaseTime(fileMessage, ownerId, time);
        }

        public string Description
        {
            get { return description; }
        }

        public void Feed(CancellationToken cancellationToken)
        {
            if (TryGetMessage())
                TryProcessMessage();
        }

        private bool TryGetMessage()
        {
            try
            {
                // Determine if we need to update our criteria.
                if (
                    criteria == null || !lastCriteriaUpdate.HasValue ||
                    lastCriteriaUpdate + updateCriteriaInterval < DateTime.Now)
                {
                    criteria = criteriaFactory.GetCriteria();
                    lastCriteriaUpdate = DateTime.Now;
                }

                // Zero wait: this returns null at once when no file is waiting, so the feed ends
                // without processing.
                fileMessage = criteria.Queue.TakeOwnership(ownerId, service.InitialTimeEstimate, TimeSpan.Zero);
                return fileMessage != null;
            }
            catch (Exception e)
            {
                // criteria may still be null here if the first fetch failed; only a file-backed
                // queue supplies folder and user details for the log.
                var folderQueue = criteria == null ? null : criteria.Queue as FileMessageQueue;
                if (folderQueue == null)
                    LogErrorNoRepeat(new LocalizedString(GetType(), "FolderError.Unknown", "Problem accessing folder: {0}", e));
                else
                    LogErrorNoRepeat(new LocalizedString(GetType(), "FolderError.Known", "Problem accessing folder \"{0}\" as user \"{1}\": {2}", folderQueue.FolderPath, folderQueue.UserId, e));
                
                return false;
            }
        }

        private void TryProcessMessage()
        {
            try
            {
                service.ProcessFile(this, (string)fileMessage.Body);
            }
            catch (Exception e)
            {
                var folderQueue = criteria.Queue as FileMessageQueue;
                if (folderQueue == null)
                    log.Error(LogLevel.Normal, new LocalizedString(GetType(), "FileError.Unknown", "Problem processing file \"{0}\": {1}", fileMessage.Body, e));
                else
                    log.Error(LogLevel.Normal, new LocalizedString(GetType(), "FileError.Known", "Problem processing file \"{0}\" in folder \"{1}\" as user \"{2}\": {3}", fileMessage.Body, folderQueue.FolderPath, folderQueue.UserId, e));
            }
            finally
            {
                // Runs even after a failure, so a file that fails is dropped from the queue rather
                // than retried.
                criteria.Queue.Delete(ownerId, fileMessage);
                fileMessage = null;
            }
        }

        private void LogErrorNoRepeat(string message)
        {
            // Skips a message equal to the last one logged within 24 hours; a different message,
            // or a repeat older than 24 hours, is logged and restarts the window.
            if (message == mostRecentErrorMessage && DateTime.Now - mostRecentErrorMessageTime < TimeSpan.FromHours(24))
                return;

            mostRecentErrorMessage = message;
            mostRecentErrorMessageTime = DateTime.Now;
            log.Error(LogLevel.Critical, message);
        }
    }
}
