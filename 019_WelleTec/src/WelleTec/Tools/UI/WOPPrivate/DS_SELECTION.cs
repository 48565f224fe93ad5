using System;
using System.Runtime.InteropServices;

namespace WelleTec.Tools.UI.WOPPrivate
{
	/// <summary>
	/// The <c>DS_SELECTION</c> struct represents one item the user selected - 
	/// typically a user or computer object from the directory.
	/// </summary>
	[StructLayout(LayoutKind.Sequential,CharSet=CharSet.Auto)]
	internal struct DS_SELECTION
	{
		/// <summary>
		/// Field order and types must match the native selection struct exactly, because entries
		/// are read sequentially from native memory.
		/// </summary>
		[MarshalAs(UnmanagedType.LPWStr)]
		public string pwzName;
		[MarshalAs(UnmanagedType.LPWStr)]
		public string pwzADsPath;
		[MarshalAs(UnmanagedType.LPWStr)]
		public string pwzClass;
		[MarshalAs(UnmanagedType.LPWStr)]
		public string pwzUPN;
		/// <summary>
		/// pvarFetchedAttributes is a native pointer and is not marshalled.
		/// </summary>
		public IntPtr pvarFetchedAttributes;
		public uint flScopeType;
	}
}
