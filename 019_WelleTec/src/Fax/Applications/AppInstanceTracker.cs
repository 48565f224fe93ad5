using System;
using System.IO.IsolatedStorage;

namespace Fax.Applications
{
	/// <summary>
	/// Determines if the current application is the only instance of itself on the system.
	/// </summary>
	public class AppInstanceTracker : IDisposable
	{
		/// <summary>
		/// Non-null only while this instance holds the file open for writing; that open handle is
		/// what marks this process as the primary one.
		/// </summary>
		readonly IsolatedStorageFileStream file;

		const string FileName = "MultiInstanceInfo.txt";

		public AppInstanceTracker()
		{
			// Construction never throws for an already-held file; a second instance just ends up
			// with a null handle.
			this.file = TryCreateFile();
		}

		public void Dispose()
		{
			// Null for a secondary instance, which holds nothing that needs closing here.
			if (this.file != null)
			{
				this.file.Dispose();
			}
		}

		/// <summary>
		/// Indicates whether or not the current application is the only instance running of itself on the system.
		/// </summary>
		/// <returns>Returns true if the current application is the only instance of itself running. There is no way
		/// to track multiple instances. If it is not the only instance, this method simply returns false.</returns>
		public bool IsPrimary
		{
			// True only when the exclusive create succeeded; a failure for any other reason also
			// reads as not primary.
			get { return this.file != null; }
		}

		/// <summary>
		/// Tries to create an exclusive file in isolated storage.
		/// </summary>
		/// <returns>If the file can be created, you have the primary instance. Otherwise, no guarantees.</returns>
		static IsolatedStorageFileStream TryCreateFile()
		{
			// The store is per user and per application, so two users each get their own file and
			// each can be primary.
			using (IsolatedStorageFile store = IsolatedStorageFile.GetUserStoreForApplication())
			{
				try
				{
					// this method will create a file with exclusive read/write access
					return store.OpenFile(FileName, System.IO.FileMode.Create, System.IO.FileAccess.ReadWrite, System.IO.FileShare.Read);
				}
				catch (Exception)
				{
					// Any failure of the create lands here, not just a sharing clash, so some
					// other I/O error also makes this instance non-primary.
					try
					{
						// if this succeeds, the file already exists
						// open it again so it is guaranteed to close when we exit
						store.OpenFile(FileName, System.IO.FileMode.Open, System.IO.FileAccess.Read, System.IO.FileShare.ReadWrite);
						// The stream opened above is never disposed, so it stays open until the
						// process ends.
						return null;
					}
					catch (System.IO.FileNotFoundException ex)
					{
						// this exeption should never be thrown
						// OpenFile and CreateFile are mapped to the same function call
						// CreateFile says always create the file
						// OpenFile says open the file if it already exists
						// If it doesn't, we'll still create it
						throw new InvalidOperationException("Unable to either create or open the multi-instance file.", ex);
					}
				}
			}
		}
	}
}
