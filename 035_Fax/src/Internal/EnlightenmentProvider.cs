/*
 * Supplies type resolvers by returning a new TypeResolver on every call.
 */
using Fax.Reflection;

namespace Fax.Internal
{
    public class EnlightenmentProvider : IEnlightenmentProvider
    {
        public ITypeResolver CreateTypeResolver()
        {
            return new TypeResolver();
        }
    }
}
