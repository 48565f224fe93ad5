using System;
using System.IO;
using System.IO.IsolatedStorage;
using Fax.Localization;

namespace Fax.Applications
{
    /// <summary>
    ///     Notes whether this process instance is the primary instance for the application.
    /// </summary>
    /// <remarks>
    ///     If the process is created due to a user service impersonation (in which case there will only be a
    ///     single process instance), then disposing of any individual user service will cause
    ///     that process' instance tracker to be disposed with the primary flag set to false.
    /// </remarks>
    public class AppInstanceTracker : IDisposable
    {
        /// <summary>
        ///     This instance handle is kept open to note when the instance is the primary instance.
        /// </summary>
        private readonly IsolatedStorageFileStream file;

        public AppInstanceTracker()
        {
            file = TryCreateFile();
        }

        public void Dispose()
        {
            if (file != null)
            {
                file.Dispose();
            }
        }

        public bool IsPrimary
        {
            get
            {
                return file != null;
            }
        }


        private static IsolatedStorageFileStream TryCreateFile()
        {
            // The store is per user and per application, so the primary check is scoped to the
            // same user running the same application.
            using (var store = IsolatedStorageFile.GetUserStoreForApplication()) 
            {
                // Try to create and open the file for exclusive access.
                try
                {
                    const string fileName = "MultiInstanceInfo.txt";
                    // FileShare.Read lets later instances open the file only for reading, so the
                    // first process to create it keeps the only write handle until Dispose.
                    return store.OpenFile(fileName, FileMode.Create, FileAccess.ReadWrite, FileShare.Read);
                }
                catch (Exception)
                {
                    // If we weren't able to get exclusive access, try to open the file with non-exclusive read-write access.
                    try
                    {
                        const string fileName = "MultiInstanceInfo.txt";
                        // This handle is opened only to confirm the file exists and is not kept; a
                        // non-null result is what marks the primary instance.
                        store.OpenFile(fileName, FileMode.Open, FileAccess.Read, FileShare.ReadWrite);
                        return null;
                    }
                    catch (FileNotFoundException ex)
                    {
                        // If both attempts to open the file failed, something else went wrong, and there's nothing we can do.
                        throw new InvalidOperationException(String.Format("Unable to either create or open the multi-instance file."), ex);
                    }
                }
            }
        }
    }
}
