using Fax.Reflection;

namespace Fax.Internal
{
    /// <summary>
    /// This class is automatically instantiated during application startup and registered
    /// as an additional provider of functionality. This provider can be used to customize
    /// type resolution behavior, among other things.
    /// </summary>
    public class EnlightenmentProvider : IEnlightenmentProvider
    {
        /// <summary>
        /// Creates the type resolver used to resolve types during system startup.
        /// </summary>
        public Fax.Reflection.ITypeResolver CreateTypeResolver()
        {
            // A new resolver is created on every call. Nothing is cached here.
            return new TypeResolver();
        }
    }
}
