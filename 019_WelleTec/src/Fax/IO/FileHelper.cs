namespace Fax.IO {
    using System;
    using System.IO;

    /// <summary>
    /// This class provides helper methods for handling files and temporary paths.
    /// </summary>
    public static class FileHelper
    {
        /// <summary>
        /// Clears the readonly flag on a file.
        /// </summary>
        /// <param name="file">Path to the file.</param>
        /// <returns>True if readonly flag was changed, false if the file is not readonly.</returns>
        public static bool ClearReadOnlyFlag(string file)
        {
            // Throws if the file does not exist.
            FileAttributes attributes = File.GetAttributes(file);
            bool readOnly = (attributes & FileAttributes.ReadOnly) != 0;

            if (readOnly)
            {
                // Only the ReadOnly bit is cleared; other attributes such as Hidden are kept.
                File.SetAttributes(file, attributes & ~FileAttributes.ReadOnly);
            }

            return readOnly;
        }

        /// <summary>Gets a temporary path. </summary>
        /// <returns> The temporary file. </returns>
        public static TempFile GetTempFile()
        {
            // Path.GetTempFileName creates an empty file on disk, so the returned TempFile refers
            // to a real file that Dispose deletes.
            string tempPath = Path.GetTempFileName();
            return GetTempFile(tempPath);
        }

        /// <summary>Gets a temp path using the specified path. </summary>
        /// <param name="path"> Full pathname of the file. </param>
        /// <returns> The temp path. </returns>
        public static TempFile GetTempFile(string path)
        {
            // No file is created here; the path is only recorded. Dispose deletes whatever exists
            // at that path when it runs.
            var tempFile = new TempFile();
            tempFile.Path = path;
            return tempFile;
        }

        /// <summary>Gets a temporary folder. </summary>
        /// <param name="path"> Full pathname of the file. </param>
        /// <param name="create"> If true, create the directory. </param>
        /// <returns> The temporary folder. </returns>
        public static TempFolder GetTempFolder(string path, bool create)
        {
            // CreateDirectory does nothing if the folder already exists. When create is false, the
            // folder need not exist, and Dispose still deletes it recursively if it is present by
            // then.
            if (create)
            {
                Directory.CreateDirectory(path);
            }

            var tempFolder = new TempFolder();
            tempFolder.Path = path;
            return tempFolder;
        }

        /// <summary>Temporary file or folder. </summary>
        public abstract class TempPath : IDisposable
        {
            /// <summary>Gets or sets the full pathname of the file. </summary>
            /// <value> The full pathname of the file. </value>
            public string Path { get; set; }

            /// <summary>Define an implicit conversion of the given temporary file to a string. </summary>
            /// <param name="tempFile"> The temporary file. </param>
            /// <returns> The result of the operation. </returns>
            public static implicit operator string(TempPath tempFile)
            {
                // Converting a null TempPath throws NullReferenceException.
                return tempFile.Path;
            }

            /// <summary>Releases the unmanaged resources used by the FileHelper.TempPath and optionally
            ///  releases the managed resources.</summary>
            public abstract void Dispose();
        }

        /// <summary>Temporary file. </summary>
        public class TempFile : TempPath
        {
            /// <summary>Releases the unmanaged resources used by the FileHelper.TempFile and optionally
            ///  releases the managed resources.</summary>
            public override void Dispose()
            {
                // A missing file is skipped, so Dispose can be called more than once.
                if (File.Exists(this.Path))
                {
                    File.Delete(this.Path);
                }
            }
        }

        /// <summary>Temporary folder. </summary>
        public class TempFolder : TempPath
            {
                /// <summary>Releases the unmanaged resources used by the FileHelper.TempFolder and optionally
                ///  releases the managed resources.</summary>
                public override void Dispose()
                {
                    if (Directory.Exists(this.Path))
                    {
                        // The recursive delete removes everything inside and throws if any entry
                        // is in use.
                        Directory.Delete(this.Path, true);
                    }
                }
            }
    }
}
