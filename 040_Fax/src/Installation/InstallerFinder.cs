/*
 * Discovers installers by reflection: every exported concrete class carrying SetupTargetAttribute
 * is instantiated and turned into one or more IInstaller objects. Results keep the order in which
 * the assembly lists its types, and a failure on any type aborts the whole scan.
 */
using System;
using System.Collections.Generic;
using System.Reflection;

namespace Fax.Installation
{
    public static class InstallerFinder
    {
        public static List<IInstaller> GetInstallers(Assembly assembly)
        {
            var result = new List<IInstaller>();

            foreach (Type type in assembly.GetExportedTypes())
            {
                // Abstract classes, interfaces and structs are skipped, since only concrete
                // classes can be created here.
                if (!type.IsAbstract && type.IsClass)
                {
                    // Passing true counts the attribute when it is inherited from a base class,
                    // not only when it is declared directly.
                    var targets = (SetupTargetAttribute[])type.GetCustomAttributes(typeof(SetupTargetAttribute), true);

                    if (targets.Length > 0)
                    {
                        foreach (var installer in GetInstallers(type))
                        {
                            result.Add(installer);
                        }
                    }
                }
            }

            return result;
        }

        private static IEnumerable<IInstaller> GetInstallers(Type type)
        {
            object instance;

            try
            {
                // Activator.CreateInstance(Type) needs a public parameterless constructor; its
                // failure, or an exception thrown inside the constructor, is rethrown with the
                // type name.
                instance = Activator.CreateInstance(type);
            }
            catch (Exception ex)
            {
                throw new InvalidOperationException(string.Format("Cannot create instance of type '{0}' which is marked with the SetupTargetAttribute.", type.Name), ex);
            }

            IEnumerable<IInstaller> installers = null;

            IInstallable installable = instance as IInstallable;

            if (installable != null)
            {
                installers = installable.GetInstallers();
            }

            // A type that is both IInstallable and IInstaller yields only itself; the list from
            // GetInstallers is discarded.
            if (instance is IInstaller)
            {
                var installer = (IInstaller)instance;
                installers = new[] { installer };
            }

            // This also triggers when an IInstallable's GetInstallers returns null.
            if (installers == null)
            {
                throw new InvalidOperationException(string.Format("Type '{0}' is marked with the SetupTargetAttribute but does not implement IInstallable or IInstaller.", type.Name));
            }

            return installers;
        }
    }
}
