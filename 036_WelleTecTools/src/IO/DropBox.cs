/*
 * Watches one folder for newly created files and queues their full paths for a consumer to take
 * one at a time. Start turns on the watcher and queues the files already present, and the watcher
 * thread then adds each new file through OnFileCreation. Every access to the queue goes through
 * one mutex, and each Enqueue sets the Trigger event and raises Enqueued. Dequeue returns null
 * once the queue is empty, so a consumer can wait on Trigger and then drain the queue.
 */
using System;
using System.Collections;
using System.IO;
using System.Threading;

namespace WelleTec.Tools.IO
{
    public class DropBox
    {
        #region Construction and Initialization

        public DropBox()
        {
            watcher = new FileSystemWatcher();
            files = new Queue();
            // Created unowned, this mutex guards the queue against the watcher's callback thread
            // and outside callers running at once.
            mutexFiles = new Mutex(false);
            eventAvailable = new AutoResetEvent(false);
        }

        public DropBox(string strPath, string strFileFilter, bool bSubDirs)
            : this()
        {
            // If the folder does not exist, create it.
            if (!Directory.Exists(strPath))
                Directory.CreateDirectory(strPath);

            watcher.Path = strPath;
            watcher.IncludeSubdirectories = bSubDirs;
            watcher.Filter = strFileFilter;
            // Only name notifications are requested and only Created is handled, so new files are
            // picked up but edits to existing files raise nothing here.
            watcher.NotifyFilter = NotifyFilters.FileName;
            watcher.Created += new FileSystemEventHandler(OnFileCreation);
        }

        #endregion

        #region Controls

        /// <summary>
        /// Events are enabled before the scan and the mutex is held until the scan ends, so a file
        /// created during the scan is not missed and cannot be enqueued ahead of the existing ones.
        /// Enqueue takes the same mutex again, and a Mutex lets its owning thread re-acquire it.
        /// </summary>
        public void Start()
        {
            // Collect existing files.
            mutexFiles.WaitOne();
            watcher.EnableRaisingEvents = true;
            DirectoryInfo dirinfo = new DirectoryInfo(watcher.Path);

            // GetFiles with a pattern searches the top folder only, so files already in subfolders
            // are not queued even when IncludeSubdirectories is true.
            foreach (FileInfo file in dirinfo.GetFiles(watcher.Filter))
            {
                Enqueue(file.FullName);
            }
            mutexFiles.ReleaseMutex();
        }

        public void Stop()
        {
            // Queued paths stay in place after Stop; only Clear empties them.
            watcher.EnableRaisingEvents = false;
        }

        #endregion

        #region File Retrieval

        public void Clear()
        {
            mutexFiles.WaitOne();
            files.Clear();
            mutexFiles.ReleaseMutex();
        }

        public int Count
        {
            get
            {
                mutexFiles.WaitOne();
                var count = this.files.Count;
                mutexFiles.ReleaseMutex();
                return count;
            }
        }

        public void Enqueue(string strFile)
        {
            
            mutexFiles.WaitOne();
            // if not already contained
            if (!files.Contains(strFile))
            {
                // Contains scans the whole queue, so a path already waiting is skipped rather than
                // queued twice.
                files.Enqueue(strFile);
            }

            mutexFiles.ReleaseMutex();
            // This runs after the mutex is released, and it runs even when the path was a
            // duplicate.
            OnEnqueued();
        }

        public event EventHandler Enqueued;
        protected virtual void OnEnqueued()
        {
            // An AutoResetEvent keeps at most one signal, so several enqueues before a wait wake
            // only one waiter, and that waiter may find several files queued.
            eventAvailable.Set();

            if (Enqueued != null)
                Enqueued(this, EventArgs.Empty);
        }

        public string Dequeue()
        {
            mutexFiles.WaitOne();
            string strFile = null;
            // Count takes the same mutex again, which the owning thread may do.
            if (Count > 0)
                strFile = (string)files.Dequeue();
            mutexFiles.ReleaseMutex();
            return strFile;
        }

        public AutoResetEvent Trigger
        {
            get
            {
                return this.eventAvailable;
            }
        }

        #endregion

        #region Events Handling

        protected void OnFileCreation(Object sender, FileSystemEventArgs e)
        {
            Enqueue(e.FullPath);
        }
        #endregion

        #region Member Variables

        protected FileSystemWatcher watcher;
        protected Queue files;
        protected Mutex mutexFiles;
        protected AutoResetEvent eventAvailable;
        #endregion
    }
}
