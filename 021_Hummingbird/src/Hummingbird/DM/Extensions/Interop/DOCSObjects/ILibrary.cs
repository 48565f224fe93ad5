/*
 * Declares a COM-imported interface; with no InterfaceType given, the default dual layout applies,
 * so the Guid and each DispId must match the host's type. Its members are read-only getters, plus
 * CreateProfile, which links this interface to IProfile and, through it, IVersion.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace Hummingbird.DM.Extensions.Interop.DOCSObjects
{
	[Guid("1CF0DE78-8CAE-11D1-82A2-0060083F9B01")]
	[ComImport]
	public interface ILibrary : IOMErrInfo
	{
		[DispId(7)]
		string UserName
		{
			[MethodImpl(MethodImplOptions.InternalCall)]
			[DispId(7)]
			[return: MarshalAs(UnmanagedType.BStr)]
			get;
		}

		[DispId(9)]
		DOCSForms Forms
		{
			[MethodImpl(MethodImplOptions.InternalCall)]
			[DispId(9)]
			[return: MarshalAs(UnmanagedType.Interface)]
			get;
		}

		[DispId(17)]
		Applications AppInformation
		{
			[MethodImpl(MethodImplOptions.InternalCall)]
			[DispId(17)]
			[return: MarshalAs(UnmanagedType.Interface)]
			get;
		}

		/// <summary>
		/// The form name crosses as a BSTR, and the returned pointer arrives wrapped as an
		/// IProfile.
		/// </summary>
		[MethodImpl(MethodImplOptions.InternalCall)]
		[DispId(20)]
		[return: MarshalAs(UnmanagedType.Interface)]
		IProfile CreateProfile([In][MarshalAs(UnmanagedType.BStr)] string bstrFormName);
	}
}
