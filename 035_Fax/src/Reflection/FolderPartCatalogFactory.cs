/*
 * Builds a MEF catalog from the assemblies in one folder. GetFiles collects the paths matching
 * SearchPatterns, removes duplicates and drops names on the ignore list. Create then loads each
 * file and wraps every assembly that loads in an AssemblyCatalog, all inside one AggregateCatalog.
 * Properties are read only when Create runs, so they can be changed after construction.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition.Hosting;
using System.ComponentModel.Composition.Primitives;
using System.IO;
using System.Linq;

namespace Fax.Reflection
{
    public class FolderPartCatalogFactory : IComposablePartCatalogFactory
    {
        public string Folder { get; set; }
        
        public bool Recurse { get; set; }
        
        public List<string> SearchPatterns { get; set; }
        
        public List<string> NamesToIgnore { get; set; }

        public FolderPartCatalogFactory()
        {
            // The default is the process's current directory at construction time, not the
            // application's folder, and only the top level is searched.
            Folder = Directory.GetCurrentDirectory();
            Recurse = false;
            SearchPatterns = new List<string>
            {
                "*.dll",
                "*.exe"
            };
            NamesToIgnore = new List<string>
            {
            };
        }

        public ComposablePartCatalog Create()
        {
            IEnumerable<string> files = GetFiles();
            var ret = new AggregateCatalog();
            foreach (string file in files)
            {
                var assembly = TryLoad(file);
                if (assembly != null)
                {
                    // A file that yields no assembly is skipped. Other load exceptions propagate
                    // and abort the whole Create call.
                    ret.Catalogs.Add(new AssemblyCatalog(assembly));
                }
            }
            return ret;
        }

        private IEnumerable<string> GetFiles()
        {
            var files = new List<string>();
            foreach (string pattern in SearchPatterns)
            {
                files.AddRange(Directory.EnumerateFiles(Folder, pattern, Recurse ? SearchOption.AllDirectories : SearchOption.TopDirectoryOnly));
            }
            // Overlapping patterns can list one file twice, and Distinct keeps a single copy. The
            // comparison is case-sensitive string equality.
            files = files.Distinct().ToList();
            files = files.Where(file => !ShouldIgnore(file)).ToList();
            return files;
        }

        private bool ShouldIgnore(string file)
        {
            // Matches on the file name only, by case-sensitive prefix. With "Test" in the list,
            // "Tests.dll" and "TestHelpers.exe" are both ignored.
            return NamesToIgnore.Any(name => Path.GetFileName(file).StartsWith(name));
        }

        private static System.Reflection.Assembly TryLoad(string file)
        {
            try
            {
                return AssemblyHelper.TryLoadAssemblyFrom(file);
            }
            catch (BadImageFormatException error)
            {
                if (System.Runtime.InteropServices.Marshal.GetHRForException(error) == unchecked((int)0x80131018))
                {
                    return null;
                }
                throw;
            }
        }
    }
}
