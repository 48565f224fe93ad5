/*
 * Read-only queue over a folder of files, where taking a message means creating a lock file in a
 * Locks subfolder, named after the data file plus the owner Guid. A file becomes eligible once it
 * is at least MinimumFileAge old and unlocked, and files are served oldest first through a small
 * cache. A lock's last-write time holds its expiry, and expired locks are cleared during take and
 * count. Release and delete remove the owner's lock by renaming and then deleting it; delete also
 * removes the data file. File-system calls run inside BecomeNetworkUser, which impersonates the
 * configured user when one is given.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using Fax.Applications;
using Fax.Localization;
using Fax.Metrics.Performance;
using Fax.Security;

namespace Fax.Messaging.Queueing
{
    /// <summary>
    /// Provides a network file based messaging queue
    /// </summary>
    public class FileMessageQueue : MessageQueue
    {
        private readonly string folder;
        private readonly string fileMask;
        private readonly string userId;
        private readonly string userPassword;
        /// <summary>
        /// Candidate paths read in batches by GetNextFile; an entry can go stale if another
        /// consumer locks that file first.
        /// </summary>
        private readonly Queue<string> unownedFilesCache = new Queue<string>();

        private bool disposed;

        public FileMessageQueue(string folder, string fileMask, string userId = null, string userPassword = null)
            : base(CreateId(folder, fileMask, userId, userPassword))
        {
            this.folder = folder;
            this.fileMask = fileMask;
            this.userId = userId;
            this.userPassword = userPassword;

            // Files written less than two seconds ago are skipped by IsOldEnough.
            MinimumFileAge = TimeSpan.FromSeconds(2);
            MaximumCachedFiles = 10;

            // The lock folder must exist before lock files are created or enumerated.
            using (BecomeNetworkUser())
                Directory.CreateDirectory(LockFolder);
        }

        private static string CreateId(string folder, string fileMask, string userId, string userPassword)
        {
            // Builds the id that GetResponseQueue parses back, e.g. folder C:\In, mask *.tif, user
            // u and no password give "C:\In;*.tif;+u;". The '+' prefix lets an empty user name be
            // told apart from a missing one.
            return string.Format("{0};{1};{2};{3}",
                folder,
                fileMask,
                (userId != null) ? "+" + userId : "",
                (userPassword != null) ? "+" + userPassword : "");
        }

        public override MessageQueue GetResponseQueue(Message message)
        {
            if (message == null)
                throw new ArgumentNullException("message");

            if (string.IsNullOrEmpty(message.ResponseQueueId))
                throw new ArgumentException("Message.ResponseQueueId is empty.", "message");

            string[] values = message.ResponseQueueId.Split(';');
            if (values.Length != 4)
                throw new ArgumentOutOfRangeException("message", "Message.ResponseQueueId has wrong number of values.");
            string f = values[0];
            string fm = values[1];
            string r = values[2];
            string p = values[3];
            if (string.IsNullOrEmpty(f))
                throw new ArgumentOutOfRangeException("message", "Message.ResponseQueueId has invalid folder.");
            if (string.IsNullOrEmpty(fm))
                throw new ArgumentOutOfRangeException("message", "Message.ResponseQueueId has invalid fileMask.");
            // Strips the leading '+' written by CreateId; "+u" becomes "u", and an empty field
            // becomes null.
            r = (string.IsNullOrEmpty(r)) ? null : r.Substring(1);
            p = (string.IsNullOrEmpty(p)) ? null : p.Substring(1);

            return new FileMessageQueue(f, fm, r, p);
        }

        private enum RemoveResult
        {
            IgnoredUnowned = 0,
            IgnoredWrongOwner = 1,
            RemovedInTime = 2,
            RemovedTooLate = 3
        }

        private string QueueName
        {
            get { return Path.Combine(folder, fileMask); }
        }

        private string LockFolder
        {
            get { return Path.Combine(folder, "Locks"); }
        }

        public TimeSpan MinimumFileAge { get; set; }
        public int MaximumCachedFiles { get; set; }
        public string FolderPath { get { return folder; } }
        public string UserId
        {
            get { return userId ?? ""; }
        }

        protected override string OnEnqueue(Message message)
        {
            throw new NotSupportedException(
                new LocalizedString(
                    GetType(), "OnEnqueueNotSupported", "The queue {0} cannot be written to.", QueueName));
        }

        protected override string OnDeferredEnqueue(Message message, TimeSpan delay)
        {
            throw new NotSupportedException(
                new LocalizedString(
                    GetType(), "OnDeferredEnqueueNotSupported", "The queue {0} cannot be written to.", QueueName));
        }

        protected override Message OnTakeOwnership(Guid owner, TimeSpan autoReleaseTimeout)
        {
            using (BecomeNetworkUser())
            {
                // Frees at most one expired lock per take, which keeps the cleanup cost small on
                // each call.
                ReleaseTimedOutMessages(1);

                string file = GetNextFile();
                if (file != null)
                {
                    var lockFile = GetLockFileFor(file, owner);
                    try
                    {
                        // CreateNew throws IOException when the lock already exists, e.g. when
                        // another consumer took the cached file first; that case falls through to
                        // return null instead of trying the next file.
                        using (File.Open(lockFile, FileMode.CreateNew))
                        {
                        }
                        var message = new Message(file, lockFile);
                        // Sets the lock file's last-write time to the expiry moment that
                        // ReleaseTimedOutMessages compares against.
                        OnUpdateAutoReleaseTime(message, owner, autoReleaseTimeout);
                        return message;
                    }
                    catch (IOException)
                    {
                    }
                }

            }

            return null;
        }

        private IDisposable BecomeNetworkUser()
        {
            // A null result is accepted by the callers' using statements, so without a user id the
            // calls run as the current identity.
            return userId == null ? null : Impersonation.Impersonate(userId, userPassword);
        }

        private string GetNextFile()
        {
            if (unownedFilesCache.Count == 0)
            {
                // The cache is refilled only when it is empty, taking up to MaximumCachedFiles (10
                // by default) of the oldest eligible files.
                foreach (string file in GetUnownedFiles().Take(MaximumCachedFiles))
                    unownedFilesCache.Enqueue(file);
            }

            return unownedFilesCache.Count > 0 ? unownedFilesCache.Dequeue() : null;
        }

        private IEnumerable<string> GetUnownedFiles()
        {
            string[] masks = fileMask.Split(';');
            IEnumerable<string> files = new string[0];
            foreach (var mask in masks)
                files = files.Union(Directory.EnumerateFiles(folder, mask));
            return
                files
                    .Where(filePath => IsOldEnough(filePath) && !IsOwned(filePath))
                    .OrderBy(File.GetLastWriteTime);
        }

        private bool IsOldEnough(string fileName)
        {
            return DateTime.Now - File.GetLastWriteTime(fileName) >= MinimumFileAge;
        }

        private bool IsOwned(string fileName)
        {
            string lockFile = GetLockFileFor(fileName);

            string lockFileName = Path.GetFileName(lockFile);
            string lockFileFolder = Path.GetDirectoryName(lockFile);

            if (lockFileFolder == null || lockFileName == null)
                throw new ArgumentNullException("fileName");

            return Directory.EnumerateFiles(lockFileFolder, lockFileName).Any();
        }

        private string GetLockFileFor(string fileName, Guid owner)
        {
            return GetLockFileFor(fileName, owner.ToString());
        }

        private string GetLockFileFor(string fileName)
        {
            return GetLockFileFor(fileName, "*");
        }

        private static string GetLockFileFor(Message message)
        {
            return message.MessageId;
        }

        private static Guid GetOwnerOf(Message message)
        {
            string path = GetLockFileFor(message);
            string ext = Path.GetExtension(path);
            if (ext == null)
                throw new NullReferenceException();
            // The lock path ends in ".<owner Guid>", and dropping the dot from the extension
            // leaves the Guid; MessageId is used as the lock-file path.
            return new Guid(ext.Substring(1));
        }

        private string GetLockFileFor(string fileName, string owner)
        {
            // E.g. file "a.tif" with owner G gives Locks\a.tif.G.
            return Path.Combine(LockFolder, Path.GetFileName(fileName) + "." + owner);
        }

        protected override bool OnRelease(Guid owner, Message message)
        {
            RemoveResult result;
            using (BecomeNetworkUser())
                result = TryRemove(owner, message);
            // True only when this call removed the caller's own lock.
            return result == RemoveResult.RemovedInTime;
        }

        protected override bool OnDelete(Guid owner, Message message)
        {
            using (BecomeNetworkUser())
            {
                RemoveResult result = TryRemove(owner, message);
                var success = result == RemoveResult.RemovedInTime;
                // The data file (the body path) is removed only after the lock removal succeeded,
                // so a wrong owner or an already released lock leaves it in place.
                if (success)
                    File.Delete(message.Body.ToString());
                return success;
            }
        }

        private static RemoveResult TryRemove(Guid owner, Message message)
        {
            if (GetOwnerOf(message) != owner)
                return RemoveResult.IgnoredWrongOwner;
            return TryRemove(GetLockFileFor(message));
        }

        private static RemoveResult TryRemove(string lockFile)
        {
            // A missing lock file means the lock was already released or expired.
            if (!File.Exists(lockFile))
                return RemoveResult.IgnoredUnowned;
            string tempFile = lockFile + ".delete";
            try
            {
                // Renaming first means only one of several concurrent removers succeeds; the
                // others get an IOException and report RemovedTooLate.
                File.Move(lockFile, tempFile);
                File.Delete(tempFile);
                return RemoveResult.RemovedInTime;
            }
            catch (IOException)
            {
                return RemoveResult.RemovedTooLate;
            }
        }

        /// <summary>
        /// A lock's last-write time holds its expiry (not every file system lets a creation time
        /// be set), so any lock whose time has passed is deleted and its file becomes available
        /// again.
        /// </summary>
        internal void ReleaseTimedOutMessages(int maxToRelease)
        {
            using (ApplicationServices.Get<ProfilerProvider>().Record("ReleaseTimedOutMessages"))
            {
                IEnumerable<string> files = Directory.EnumerateFiles(LockFolder);
                IEnumerable<string> filesToRelease = files
                    .Where(fileName => File.GetLastWriteTime(fileName) <= DateTime.Now)
                    .Take(maxToRelease);
                foreach (string file in filesToRelease)
                    TryRemove(file);
            }
        }

        protected override bool OnWaitForNewMessage(TimeSpan timeout)
        {
            using (BecomeNetworkUser())
                if (GetNextFile() != null)
                    return true;

            // Polls by sleeping 25 ms, or for the whole timeout when that is shorter, and returns
            // true in either case.
            TimeSpan sleepTime = TimeSpan.FromMilliseconds(25);
            if (sleepTime > timeout)
                sleepTime = timeout;
            Thread.Sleep(sleepTime);
            return true;
        }

        protected override int GetCount()
        {
            int count;
            using (BecomeNetworkUser())
            {
                // Frees up to five expired locks first so that their files count as unowned.
                ReleaseTimedOutMessages(5);
                count = GetUnownedFiles().Count();
            }
            return count;
        }

        protected override void OnUpdateAutoReleaseTime(Message message, Guid owner, TimeSpan autoReleaseTimeout)
        {
            using (BecomeNetworkUser())
                File.SetLastWriteTime(GetLockFileFor(message), DateTime.Now + autoReleaseTimeout);
        }

        protected override void OnPurge()
        {
            using (BecomeNetworkUser())
            {
                // Deletes every queued file and lock, then recreates the lock folder that the
                // other methods need.
                Directory.Delete(folder, true);
                Directory.CreateDirectory(LockFolder);
            }
        }

        protected override bool OnEliminate(string externalId)
        {
            throw new NotSupportedException(
                new LocalizedString(
                    GetType(), "OnEliminateNotSupported", "The queue {0} cannot cancel messages.", QueueName));
        }

        protected override void OnUninstall()
        {
            base.OnUninstall();
            using (BecomeNetworkUser())
                Directory.Delete(folder, true);
        }

        protected override void Dispose(bool disposing)
        {
            // Repeated Dispose calls reach the base class only once.
            if (disposed)
                return;

            disposed = true;
            base.Dispose(disposing);
        }
    }
}
