using System;
using System.IO;
using System.Collections;
using System.Threading;

namespace WelleTec.Tools.IO
{
	/// <summary>
	/// Queue of file paths fed by a folder watcher and by an initial scan; consumers wait on
	/// Trigger and then call Dequeue until it returns null.
	/// </summary>
	public class DropBox 
	{  
		// The directory watcher
		protected FileSystemWatcher watcher; 
		// The trigger that raises the enqueued event
		public event EventHandler Enqueued; 
		// The files queue
		protected Queue files; 
		// Guards access to the files queue
		protected Mutex mutexFiles; 
		// A thread-safe event.
		protected AutoResetEvent eventAvailable; 

		// default constructor 
		public DropBox()
		{
			// construct the different objects
			watcher = new FileSystemWatcher();
			files = new Queue();
			mutexFiles = new Mutex(false);
			eventAvailable = new AutoResetEvent(false);
		}

		public DropBox(string strPath, string strFileFilter, bool bSubDirs) : this()
		{  
			// check for the path existance
			if( !System.IO.Directory.Exists(strPath) )
			{
				// create it
				System.IO.Directory.CreateDirectory(strPath);
			}
              
			// keep it 
			watcher.Path = strPath;
			watcher.IncludeSubdirectories = bSubDirs;
			// set the file's filter
			watcher.Filter = strFileFilter;
			// Only file name changes are watched, so Created fires for new and renamed-in files
			// but not for content writes.
			watcher.NotifyFilter = NotifyFilters.FileName;
			
			// setup the events handler
			watcher.Created += new FileSystemEventHandler( OnFileCreation);
		}

		public void Start()
		{
			// The watcher is enabled before the scan, both under the mutex so Dequeue cannot run
			// between them; a file created during the scan is found by both, but Enqueue drops
			// the duplicate.
			mutexFiles.WaitOne();
		
			// start watching
			watcher.EnableRaisingEvents = true;  

			// build a list for the existing files 
			DirectoryInfo di = new DirectoryInfo(watcher.Path);

			// enqueue them
			foreach(FileInfo file in di.GetFiles(watcher.Filter))
			{ 
				Enqueue( file.FullName );
			}
            
			mutexFiles.ReleaseMutex();
		}

		public void Stop()
		{  
			// stop the monitoring
			watcher.EnableRaisingEvents = false;
		}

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
				int count = files.Count;
				mutexFiles.ReleaseMutex();

				return count;
			}
		}

		/// <summary>
		/// Duplicate paths are ignored while still queued, but the event is raised anyway, so a
		/// repeat path still signals consumers.
		/// </summary>
		public void Enqueue( string strFile )
		{ 
			mutexFiles.WaitOne();

			// reject duplication
			if( !files.Contains(strFile) ) 
			{
				files.Enqueue( strFile );
			}

			mutexFiles.ReleaseMutex();

			// raise the event 
			OnEnqueued();
		}
		    
		/// <summary>
		/// The AutoResetEvent is set before handlers run, so a waiting thread may wake before the
		/// handlers finish.
		/// </summary>
		protected virtual void OnEnqueued()
		{ 
			// set the event
			eventAvailable.Set();
			
			// raise the event if possible
			EventHandler enqueuedHandler = Enqueued;
			if (enqueuedHandler != null) enqueuedHandler(this, EventArgs.Empty);
		}

		public string Dequeue()
		{
			mutexFiles.WaitOne();
			string file = null;

			// select the first file from the queue
			if( Count > 0 )
			{
				file = (string) files.Dequeue();
			}
			
			mutexFiles.ReleaseMutex();
			
			return file;
		}

		public AutoResetEvent Trigger
		{
			get 
			{
				return eventAvailable;
			}
		}

		protected void OnFileCreation( object sender, FileSystemEventArgs e )
		{
			// enqueue the new file
			Enqueue( e.FullPath );
		}
	}
}
