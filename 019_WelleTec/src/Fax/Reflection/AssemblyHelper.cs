using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;

namespace Fax.Reflection
{
    public static class AssemblyHelper
    {
        // http://stackoverflow.com/questions/10796804/how-to-get-the-path-to-a-physical-directory-of-assembly-in-a-web-api-project
        /// <summary>
        /// Gets the folder that contains the files from a given assembly.
        /// </summary>
        /// <param name="assembly">The assembly to get the folder for.</param>
        /// <returns>Returns the folder that contains the files from the given assembly.</returns>
        public static string GetFolder(Assembly assembly)
        {
            string dir = assembly.CodeBase;
            if (dir.StartsWith("file:///"))
                dir = dir.Substring(8);

            // If the path already names a folder it is returned as is; otherwise its parent folder
            // is returned.
            if (Directory.Exists(dir))
                return dir;

            return Path.GetDirectoryName(dir);
        }

        /// <summary>
        /// Attempts to load an assembly without throwing an exception if it fails. This is useful for detecting if an assembly is available or not (given a certain AnyCPU/x86/x64 combination).
        /// </summary>
        /// <param name="file">The file path to load the assembly from.</param>
        /// <returns>Returns the loaded assembly from the given path, or null if the path could not be loaded.</returns>
        [System.Diagnostics.DebuggerNonUserCode]
        public static Assembly TryLoadAssemblyFrom(string file)
        {
            try
            {
                // A missing file returns null. A BadImageFormatException returns null only for the
                // manifest HRESULT, and every other exception propagates.
                return Assembly.LoadFrom(file);
            }
            catch (FileNotFoundException) { }
            catch (BadImageFormatException e)
            {
                // 0x80131018 - the module was expected to contain an assembly manifest
                if (Marshal.GetHRForException(e) == unchecked((int)0x80131018))
                    return null;

                throw;
            }

            return null;
        }
    }
}
