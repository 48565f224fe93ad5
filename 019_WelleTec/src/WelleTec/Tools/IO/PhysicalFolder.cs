using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;

namespace WelleTec.Tools.IO {
    /// <summary>
    /// Helper class for splitting the document stores into sub directories based on the first characters of the document name.
    /// The root constructor parameter defines the desired location of the document stores and can end with a "\"
    /// The returned paths are guaranteed to end with a "\" and can be used directly
    /// </summary>
    public class PhysicalFolder {
        
        /// <summary>
        /// All three entries are the same extension; only the first entry is ever distinct.
        /// </summary>
        readonly List<string> specialLocationIdentifer = new List<string> { ".301", ".301", ".301" };
        private string physicalFolder;
        
        public PhysicalFolder(string folder) {
            this.SetFolder(folder);
        }

        /// <summary>
        /// Sets the base folder.
        /// </summary>
        /// <param name="folder">Base of directory structure.</param>
        /// <returns>The affirmed base folder.</returns>
        public string SetFolder(string folder) {
            return this.physicalFolder = EnsureEndsWith(folder, "\\");
        }

        /// <summary>
        /// A null path throws NullReferenceException here.
        /// </summary>
        private static string EnsureEndsWith(string path, string endstring) {
            if (!path.EndsWith(endstring))
                path += endstring;
            return path;
        }

        /// <summary>
        /// Returns the hashed folder for a given filename.
        /// The hashed folder consists of up to four levels. The filename is split in sub directories with the length of two characters.
        /// </summary>
        /// <param name="filename">Filename.</param>
        /// <param name="specialLocation">If the hashed folder should be converted into one that specialized on enhanced or originals</param>
        /// <returns>The hashed folder.</returns>
        public string GetHashedFolder(string filename, SpecialLocation specialLocation = SpecialLocation.Root) {
            // Example: "ABCDEFGHIJ.tif" under "C:\Store\" gives "C:\Store\AB\CD\EF\GH\";
            // characters past the eighth are ignored, and "ABC" gives "C:\Store\AB\C\".
            string result = this.physicalFolder;
            string filenameNoExtension = Path.GetFileNameWithoutExtension(filename);
            for (int i = 0; i < 4; i++) {// create 4-levels
                if (filenameNoExtension == null || i * 2 >= filenameNoExtension.Length)
                    break;
                var subDir = filenameNoExtension.Substring(i * 2, Math.Min(2, filenameNoExtension.Length - i * 2));
                if (subDir.Length == 0)
                    break;
                result = result + subDir + "\\";
            }

            // The subfolder is appended after the hash levels, e.g. "...\GH\Enhanced\".
            switch (specialLocation) {

                case SpecialLocation.Enhanced :
                    result = Path.Combine(result, "Enhanced");
                    break;
                
                case SpecialLocation.Original:
                    result = Path.Combine(result, "Originals");
                    break;
                
                case SpecialLocation.Root:
                default:
                    break;
            }

            return EnsureEndsWith(result, "\\");
        }

        /// <summary>
        /// Creates the hashed folder.
        /// </summary>
        /// <param name="filename">Filename.</param>
        /// <param name="specialLocation">If the hashed folder should be converted into one that specialized on enhanced or originals</param>
        /// <returns>The hashed folder.</returns>
        public string CreateHashedFolder(string filename, SpecialLocation specialLocation = SpecialLocation.Root) {
            var result = GetHashedFolder(filename, specialLocation);
            if (!System.IO.Directory.Exists(result)) {
                System.IO.Directory.CreateDirectory(result);
            }
            return result;
        }

        /// <summary>
        /// Finds the hashed folder.
        /// </summary>
        /// <param name="filename">Filename.</param>
        /// <param name="specialLocation">If the hashed folder should be converted into one that specialized on enhanced or originals</param>
        /// <returns>The hashed folder if the file exists there; otherwise the base folder.</returns>
        public string FindFolder(string filename, SpecialLocation specialLocation = SpecialLocation.Root) {
            // A name with no extension is looked up as name + ".301"; if the file is not in the
            // hashed folder the base folder is returned, so callers cannot tell a miss from a file
            // stored flat.
            var folder = GetHashedFolder(filename, specialLocation);
            string justFilename = System.IO.Path.GetFileName(filename);
 
            if (string.CompareOrdinal(justFilename, Path.GetFileNameWithoutExtension(filename)) == 0)
            {
                justFilename += ".301";
            }

            string fullfilename = !string.IsNullOrEmpty(justFilename) ? (Path.Combine(folder, justFilename)) : "";
            if (!System.IO.File.Exists(fullfilename))
                return this.physicalFolder;

            return folder;
        }

        
        public enum SpecialLocation {
            /// <summary>
            /// the root of the hashed folder is returned
            /// </summary>
            Root = 0,
            /// <summary>
            /// subdirectory "Enhanced" is returned
            /// </summary>
            Enhanced = 1,
            /// <summary>
            /// subdirectory "Originals" is returned
            /// </summary>
            Original = 2
        }
    }
}
