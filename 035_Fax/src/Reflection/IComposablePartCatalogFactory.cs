/*
 * Declares a factory that builds a MEF ComposablePartCatalog.
 */
using System.ComponentModel.Composition.Primitives;

namespace Fax.Reflection
{
    public interface IComposablePartCatalogFactory
    {
        ComposablePartCatalog Create();
    }
}
