/*
 * Checks whether a named printer exists, and deletes printers, through the Windows spooler API in
 * winspool.drv. Each public method opens a handle with full administrative access, does its work,
 * and closes the handle in a finally block whenever one was obtained. The private Open, Close and
 * Delete wrappers turn a false return into an Exception whose message is a localized template
 * filled with the printer name and the Win32 error text. Exists treats any failure to open,
 * including denied access, as absence.
 */
using System;
using System.Runtime.InteropServices;
using System.ComponentModel;

namespace WelleTec.Tools
{
	public class Printer
	{
		private static readonly Localizer loc = new Localizer();

		private struct PrinterDefaults
		{
			public IntPtr pDatatype;
			public IntPtr pDevMode;
			public int DesiredAccess;
		}

		[DllImport("winspool.drv", SetLastError=true)]
		private static extern bool OpenPrinter(String pPrinterName, out IntPtr phPrinter, ref PrinterDefaults pDefault);

		[DllImport("winspool.drv", SetLastError=true)]
		private static extern bool ClosePrinter(IntPtr hPrinter);

		[DllImport("winspool.drv", SetLastError=true)]
		private static extern bool DeletePrinter(IntPtr hPrinter);

		private const int STANDARD_RIGHTS_REQUIRED = 0x000F0000;
		private const int PRINTER_ACCESS_ADMINISTER = 0x00000004;
		private const int PRINTER_ACCESS_USE		= 0x00000008;
		/// <summary>
		/// Combines to 0x000F0000 | 0x4 | 0x8 = 0x000F000C.
		/// </summary>
		private const int PRINTER_ALL_ACCESS		= ( STANDARD_RIGHTS_REQUIRED | PRINTER_ACCESS_ADMINISTER | PRINTER_ACCESS_USE );

		private static IntPtr Open(string name)
		{
			// Initialize a default structure (null-pointers and full access as the DesiredAccess)
			PrinterDefaults defaults = new PrinterDefaults();
			defaults.pDatatype = System.IntPtr.Zero;
			defaults.pDevMode = System.IntPtr.Zero;
			defaults.DesiredAccess = PRINTER_ALL_ACCESS;

			IntPtr handle;
			if ( !OpenPrinter(name, out handle, ref defaults) ) 
			{
				// The error code is read immediately after the failed call; SetLastError=true on
				// the import is what makes it available here.
				Win32Exception ex = new Win32Exception(Marshal.GetLastWin32Error());

				string msg = loc.Get("CantOpenPrinter", "Cannot open printer '{0}': {1}");
				msg = string.Format(msg, name, ex.Message);
				throw new Exception(msg);
			}
			return handle;
		}

		private static void Close(string name, IntPtr handle)
		{
			if ( !ClosePrinter(handle) ) 
			{
				Win32Exception ex = new Win32Exception(Marshal.GetLastWin32Error());
				string msg = loc.Get("CantClosePrinter", "Cannot close printer '{0}': {1}");
				msg = string.Format(msg, name, ex.Message);
				throw new Exception(msg);
			}
		}

		private static void Delete(string name, IntPtr handle)
		{
			if ( !DeletePrinter(handle) ) 
			{
				Win32Exception ex = new Win32Exception(Marshal.GetLastWin32Error());
				string msg = loc.Get("CantDeletePrinter", "Cannot delete printer '{0}': {1}");
				msg = string.Format(msg, name, ex.Message);
				throw new Exception(msg);
			}
		}


		public static bool Exists(string name)
		{
			IntPtr handle = IntPtr.Zero;
			try
			{
				handle = Open(name);
				return true;
			}
			catch
			{
				return false;
			}
			finally
			{
				// The handle stays IntPtr.Zero when Open throws, so Close runs only for a handle
				// that was actually opened.
				if ( handle != IntPtr.Zero ) Close(name, handle);
			}
		}

		public static void Delete(string name)
		{
			IntPtr handle = IntPtr.Zero;
			try
			{
				handle = Open(name);
				// Resolves to the private two-argument overload, which calls DeletePrinter on the
				// open handle.
				Delete(name, handle);
			}
			finally
			{
				// The handle is closed both after a successful delete and when the delete throws.
				if ( handle != IntPtr.Zero ) Close(name, handle);
			}
		}
	}
}
