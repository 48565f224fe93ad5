/*
 * COM interface for an IIS MIME map entry, with MimeType and Extension as BSTR properties on
 * dispatch IDs 4 and 5; the GUID identifies it for COM type equivalence.
 */
namespace IISOle
{
	using System;
	using System.Runtime.InteropServices;

	[ComImport, TypeIdentifier, Guid("9036B027-A780-11D0-9B3D-0080C710EF95")]
	public interface IISMimeType
	{
		string MimeType
		{
			[DispId(4)]
			[return: MarshalAs(UnmanagedType.BStr)]
			get;
			[DispId(4)]
			[param: In, MarshalAs(UnmanagedType.BStr)]
			set;
		}

		string Extension
		{
			[DispId(5)]
			[return: MarshalAs(UnmanagedType.BStr)]
			get;
			[DispId(5)]
			[param: In, MarshalAs(UnmanagedType.BStr)]
			set;
		}
	}
}
