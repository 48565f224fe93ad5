/*
 * Declares the Win32 calls the object picker dialog uses to lock, unlock and release the HGLOBAL
 * selection data it gets back from the picker.
 */
using System;
using System.Runtime.InteropServices;

namespace WelleTec.Tools.UI.WOPPrivate
{
	internal class PInvoke
	{
		[DllImport("kernel32.dll", EntryPoint = "GlobalLock")]
		public static extern IntPtr GlobalLock(IntPtr hMem);

		[DllImport("kernel32.dll", EntryPoint = "GlobalUnlock")]
		public static extern bool GlobalUnlock(IntPtr hMem);

		[DllImport("ole32.dll", EntryPoint = "ReleaseStgMedium")]
		public static extern void ReleaseStgMedium([In, MarshalAs(UnmanagedType.Struct)] ref STGMEDIUM pmedium);

		public PInvoke()
		{
		}
	}
}
