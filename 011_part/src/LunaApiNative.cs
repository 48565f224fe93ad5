/*
 * Defines two 20-byte sequential native structs, each with a static copy method that passes the
 * target to two Module1 routines.
 */
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

[StructLayout(LayoutKind.Sequential, Size = 20)]
[NativeCppClass]
internal struct NativeBlock
{
	[SpecialName]
	public static unsafe void CopyFrom(NativeBlock* target, NativeBlock* source)
	{
		Module1.sp(target, true);
		// Only the first four bytes of source are read here, as an int.
		Module1.sq(target, *(int*)source);
	}
}

[StructLayout(LayoutKind.Sequential, Size = 20)]
[NativeCppClass]
internal struct NativePacket
{
	[SpecialName]
	public static unsafe void AssignValue(NativePacket* target, NativePacket* source)
	{
		Module1.to(target, true);
		Module1.wd(target, *(int*)source);
	}
}
