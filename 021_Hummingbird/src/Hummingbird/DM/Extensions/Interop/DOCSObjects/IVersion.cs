/*
 * Declares a COM-imported version interface inheriting IOMErrInfo that exposes the file path as a
 * BSTR, an upload call and a paired lock and unlock pair taking short flags.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace Hummingbird.DM.Extensions.Interop.DOCSObjects
{
	[Guid("1CF0DE82-8CAE-11D1-82A2-0060083F9B01")]
	[ComImport]
	public interface IVersion : IOMErrInfo
	{
		[DispId(10)]
		string FilePath
		{
			[MethodImpl(MethodImplOptions.InternalCall)]
			[DispId(10)]
			[return: MarshalAs(UnmanagedType.BStr)]
			get;
		}

		/// <summary>
		/// The parameter is optional, so callers may omit it and C# then passes null.
		/// </summary>
		[DispId(17)]
		[MethodImpl(MethodImplOptions.InternalCall)]
		int UploadFile([Optional][In][MarshalAs(UnmanagedType.Interface)] DocTransferNotify pNotify);

		[DispId(23)]
		[MethodImpl(MethodImplOptions.InternalCall)]
		bool LockVersionForEdit([In] short sFlags);

		[MethodImpl(MethodImplOptions.InternalCall)]
		[DispId(24)]
		bool UnlockVersion([In] short sFlags);
	}
}
