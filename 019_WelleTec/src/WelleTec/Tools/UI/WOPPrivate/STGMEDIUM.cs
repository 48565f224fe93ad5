/*
 * Storage medium filled by IDataObject.GetData: tymed names the kind of medium and hGlobal carries
 * its handle.
 */
using System;
using System.Runtime.InteropServices;

namespace WelleTec.Tools.UI.WOPPrivate
{
	/// <summary>
	/// Wrapper for native struct.
	/// </summary>
	internal struct STGMEDIUM
	{
		[MarshalAs(UnmanagedType.U4)]
		public uint tymed;
		public IntPtr hGlobal;
		[MarshalAs(UnmanagedType.IUnknown)]
		public object pUnkForRelease;
	}
}
