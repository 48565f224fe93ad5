/*
 * Bit flags, one per power of two from 1 up to 256; Generics combines 32 and 64, and All is
 * 0xFFFF, which covers every defined bit.
 */
using System;

namespace Fax.Reflection
{
    [Flags]
    public enum IncludeDerived
    {
        None = 0,
        Abstract = 1,
        Interfaces = 2,
        Concrete = 4,
        Base = 8,
        BuildGenerics = 16,
        UnboundGenerics = 32,
        BoundGenerics = 64,
        Public = 128,
        NonPublic = 256,
        Generics = UnboundGenerics | BoundGenerics,
        All = 0xFFFF
    }
}
