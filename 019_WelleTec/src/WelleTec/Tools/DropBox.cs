/*
 * Collects file paths from a watched directory into a mutex-guarded queue that consumers drain
 * with Dequeue. Start enables the FileSystemWatcher and enqueues files already present, and each
 * file created later arrives through OnFileCreation. Enqueue skips paths already queued, raises
 * Enqueued and sets the Trigger auto-reset event, so a waiting consumer can wake and call Dequeue,
 * which returns null when the queue is empty.
 */
using System;
using System.Collections;
using System.IO;
using System.Threading;
namespace WelleTec.Tools {
    public class DropBox {
        // The actual watcher
        protected FileSystemWatcher watcher;
        // the Files list
        protected Queue files;
		protected Mutex mutexFiles;
        protected AutoResetEvent eventAvailable;

        // ctor
		public DropBox() {
			watcher		= new FileSystemWatcher();
			files		= new Queue();
			mutexFiles	= new Mutex(false);
            eventAvailable = new AutoResetEvent(false);
		}
        public DropBox(string strPath, string strFileFilter, bool bSubDirs) : this() {
            // The directory is created first because assigning a nonexistent directory to the
            // watcher's Path throws.
            if ( !Directory.Exists(strPath) ) Directory.CreateDirectory(strPath);
			watcher.Path					= strPath;
			watcher.IncludeSubdirectories	= bSubDirs;
			watcher.Filter					= strFileFilter;
			// Only file-name changes are watched, and only Created is handled, so renames and
			// deletions never reach the queue.
			watcher.NotifyFilter			= NotifyFilters.FileName ;
			watcher.Created					+= new FileSystemEventHandler(OnFileCreation);
        }
        public void Start() {
            // start viewing the Drop-Box directory
			this.mutexFiles.WaitOne();
			// Watching begins before existing files are listed so a file created during the scan
			// is still caught; a path seen both ways is queued once because Enqueue checks
			// Contains.
			this.watcher.EnableRaisingEvents = true;
			DirectoryInfo directory = new DirectoryInfo(this.watcher.Path);
			foreach(FileInfo file in directory.GetFiles(this.watcher.Filter)) {
				this.Enqueue(file.FullName);
			}		
			this.mutexFiles.ReleaseMutex();
        }
        public void Stop() {
            this.watcher.EnableRaisingEvents = false;
        }
        public void Clear() {
            this.mutexFiles.WaitOne();
            this.files.Clear();
			this.mutexFiles.ReleaseMutex();
        }
		public int Count {
			get {
                this.mutexFiles.WaitOne();
				int result = this.files.Count;
                this.mutexFiles.ReleaseMutex();
                return result;
			}
		}
		public void Enqueue(string strFile) {
            this.mutexFiles.WaitOne();
            if ( !this.files.Contains(strFile) ) this.files.Enqueue(strFile);
            this.mutexFiles.ReleaseMutex();
            // Runs after the lock is released and whether or not the path was new, so Trigger and
            // Enqueued fire even for duplicates.
            OnEnqueued();
		}
        public event EventHandler Enqueued;
        protected virtual void OnEnqueued() {
            eventAvailable.Set();
            EventHandler ct = Enqueued;
            if ( ct != null ) ct(this, EventArgs.Empty);
        }
        public string Dequeue() {
            this.mutexFiles.WaitOne();
            string result = null;
            // Count takes the same mutex again; a Mutex can be reacquired by the thread that owns
            // it, so this nested wait does not block.
            if ( Count > 0 ) result = (string) this.files.Dequeue();
            this.mutexFiles.ReleaseMutex();
            return result;
        }
        public AutoResetEvent Trigger {
            get { return this.eventAvailable; }
        }
        protected void OnFileCreation(object sender, FileSystemEventArgs e) {
            Enqueue(e.FullPath);
        }
    }
}
