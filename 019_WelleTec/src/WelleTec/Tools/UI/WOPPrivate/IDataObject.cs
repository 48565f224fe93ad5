/*
 * COM IDataObject imported by its interface ID so the picker's result can be read with GetData;
 * members fill vtable slots in declaration order, so reordering one calls the wrong native method.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace WelleTec.Tools.UI.WOPPrivate
{
	[ComImport,
	Guid("0000010e-0000-0000-C000-000000000046"),
	InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
	internal interface IDataObject 
	{
		/// <summary>
		/// Returns the HRESULT as an int instead of throwing, so callers must check it.
		/// </summary>
		[MethodImpl(MethodImplOptions.PreserveSig)]
		int GetData(ref FORMATETC pFormatEtc, 
			ref STGMEDIUM b);

		/// <summary>
		/// Has no PreserveSig, so a failing HRESULT here throws.
		/// </summary>
		void GetDataHere(ref FORMATETC pFormatEtc, 
			ref STGMEDIUM b);

		[MethodImpl(MethodImplOptions.PreserveSig)]
		int QueryGetData(IntPtr a);

		[MethodImpl(MethodImplOptions.PreserveSig)]
		int GetCanonicalFormatEtc(IntPtr a, 
			IntPtr b);

		[MethodImpl(MethodImplOptions.PreserveSig)]
		int SetData(IntPtr a, 
			IntPtr b,
			int c);

		[MethodImpl(MethodImplOptions.PreserveSig)]
		int EnumFormatEtc(uint a, 
			IntPtr b);

		[MethodImpl(MethodImplOptions.PreserveSig)]
		int DAdvise(IntPtr a,
			uint b, 
			IntPtr c,
			ref uint d);

		[MethodImpl(MethodImplOptions.PreserveSig)]
		int DUnadvise(uint a);

		[MethodImpl(MethodImplOptions.PreserveSig)]
		int EnumDAdvise(IntPtr a);
	}
}
