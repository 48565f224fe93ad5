using System;
using Fax.Reflection;

namespace Fax.Internal
{
    /// <summary>
    /// Resolves type names with <see cref="Type.GetType(string)"/>, then by full name in every
    /// assembly loaded in the application domain.
    /// </summary>
    public class TypeResolver : ITypeResolver
    {
        public Type Resolve(string typeName)
        {
            var type = TryResolve(typeName);
            if (type == null)
                throw new TypeLoadException(string.Format("Can't resolve type \"{0}\".", typeName));
            return type;
        }

        public Type TryResolve(string typeName)
        {
            if (string.IsNullOrEmpty(typeName)) return null;
            var type = Type.GetType(typeName, false);
            if (type != null) return type;
            foreach (var assembly in AppDomain.CurrentDomain.GetAssemblies())
            {
                type = assembly.GetType(typeName, false);
                if (type != null) return type;
            }
            return null;
        }
    }
}
