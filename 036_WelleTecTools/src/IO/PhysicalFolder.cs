/*
 * Maps a file name to a nested folder below a base folder, made from the first four two-character
 * groups of the name without its extension, with an optional Enhanced or Originals subfolder.
 * CreateHashedFolder makes that folder on disk. FindFolder returns it when the file is actually
 * there and otherwise falls back to the base folder. Every folder returned ends with a backslash.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace WelleTec.Tools.IO
{
    public class PhysicalFolder
    {
        public enum SpecialLocation
        {
            Root,
            /// <summary>
            /// Returns the specific location where this file should be located
            /// if it is an enhanced file.
            /// </summary>
            Enhanced,
            /// <summary>
            /// Returns the specific location where this file should be located
            /// if it is an original file.
            /// </summary>
            Original
        }
        
        readonly List<string> specialLocationIdentifer = new List<string> { ".301", ".301", ".301" };
        private string physicalFolder;
        
        public PhysicalFolder(string folder)
        {
            this.SetFolder(folder);
        }

        public string SetFolder(string folder)
        {
            // For example, "C:\Data" is stored as "C:\Data\", while "C:\Data\" is stored
            // unchanged.
            return this.physicalFolder = EnsureEndsWith(folder, "\\");
        }

        private static string EnsureEndsWith(string path, string endstring)
        {
            if (!path.EndsWith(endstring))
                path += endstring;
            return path;
        }

        public string GetHashedFolder(
            string filename, 
            SpecialLocation specialLocation = SpecialLocation.Root)
        {
            var folder = physicalFolder;
            var justFilename = Path.GetFileNameWithoutExtension(filename);

            // With base "C:\Data\" and "abcdefghij.txt", the groups are ab, cd, ef and gh, which
            // gives "C:\Data\ab\cd\ef\gh\". Characters past the eighth are ignored.
            for (int i = 0; i < 4; i++)
            {
                if (justFilename == null)
                    break;

                if ((i*2) >= justFilename.Length)
                    break;

                // For an odd length the last group has a single character, so "abcde" gives
                // "ab\cd\e\".
                var group = justFilename.Substring(i * 2, Math.Min(2, justFilename.Length - i * 2));

                if (group.Length == 0)
                    break;

                folder += group + "\\";
            }

            // Modifiy the result based on the special location.
            switch (specialLocation)
            {
                case SpecialLocation.Enhanced:
                    // "C:\Data\ab\" becomes "C:\Data\ab\Enhanced", and the trailing backslash is
                    // added on return.
                    folder = Path.Combine(folder, "Enhanced");
                    break;
                case SpecialLocation.Original:
                    folder = Path.Combine(folder, "Originals");
                    break;
                case SpecialLocation.Root:
                    // Do nothing.
                    break;
            }
            
            return EnsureEndsWith(folder, "\\");
        }

        public string CreateHashedFolder(
            string filename, 
            SpecialLocation specialLocation = SpecialLocation.Root)
        {
            var folder = GetHashedFolder(filename, specialLocation);

            if (!System.IO.Directory.Exists(folder))
            {
                // CreateDirectory also makes any missing parent folders in the chain.
                System.IO.Directory.CreateDirectory(folder);
            }

            return folder;
        }

        public string FindFolder(
            string filename, 
            SpecialLocation specialLocation = SpecialLocation.Root)
        {
            var folder = GetHashedFolder(filename, specialLocation);
            var justFilename = Path.GetFileName(filename);

            // A name without an extension gets ".301" added, so "abcd" is looked for as
            // "ab\cd\abcd.301".
            if (string.CompareOrdinal(justFilename,Path.GetFileNameWithoutExtension(filename))==0)
                justFilename += ".301";

            var justPath = string.IsNullOrEmpty(justFilename) ? "" : Path.Combine(folder, justFilename);

            // An empty file name gives an empty path, so the base folder is returned.
            return (System.IO.File.Exists(justPath)) ? folder : physicalFolder;
        }
    }
}
