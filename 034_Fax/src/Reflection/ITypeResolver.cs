/*
 * Declares mapping a type name to a Type, in Resolve and TryResolve forms.
 */
using System;

namespace Fax.Reflection
{
    public interface ITypeResolver
    {
        Type Resolve(string typeName);
        Type TryResolve(string typeName);
    }
}
