/*
 * Represents a 20-byte native structure handled only through pointers: Initialize fills its five
 * int slots, then passes it to Module1.kn, and Release passes it to Module1.kh.
 */
using System.Runtime.InteropServices;
using System.Runtime.CompilerServices;
using Microsoft.VisualC;

[StructLayout(LayoutKind.Sequential, Size = 20)]
[NativeCppClass]
[MiscellaneousBits(64)]
[DebugInfoInPDB]
internal struct NativeCursor
{
    [SpecialName]
    public static unsafe void Initialize(NativeCursor* c, NativeCursor* i)
    {
        *(int*)c = 0;
        *(int*)((byte*)c + 4) = 0;
        *(int*)((byte*)c + 8) = 0;
        *(int*)((byte*)c + 16) = Module1.ga;
        *(int*)((byte*)c + 12) = Module1.gb;
        // Called only after offsets 0 to 16 are set, together with the first int read from i.
        Module1.kn(c, *(int*)i);
    }

    [SpecialName]
    public static unsafe void Release(NativeCursor* c)
    {
        Module1.kh(c);
    }
}
