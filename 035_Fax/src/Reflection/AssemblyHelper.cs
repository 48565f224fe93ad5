/*
 * Finds the folder an assembly came from, and loads an assembly from a file while returning null
 * for some expected load failures.
 */
using System;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;

namespace Fax.Reflection
{
    public static class AssemblyHelper
    {
        public static string GetFolder(Assembly assembly)
        {
            string path = assembly.CodeBase;
            if (path.StartsWith("file:///"))
            {
                path = path.Substring(8);
            }
            if (Directory.Exists(path))
            {
                return path;
            }
            return Path.GetDirectoryName(path);
        }

        [System.Diagnostics.DebuggerNonUserCode]
        public static Assembly TryLoadAssemblyFrom(string file)
        {
            try
            {
                return Assembly.LoadFrom(file);
            }
            catch (FileNotFoundException)
            {
                return null;
            }
            catch (BadImageFormatException e)
            {
                // Only this HRESULT yields null; any other bad-image error is rethrown.
                if (Marshal.GetHRForException(e) == unchecked((int)0x80131018))
                {
                    return null;
                }
                throw;
            }
        }
    }
}
