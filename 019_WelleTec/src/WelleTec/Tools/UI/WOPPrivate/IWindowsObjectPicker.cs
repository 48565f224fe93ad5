/*
 * Object picker COM interface: Initialize with setup info, then InvokeDialog shows the dialog and
 * yields an IDataObject.
 */
using System;
using System.Runtime.InteropServices;

namespace WelleTec.Tools.UI.WOPPrivate
{
	[ComImport, Guid("0C87E64E-3B7A-11D2-B9E0-00C04FD8DBF7"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)] 
	internal interface IWindowsObjectPicker
	{
		void Initialize(ref DSOP_INIT_INFO pInitInfo);
        void InvokeDialog(IntPtr HWND, out IDataObject lpDataObject);
	}
}
