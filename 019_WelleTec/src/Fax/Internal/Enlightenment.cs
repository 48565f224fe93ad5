/*
 * Loads, on first use, a platform provider by reflection: the type EnlightenmentProvider in this
 * namespace, from an assembly named like the one declaring IEnlightenmentProvider plus
 * ".Extended", then caches it and the type resolver it creates. Interlocked.CompareExchange stores
 * only the first value created, so concurrent first callers may each build one but all read back
 * the same stored instance.
 */
using System;
using System.Reflection;
using System.Threading;

namespace Fax.Internal
{
   public static class Enlightenment
   {
      private static IEnlightenmentProvider provider;
      private static Fax.Reflection.ITypeResolver typeResolver;

      private static IEnlightenmentProvider CreateProvider()
      {
         var assemblyName = new AssemblyName(typeof(IEnlightenmentProvider).Assembly.FullName);
         assemblyName.Name += ".Extended";

         var typeName = typeof(Enlightenment).Namespace + ".EnlightenmentProvider, " + assemblyName.FullName;

         var type = Type.GetType(typeName, throwOnError: false);
         if (type == null)
         {
            // Type.GetType returns null here when the assembly or the type cannot be found, and
            // that becomes this exception.
            throw new Exception(string.Format("Can't load platform enlightenment type \"{0}\".", typeName));
         }

         return (IEnlightenmentProvider)Activator.CreateInstance(type);
      }

      private static IEnlightenmentProvider Provider
      {
         get
         {
            if (provider == null)
            {
               Interlocked.CompareExchange(ref provider, CreateProvider(), null);
            }
            return provider;
         }
      }

      public static Fax.Reflection.ITypeResolver TypeResolver
      {
         get
         {
            if (typeResolver == null)
            {
               Interlocked.CompareExchange(ref typeResolver, Provider.CreateTypeResolver(), null);
            }
            return typeResolver;
         }
      }
   }
}
