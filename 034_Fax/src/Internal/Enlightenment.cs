/*
 * Lazily creates one platform provider by reflection and, from it, one type resolver, caching both
 * in static fields. CompareExchange keeps only the first instance stored, so callers racing on
 * first use may each build one, but all return the stored instance.
 */
using System;
using System.Reflection;
using System.Threading;
using Fax.Reflection;

namespace Fax.Internal
{
    public static class Enlightenment
    {
        private static IEnlightenmentProvider provider;
        private static ITypeResolver typeResolver;

        /// <summary>
        /// Looks for an EnlightenmentProvider type in this namespace inside an assembly whose full
        /// name matches that of the assembly defining IEnlightenmentProvider, with ".Extended"
        /// appended to its simple name.
        /// </summary>
        private static IEnlightenmentProvider CreateProvider()
        {
            var extAssemblyName = new AssemblyName(typeof(IEnlightenmentProvider).Assembly.FullName);
            extAssemblyName.Name += ".Extended";
            var typeName = typeof(Enlightenment).Namespace + ".EnlightenmentProvider, " + extAssemblyName.FullName;
            // Without the ".Extended" assembly the provider built into this assembly is used.
            var type = Type.GetType(typeName, false) ?? typeof(Enlightenment).Assembly.GetType(typeof(Enlightenment).Namespace + ".EnlightenmentProvider", false);
            if (type == null)
                throw new Exception(string.Format("Can't load platform enlightenment type \"{0}\".", typeName));
            return (IEnlightenmentProvider)Activator.CreateInstance(type);
        }

        private static IEnlightenmentProvider Provider
        {
            get
            {
                if (provider == null) Interlocked.CompareExchange(ref provider, CreateProvider(), null);
                return provider;
            }
        }

        public static ITypeResolver TypeResolver
        {
            get
            {
                if (typeResolver == null) Interlocked.CompareExchange(ref typeResolver, Provider.CreateTypeResolver(), null);
                return typeResolver;
            }
        }
    }
}
