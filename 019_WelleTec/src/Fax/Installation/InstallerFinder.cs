using System;
using System.Collections.Generic;
using System.Reflection;

namespace Fax.Installation
{
    /// <summary>
    /// Provides methods for examining an assembly and returning all
    /// installers found.  This only returns those types that minimally
    /// implement IInstallable or IInstaller, have the Install attribute, and are
    /// public, non-abstract, and are classes.
    /// </summary>
    public static class InstallerFinder
    {
        /// <summary>
        /// Gets installers from an assembly.
        /// </summary>
        /// <param name="assembly">The assembly to examine.</param>
        /// <returns>A collection of installers.</returns>
        public static List<IInstaller> GetInstallers(Assembly assembly)
        {
            List<IInstaller> installers = new List<IInstaller>();
            // Only public types are examined, so a non-public class with the attribute is silently
            // skipped.
            Type[] types = assembly.GetExportedTypes();
            foreach (Type type in types)
                if ((type.IsAbstract == false) && //we don't want the base class, if there is one
                    (type.IsClass))  //structs, interfaces and enums cannot define install methods
                {
                    // Passing true picks up the attribute from base classes, so subclasses of a
                    // marked base are treated as installers too.
                    SetupTargetAttribute[] atts = (SetupTargetAttribute[])type.GetCustomAttributes(typeof(SetupTargetAttribute), true);
                    if (atts.Length > 0)
                        foreach (IInstaller installer in GetInstallers(type))
                            installers.Add(installer);
                }
            return installers;
        }

        /// <summary>
        /// Returns the info for an install method, even if there are multiple
        /// install/uninstall methods in the type.
        /// </summary>
        private static IEnumerable<IInstaller> GetInstallers(Type type)
        {
            object target;
            try
            {
                // This needs a public parameterless constructor. Any failure is wrapped so the
                // message names the marked type.
                target = Activator.CreateInstance(type);
            }
            catch (Exception e)
            {
                throw new InvalidOperationException(
                    string.Format("Cannot create instance of type '{0}' which is marked with the SetupTargetAttribute.", type.Name), e);
            }

            IEnumerable<IInstaller> installers = null;

            if (target is IInstallable)
                installers = ((IInstallable)target).GetInstallers();

            // A type that is both IInstallable and IInstaller is used only as itself, because this
            // check replaces the result of GetInstallers.
            if (target is IInstaller)
                installers = new IInstaller[] { (IInstaller)target };

            // A null returned by IInstallable.GetInstallers also ends here and is reported as if
            // neither interface were implemented.
            if (installers == null)
                throw new InvalidOperationException(
                    string.Format("Type '{0}' is marked with the SetupTargetAttribute but does not implement IInstallable or IInstaller.", type.Name));
 
            return installers;
        }

    }
}
