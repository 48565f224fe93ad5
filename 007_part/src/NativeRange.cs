/*
 * Represents a 20-byte native structure handled only through pointers: Initialize fills its five
 * int slots, then passes it to Module1.lq, and Release passes it to Module1.km.
 */
using System.Runtime.InteropServices;
using System.Runtime.CompilerServices;
using Microsoft.VisualC;

[StructLayout(LayoutKind.Sequential, Size = 20)]
[NativeCppClass]
[DebugInfoInPDB]
[MiscellaneousBits(64)]
internal struct NativeRange
{
    [SpecialName]
    public static unsafe void Initialize(NativeRange* c, NativeRange* i)
    {
        *(int*)c = 0;
        *(int*)((byte*)c + 4) = 0;
        *(int*)((byte*)c + 8) = 0;
        *(int*)((byte*)c + 16) = Module1.fy;
        *(int*)((byte*)c + 12) = Module1.fz;
        // Called only after offsets 0 to 16 are set, together with the first int read from i.
        Module1.lq(c, *(int*)i);
    }

    [SpecialName]
    public static unsafe void Release(NativeRange* c)
    {
        Module1.km(c);
    }
}
