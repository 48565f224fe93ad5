using System;

namespace WelleTec.Tools.UI.WOPPrivate
{
	/// <summary>
	/// Wrapper for native struct.
	/// </summary>
	internal struct FORMATETC
	{
		/// <summary>
		/// Field order must match the native struct. ptd is a native pointer.
		/// </summary>
		public ushort cfFormat;
		public IntPtr ptd;
		public uint dwAspect;
		public int lindex;
		public uint tymed;
	}
}
