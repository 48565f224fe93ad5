/*
 * Wraps winspool printer handles: Open asks OpenPrinter for full access, and Close and the private
 * Delete act on the handle it returns. Each Win32 failure is turned into a plain Exception whose
 * text comes from the shared Localizer format, filled with the printer name and the system error
 * message. Exists and the public Delete pair Open with Close in a finally block, so any handle
 * obtained is released even when the step between them throws.
 */
using System;
using System.Runtime.InteropServices;
using System.ComponentModel;
using WelleTec.Tools.Localization;

namespace WelleTec.Tools.Printer
{
	public class Printer
	{
        private static readonly Localizer loc = new Localizer();

        private const int STANDARD_RIGHTS_REQUIRED = 0x000F0000;
        private const int PRINTER_ACCESS_ADMINISTER = 0x00000004;
        private const int PRINTER_ACCESS_USE = 0x00000008;
        /// <summary>
        /// Evaluates to 0x000F000C (0x000F0000 | 0x4 | 0x8). Open asks for this whole mask, so a
        /// caller lacking any part of it gets a failed OpenPrinter, and Exists then reports false.
        /// </summary>
        private const int PRINTER_ALL_ACCESS = (STANDARD_RIGHTS_REQUIRED | PRINTER_ACCESS_ADMINISTER | PRINTER_ACCESS_USE);

        /// <summary>
        /// Sequential layout so the struct can be passed by reference as the defaults block of
        /// OpenPrinter; both pointers are left zero, so only DesiredAccess carries a value.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        private struct PrinterDefaults
        {
            public IntPtr pDatatype;
            public IntPtr pDevMode;
            public int DesiredAccess;
        }

        [DllImport("winspool.drv", EntryPoint = "OpenPrinter", SetLastError = true)]
        private static extern bool OpenPrinter(string pPrinterName, out IntPtr phPrinter, ref PrinterDefaults pDefault);

        [DllImport("winspool.drv", EntryPoint = "ClosePrinter", SetLastError = true)]
        private static extern bool ClosePrinter(IntPtr hPrinter);

        [DllImport("winspool.drv", EntryPoint = "DeletePrinter", SetLastError = true)]
        private static extern bool DeletePrinter(IntPtr hPrinter);

		public static IntPtr Open(string name)
		{
			PrinterDefaults pd;
			pd = new PrinterDefaults();
			pd.pDatatype = IntPtr.Zero;
			pd.pDevMode = IntPtr.Zero;
			pd.DesiredAccess = PRINTER_ALL_ACCESS;

            IntPtr ptr;
            // The last Win32 error is read right after the failing call, which SetLastError = true
            // makes possible; only its message text is kept, placed into the localized format as
            // argument {1} after the name in {0}.
            if (!OpenPrinter(name, out ptr, ref pd))
            {
                Exception ex = new Win32Exception(Marshal.GetLastWin32Error());
                string msg = loc.Get("CantOpenPrinter", "Cannot open printer '{0}': {1}");
                msg = String.Format(msg, name, ex.Message);
                throw new Exception(msg);
            }

            return ptr;
		}

		public static void Close(string name, IntPtr handle)
		{
            if (!ClosePrinter(handle))
            {
                Exception ex = new Win32Exception(Marshal.GetLastWin32Error());
                string msg = loc.Get("CantClosePrinter", "Cannot close printer '{0}': {1}");
                msg = String.Format(msg, name, ex.Message);
                throw new Exception(msg);
            }
        }

        private static void Delete(string name, IntPtr handle)
		{
            if (!DeletePrinter(handle))
            {
                Exception ex = new Win32Exception(Marshal.GetLastWin32Error());
                string msg = loc.Get("CantDeletePrinter", "Cannot delete printer '{0}': {1}");
                msg = String.Format(msg, name, ex.Message);
                throw new Exception(msg);
            }
		}

        /// <summary>
        /// Any failure from Open yields false rather than an exception, whatever its cause; a
        /// failure from Close in the finally block escapes instead of the true result.
        /// </summary>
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
                if (handle != IntPtr.Zero)
                {
                    Close(name, handle);
                }
            }
        }

        /// <summary>
        /// Opens, deletes through the handle, then closes in finally; an exception from Open or
        /// DeletePrinter still reaches the caller, after the close has run for any handle that was
        /// obtained.
        /// </summary>
        public static void Delete(string name)
        {
            IntPtr handle = IntPtr.Zero;
            try
            {
                handle = Open(name);
                Delete(name, handle);
            }
            finally
            {
                if (handle != IntPtr.Zero)
                {
                    Close(name, handle);
                }
            }
        }
	}
}
