/*
 * Declares a factory method that returns an ITypeResolver from Fax.Reflection.
 */
using Fax.Reflection;

namespace Fax.Internal
{
    public interface IEnlightenmentProvider
    {
        ITypeResolver CreateTypeResolver();
    }
}
