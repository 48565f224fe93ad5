/*
 * Managed layout of a native object picker scope record; Sequential layout keeps the field order
 * and the two strings marshal as wide-character pointers, so fields must not be reordered.
 */
using System;
using System.Runtime.InteropServices;

namespace WelleTec.Tools.UI.WOPPrivate
{
	/// <summary>
	/// Wrapper for native struct.
	/// </summary>
	[StructLayout(LayoutKind.Sequential,CharSet=CharSet.Auto)]
	[Serializable()] 
	internal struct DSOP_SCOPE_INIT_INFO    
	{
		public uint cbSize;
		public uint flType;
		public uint flScope;
		[MarshalAs(UnmanagedType.Struct)]
		public DSOP_FILTER_FLAGS FilterFlags;
		[MarshalAs(UnmanagedType.LPWStr)]
		public string pwzDcName;
		[MarshalAs(UnmanagedType.LPWStr)]
		public string pwzADsPath; 
		public uint hr;
	}
}
