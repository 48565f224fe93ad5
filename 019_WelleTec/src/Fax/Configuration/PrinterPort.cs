/*
 * Wraps the Windows print spooler API to list local printers and ports, create a port and a
 * printer, install a driver, and read or change a printer's driver and port. Every spooler query
 * follows the same two-call pattern: it asks for the needed byte count with an empty buffer,
 * allocates that many bytes of unmanaged memory, and calls again to fill it. It then copies the
 * records out with Marshal.PtrToStructure before freeing the buffer. AddPrinter relies on
 * DoesPortExist and AddPort so that a missing port is created first. An empty port name falls back
 * to the fax pipe in DefaultPort in both AddPrinter and DoesPortExist.
 */
using System;
using System.Runtime.InteropServices;
using System.Diagnostics;
using Fax.Diagnostics;
using Fax.Localization;
using System.Security.AccessControl;
using System.Management;
using System.Management.Automation;
using System.Management.Automation.Runspaces;
using System.ComponentModel;

namespace Fax.Configuration
{
    public class PrinterPort
    {
        #region Win32 API Declerations

        /// <summary>
        /// Shared by all methods of the class; AddPrinterDriver and AddPrinter write their progress
        /// and native failures here instead of throwing.
        /// </summary>
        static readonly Log PrinterLog = new Log("PrinterPort", "Installs a printer");

        // the handle to a printer
        [DllImport("winspool.drv", SetLastError = true, CallingConvention = CallingConvention.StdCall)]
        static extern bool ClosePrinter(IntPtr hPrinter);

        [DllImport("winspool.drv", SetLastError = true, CharSet = CharSet.Auto)]
        static extern bool GetPrinter(IntPtr hPrinter,
               int dwLevel, IntPtr pPrinter, int dwBuf, out int dwNeeded);

        // the windows named pipe for the fax printer
        const string DefaultPort = "\\\\.\\pipe\\fax";

        /// <summary>
        /// Win32 error code for a buffer that is too small; EnumPrinters treats only this code as
        /// the expected result of its sizing call and throws on any other.
        /// </summary>
        const int ErrorInsufficientBuffer = 122;

        // Security
        const int PrinterAccessAdminister = 0x00000004;
        const int PrinterAccessUse = 0x00000008;

        const int StandardRightsRequired = 0x000F0000;

        /// <summary>
        /// Access mask requested by every OpenPrinter call here: 0x000F0000 | 0x4 | 0x8 =
        /// 0x000F000C, which combines the standard rights with administer and use access.
        /// </summary>
        const int PrinterAllAccess = (StandardRightsRequired | PrinterAccessAdminister | PrinterAccessUse);

        /// <summary>
        /// Returns a BOOL as int, which callers widen to Int64 and compare with 0 or 1. phPrinter
        /// receives the handle that is then passed to GetPrinter, SetPrinter, DeletePrinter and
        /// ClosePrinter.
        /// </summary>
        [DllImport("winspool.drv", CharSet=CharSet.Auto, SetLastError=true)]
        private static extern int OpenPrinter(
            string pPrinterName,
            out IntPtr phPrinter, 
            ref PRINTER_DEFAULTS pDefault); 

        /// <summary>
        /// Called here only with level 2 and command 0, which applies the PRINTER_INFO_2 record in
        /// the buffer to the open printer.
        /// </summary>
        [DllImport("winspool.drv", CharSet=CharSet.Auto, SetLastError=true)]
        private static extern bool SetPrinter(
            IntPtr hPrinter, 
            int level, 
            IntPtr pPrinter, 
            int command); 

        /// <summary>
        /// Passed by reference to OpenPrinter; every caller leaves PDatatype null and PDevMode zero
        /// and sets DesiredAccess to PrinterAllAccess.
        /// </summary>
        private struct PRINTER_DEFAULTS 
        {
            public string PDatatype;
            public IntPtr PDevMode;
            public int DesiredAccess;
        } 

        /// <summary>
        /// Takes a handle opened with OpenPrinter; the public DeletePrinter(string) reaches this
        /// overload because its argument is an IntPtr.
        /// </summary>
        [DllImport("winspool.drv", CharSet=CharSet.Auto, SetLastError=true)] 
        private static extern int DeletePrinter(IntPtr hPrinter); 

        // Declare the API to get the list of printers.
        [DllImport("winspool.drv", PreserveSig=true, SetLastError=true, CharSet=CharSet.Auto)]
        private static extern bool EnumPrinters
            (PrinterEnumFlags flags, string name, uint level, IntPtr pPrinterEnum, uint cbBuf,
            ref uint pcbNeeded, ref uint pcReturned);

        // Set printer attributes such as shared.
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Auto)]
        public struct PRINTER_INFO_2
        {
            /// <summary>
            /// Field order and types mirror the native level-2 record and must not change, because
            /// EnumPrinters steps through the returned buffer by Marshal.SizeOf of this struct. For
            /// example, 13 pointer fields plus 8 four-byte fields give 136 bytes per record in a
            /// 64-bit process, so the third record starts at byte 272.
            /// </summary>
            [MarshalAs(UnmanagedType.LPTStr)]
            public string PServerName;
            [MarshalAs(UnmanagedType.LPTStr)]
            public string PPrinterName;
            [MarshalAs(UnmanagedType.LPTStr)]
            public string PShareName;
            [MarshalAs(UnmanagedType.LPTStr)]
            public string PPortName;
            [MarshalAs(UnmanagedType.LPTStr)]
            public string PDriverName;
            [MarshalAs(UnmanagedType.LPTStr)]
            public string PComment;
            [MarshalAs(UnmanagedType.LPTStr)]
            public string PLocation;
            /// <summary>
            /// Unlike the string fields, PDevMode and PSecurityDescriptor are kept as raw addresses
            /// into the unmanaged buffer they were read from rather than converted to managed
            /// objects.
            /// </summary>
            public IntPtr PDevMode;
            [MarshalAs(UnmanagedType.LPTStr)]
            public string PSepFile;
            [MarshalAs(UnmanagedType.LPTStr)]
            public string PPrintProcessor;
            [MarshalAs(UnmanagedType.LPTStr)]
            public string PDatatype;
            [MarshalAs(UnmanagedType.LPTStr)]
            public string PParameters;
            public IntPtr PSecurityDescriptor;
            /// <summary>
            /// The enum's int underlying type gives this field the same four bytes as the native
            /// DWORD, so AddPrinter can OR the shared flag in directly.
            /// </summary>
            public PrinterAttributeFlags Attributes;
            public int Priority;
            public int DefaultPriority;
            public int StartTime;
            public int UntilTime;
            public int Status;
            public int CJobs;
            public int AveragePPM;
        } 

        /// <summary>
        /// A null pName targets the local machine. On success the returned handle must be closed;
        /// on failure it is IntPtr.Zero and the reason is in the last Win32 error.
        /// </summary>
        [DllImport("winspool.drv", CharSet=CharSet.Auto, SetLastError=true)]
        private static extern IntPtr AddPrinter(
            string pName, 
            uint level,
            [In] ref PRINTER_INFO_2 pPrinter);


        /// <summary>
        /// Takes a PORT_INFO_1 holding the new port name, plus the name of the port monitor that
        /// creates the port; AddPort always passes the "Local Port" monitor.
        /// </summary>
        [DllImport("winspool.drv", CharSet=CharSet.Auto, SetLastError=true)]
        static extern bool AddPortEx(string pName, int level, ref PORT_INFO_1 lpBuffer, string lpMonitorName); 
        
        /// <summary>
        /// Level-1 port record holding only the port name, which is the input shape AddPortEx is
        /// called with here.
        /// </summary>
        public struct PORT_INFO_1 
        {
            [MarshalAs(UnmanagedType.LPTStr)]
            public string pName;
        }

        /// <summary>
        /// Level-2 record returned by EnumPorts. GetAvailablePorts advances through the buffer by
        /// Marshal.SizeOf of this struct, so the internal Reserved field must stay to keep that
        /// size: 3 pointers plus 2 ints make 32 bytes in a 64-bit process.
        /// </summary>
        public struct PORT_INFO_2
        {
            [MarshalAs(UnmanagedType.LPTStr)]
            public string pPortName;
            [MarshalAs(UnmanagedType.LPTStr)]
            public string pMonitorName;
            [MarshalAs(UnmanagedType.LPTStr)]
            public string pDescription;
            public PortType fPortType;
            internal int Reserved;
        } 

        /// <summary>
        /// Bit flags, so one port can report several capabilities at once, such as write | read =
        /// 0x3.
        /// </summary>
        [Flags]
        public enum PortType
        {
            write = 0x1,
            read = 0x2,
            redirected = 0x4,
            net_attached = 0x8,
        }               

        [Flags]
        public enum PrinterAttributeFlags
        {
            PRINTER_ATTRIBUTE_QUEUED = 0x00000001,
            PRINTER_ATTRIBUTE_DIRECT = 0x00000002,
            PRINTER_ATTRIBUTE_DEFAULT = 0x00000004,
            PRINTER_ATTRIBUTE_SHARED = 0x00000008,
            PRINTER_ATTRIBUTE_NETWORK = 0x00000010,
            PRINTER_ATTRIBUTE_HIDDEN = 0x00000020,
            PRINTER_ATTRIBUTE_LOCAL = 0x00000040,
        }

        [DllImport("winspool.drv", SetLastError = true, CharSet = CharSet.Auto)]
        static extern bool EnumPorts(string pName, int level, IntPtr lpbPorts, int cbBuf, ref int pcbNeeded, ref int pcReturned);

        /// <summary>
        /// Selects which printers EnumPrinters returns. PRINTER_ENUM_CONNECTIONS and
        /// PRINTER_ENUM_FAVORITE share 0x4, so once combined into a value the two cannot be told
        /// apart.
        /// </summary>
        [Flags]
        public enum PrinterEnumFlags
        {
            PRINTER_ENUM_DEFAULT = 0x00000001,
            PRINTER_ENUM_LOCAL = 0x00000002,
            PRINTER_ENUM_CONNECTIONS = 0x00000004,
            PRINTER_ENUM_FAVORITE = 0x00000004,
            PRINTER_ENUM_NAME = 0x00000008,
            PRINTER_ENUM_REMOTE = 0x00000010,
            PRINTER_ENUM_SHARED = 0x00000020,
            PRINTER_ENUM_NETWORK = 0x00000040,
            PRINTER_ENUM_EXPAND = 0x00004000,
            PRINTER_ENUM_CONTAINER = 0x00008000,
            PRINTER_ENUM_ICONMASK = 0x00ff0000,
            PRINTER_ENUM_ICON1 = 0x00010000,
            PRINTER_ENUM_ICON2 = 0x00020000,
            PRINTER_ENUM_ICON3 = 0x00040000,
            PRINTER_ENUM_ICON4 = 0x00080000,
            PRINTER_ENUM_ICON5 = 0x00100000,
            PRINTER_ENUM_ICON6 = 0x00200000,
            PRINTER_ENUM_ICON7 = 0x00400000,
            PRINTER_ENUM_ICON8 = 0x00800000,
            PRINTER_ENUM_HIDE = 0x01000000,
        }
        #endregion

        // returns list of printers
        public static PRINTER_INFO_2[] EnumPrinters(PrinterEnumFlags flags)
        {
            // In the sizing pass, the first native call gets a null buffer of length 0 so that
            // cbNeeded receives the required byte count; the call succeeds at that point only when
            // there is nothing to return.
            uint cbNeeded = 0;
            uint cReturned = 0;

            //
            // Figure out how big an array we will need
            //
            if (EnumPrinters(flags, null, 2, IntPtr.Zero, 0,
                ref cbNeeded, ref cReturned))
            {
                //
                // No printers
                //
                return new PRINTER_INFO_2[0];
            }

            // Read right after the native call, because any later interop call could overwrite the
            // thread's last error.
            int lastWin32Error = Marshal.GetLastWin32Error();
            // Any other error from the sizing pass skips allocation and goes straight to the
            // Win32Exception at the end.
            if (lastWin32Error == ErrorInsufficientBuffer)
            {
                //
                // Allocate enough space for printer information.
                //
                IntPtr pPrinterEnum = Marshal.AllocHGlobal((int)cbNeeded);

                //
                // The second call returns the printer information.
                //
                if (EnumPrinters(flags, null, 2, pPrinterEnum, cbNeeded,
                    ref cbNeeded, ref cReturned))
                {
                    // cReturned counts records, not bytes; the same buffer also holds the strings
                    // those records point to, which is why cbNeeded is larger than cReturned times
                    // the record size.
                    PRINTER_INFO_2[] printerInfo2 =
                        new PRINTER_INFO_2[cReturned];

                    Int64 ptr = pPrinterEnum.ToInt64();
                    Type type = typeof(PRINTER_INFO_2);
                    int offset = Marshal.SizeOf(type);

                    for (int i = 0; i < cReturned; i++)
                    {
                        // PtrToStructure turns each LPTStr field into a managed string, so the
                        // names remain usable after the FreeHGlobal below.
                        printerInfo2[i] = (PRINTER_INFO_2)Marshal.PtrToStructure(
                            new System.IntPtr(ptr), type);
                        ptr += offset;
                    }

                    Marshal.FreeHGlobal(pPrinterEnum);
                    return printerInfo2;
                }
                else
                {
                    lastWin32Error = Marshal.GetLastWin32Error();
                }
            }

            // Reached after an unexpected sizing error or a failed second call, carrying whichever
            // error code was read last.
            throw new Win32Exception(lastWin32Error);
        }

        /// <summary>
        /// Creates a port on the local machine through the local port monitor and returns the
        /// native success flag. On false the reason stays in the last Win32 error, which AddPrinter
        /// reads immediately afterwards.
        /// </summary>
        public static bool AddPort(string portName)
        {
            PORT_INFO_1 pi1 = new PORT_INFO_1();

            pi1.pName = portName;

            return AddPortEx(null, 1, ref pi1, "Local Port");
            
        }

        /// <summary>
        /// Enumerates local printers only and compares names with ==, so the match is exact and
        /// case-sensitive; EnumPrinters throws Win32Exception if the spooler query fails.
        /// </summary>
        public static bool DoesPrinterExist(string printerName)
        {
            PrinterEnumFlags printEnumFlags = 0;
            printEnumFlags = printEnumFlags | PrinterEnumFlags.PRINTER_ENUM_LOCAL;

            // list available printers
            PRINTER_INFO_2[] pInfo = EnumPrinters(printEnumFlags);

            foreach (PRINTER_INFO_2 item in pInfo)
            {
                if (item.PPrinterName == printerName)
                    return true;
            }
            return false;
        }

        /// <summary>
        /// A null or empty name is replaced by DefaultPort before the search, the same default
        /// AddPrinter applies, so both agree on which port is meant. The comparison is an exact,
        /// case-sensitive match against each returned port name.
        /// </summary>
        public static bool DoesPortExist(string portName)
        {
            if (String.IsNullOrEmpty(portName))
                portName = PrinterPort.DefaultPort;

            PORT_INFO_2[] pInfo = GetAvailablePorts("");

            foreach (PORT_INFO_2 item in pInfo)
            {
                if (item.pPortName == portName)
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Uses the same size-then-fill pattern as EnumPrinters, but only Size is taken from the
        /// first call and its return value is not examined. The buffer is freed in finally on every
        /// path, including exceptions from PtrToStructure. Returns null when the second EnumPorts
        /// call fails.
        /// </summary>
        public static PORT_INFO_2[] GetAvailablePorts(string servername)
        {
            int Size = 0;
            int NoOfPortInfos = 0;
            IntPtr PortsInfos = IntPtr.Zero;

            PORT_INFO_2[] PortInfos = null;

            EnumPorts(servername, 2, PortsInfos, 0, ref Size, ref NoOfPortInfos);

            try
            {
                // Allocates Size + 1 bytes, so a Size of 0 still produces a 1-byte buffer.
                PortsInfos = Marshal.AllocHGlobal(Size + 1);

                bool Success = EnumPorts(servername, 2, PortsInfos, Size, ref Size, ref NoOfPortInfos);
                if (Success == true)
                {
                    IntPtr pPorts = PortsInfos;

                    PortInfos = new PORT_INFO_2[NoOfPortInfos];

                    for (int i = 0; i < NoOfPortInfos; i++)
                    {
                        PortInfos[i] = (PORT_INFO_2)Marshal.PtrToStructure(pPorts, typeof(PORT_INFO_2));
                        // Advances one record at a time; in a 64-bit process each step is 32
                        // bytes, so port i starts at byte i * 32.
                        pPorts = (IntPtr)(pPorts.ToInt64() + Marshal.SizeOf(typeof(PORT_INFO_2)));
                    }
                }
                return PortInfos;
            }
            finally
            {
                if (PortsInfos != IntPtr.Zero)
                    Marshal.FreeHGlobal(PortsInfos);
            }
        }
        
        /// <summary>
        /// Installs a printer driver by running rundll32 printui.dll,PrintUIEntry with /ia and the
        /// driver name after /m. Double quotes are removed from the name so it stays inside the
        /// single quoted argument, and a null name becomes an empty one.
        /// </summary>
        public static bool AddPrinterDriver(string driverName)
        {
            ProcessStartInfo psi = new ProcessStartInfo("rundll32.exe",
                    string.Format("printui.dll,PrintUIEntry /ia /m \"{0}\"", (driverName ?? string.Empty).Replace("\"", string.Empty)))
            {
                // Standard output is redirected so it can be written to the log; redirection is
                // only allowed when UseShellExecute is false.
                RedirectStandardOutput = true,
                UseShellExecute = false,
                CreateNoWindow = false
            };

            System.Diagnostics.Process p = new System.Diagnostics.Process() { StartInfo = psi };

            try
            {
                p.Start();
                // ReadToEnd blocks until the child process closes its standard output, so the
                // method waits for the install step before logging.
                string output = p.StandardOutput.ReadToEnd();
                PrinterLog.Info(LogLevel.Verbose,
                    (string)new LocalizedString(typeof(PrinterPort), "AddDriverReturned", "Adding printer driver returned: ") + output);

                // True means the process started and its output was read; the child's exit code is
                // not examined.
                return true; 
            }
            catch (Exception)
            {
                // Reached when the process cannot be started or its output cannot be read; the
                // failure is logged with the driver name and reported as false rather than thrown.
                PrinterLog.Error(LogLevel.Critical,
                    new LocalizedString(typeof(PrinterPort), "AddDriverError", "Cannot install the '{0}' driver."), driverName);

                return false;
            }
        }

        /// <summary>
        /// Builds a level-2 printer record, makes sure its port exists, then asks the spooler to
        /// create the printer. The share name is always the printer name, but it only matters when
        /// isShared sets the shared attribute. Native failures are logged and reported as false.
        /// </summary>
        public static bool AddPrinter(string printerName, string driverName, string portName, bool isShared)
        {
            if (string.IsNullOrEmpty(portName))
                portName = PrinterPort.DefaultPort;

            // setup the properties in structure for the print to be added
            PRINTER_INFO_2 printerInfo2 = new PRINTER_INFO_2();
            printerInfo2.PPrinterName = printerName;
            printerInfo2.PShareName = printerName;
            printerInfo2.PPortName = portName;
            printerInfo2.PDriverName = driverName;
            printerInfo2.PPrintProcessor = "WinPrint";
            printerInfo2.PDatatype = "RAW";
            printerInfo2.PComment = "Fax Printer";
            if (isShared == true)
                printerInfo2.Attributes = printerInfo2.Attributes | PrinterAttributeFlags.PRINTER_ATTRIBUTE_SHARED;
            
            // Go ahead add the printer.
            bool ret = false;

            // A failed AddPort is only logged and execution continues to AddPrinter, whose own
            // error handling reports a port that is still missing.
            if (false == DoesPortExist(portName))
            {
                if (PrinterPort.AddPort(portName) == false)
                {
                    // Read before the localized string and log calls run, since they could change
                    // the last error.
                    int error = Marshal.GetLastWin32Error();
                    string failMessage = (string)new LocalizedString(typeof(PrinterPort), "AddPortFailed",
                        "AddPort failed with {0}");
                    PrinterLog.Error(LogLevel.Diagnostic, string.Format(failMessage, error));
                }
            }
            // A null server name creates the printer on the local machine at level 2.
            IntPtr hprinter = AddPrinter(null, 2, ref printerInfo2);
            if (hprinter == IntPtr.Zero)
            {
                // The switch maps known spooler codes to specific log messages; only case 0 treats
                // a null handle as success.
                int lastError = Marshal.GetLastWin32Error();
                switch (lastError)
                {
                    // success - Note: Shouldn't get here as already checked that printer
                    // doesn't exist.
                    case 0:
                        PrinterLog.Info(LogLevel.Verbose, new LocalizedString(typeof(PrinterPort), "AddPrinterSuccess", "Printer was created successfully"));
                        ret = true;
                        break;
                    case 1796:
                        // error port unknown
                        PrinterLog.Error(LogLevel.Critical, new LocalizedString(typeof(PrinterPort), "AddPrinterPortUnknown", "The specified port is unknown"));
                        break;
                    case 1797:
                        // driver unkown
                        PrinterLog.Error(LogLevel.Critical, new LocalizedString(typeof(PrinterPort), "AddPrinterDriverUnknown", "Printer driver is unknown or not loaded"));
                        break;
                    case 1798:
                        // print processor unkown
                        PrinterLog.Error(LogLevel.Critical, new LocalizedString(typeof(PrinterPort), "AddPrinterProcessorUnknown", "The print processor is unknown"));
                        break;
                    case 1801:
                        // The printer name is invalid.
                        PrinterLog.Error(LogLevel.Critical, new LocalizedString(typeof(PrinterPort), "AddPrinterNameInvalid", "Printer name is invalid"));
                        break;
                    case 1802:
                        // Printer name already exists.
                        PrinterLog.Error(LogLevel.Critical, new LocalizedString(typeof(PrinterPort), "AddPrinterNameExists", "Printer name already exists"));
                        break;
                    default:
                        // An error occurred.
                        PrinterLog.Error(LogLevel.Critical, (string)new LocalizedString(typeof(PrinterPort), "AddPrinterError", "An error occurred. Errorcode: ") + lastError);
                        break;
                }
            }
            else
            {
                // A non-null handle counts as success; it is needed only to confirm creation, so
                // it is closed here.
                PrinterLog.Info(LogLevel.Verbose, new LocalizedString(typeof(PrinterPort), "AddPrinterExists", "Printer was created successfully. May Already Exist."));
                ret = true;
                ClosePrinter(hprinter);				
            }            
            return ret; 
        }

        /// <summary>
        /// Opens the printer with full access and deletes it when the open returns 1, then closes
        /// the handle in both cases. Any exception is rethrown as a Win32Exception whose message
        /// includes the printer name and the original message.
        /// </summary>
        public static void DeletePrinter(String printerName)
        {
            PRINTER_DEFAULTS pdefaults;
            pdefaults.PDatatype = null;
            pdefaults.PDevMode = IntPtr.Zero;
            pdefaults.DesiredAccess = PrinterAllAccess;

            try
            {
                IntPtr hprinter;
                Int64 rc = Convert.ToInt64(PrinterPort.OpenPrinter(printerName, out hprinter, ref pdefaults));
                // OpenPrinter's BOOL must be exactly 1 for the delete to run; any other value
                // skips it.
                if (rc == 1)
                    DeletePrinter(hprinter);
                ClosePrinter(hprinter);				
            }
            catch (Exception ex)
            {
                string error = (string)new LocalizedString(typeof(PrinterPort), "DeletePrinterFailed",
                    "Delete printer setting cannot open printer {0}. Error:{1}");
                error = string.Format(error, printerName, ex.Message);
                throw new Win32Exception(error);
            }        
        }

        /// <summary>
        /// Returns the driver name from the printer's level-2 record, or an empty string when the
        /// printer cannot be opened or reports a zero size. The finally block closes the handle and
        /// frees the buffer even on the early return inside try.
        /// </summary>
        public static string GetPrinterDriver(string printerName)
        {
            string ret="";
            PRINTER_DEFAULTS pdefaults;
            pdefaults.PDatatype = null;
            pdefaults.PDevMode = IntPtr.Zero;
            pdefaults.DesiredAccess = PrinterAllAccess;

            IntPtr hprinter;
            Int64 rc = Convert.ToInt64(PrinterPort.OpenPrinter(printerName, out hprinter, ref pdefaults));
            
            if (rc == 0)
                return ret;

            IntPtr pInfo= IntPtr.Zero;
            try
            {
                int needed;				
                // Sizing call with a null buffer; its false return is expected and ignored, and
                // only needed is used.
                PrinterPort.GetPrinter(hprinter, 2, IntPtr.Zero, 0, out needed);
                if (needed == 0)
                    return "";
                
                pInfo = Marshal.AllocHGlobal(needed);				
                bool success = PrinterPort.GetPrinter(hprinter, 2, pInfo, needed, out needed);
                // When the second call fails, the method falls through to return the empty default
                // instead of throwing.
                if (success == true)
                {
                    object structure = Marshal.PtrToStructure(pInfo,typeof(PRINTER_INFO_2));
                    ret = ((PRINTER_INFO_2)structure).PDriverName;                    
                }												
            }
            catch (Exception ex)
            {
                // Any exception from sizing, allocation or copying is rethrown as a Win32Exception
                // whose message names the printer.
                string error = (string)new LocalizedString(typeof(PrinterPort), "ModifyPrinterFailed",
                    "Modifying printer settings failed {0}. Error:{1}");
                error = string.Format(error, printerName, ex.Message);
                throw new Win32Exception(error);  
            }
            finally
            {
                PrinterPort.ClosePrinter(hprinter);
                if (pInfo != IntPtr.Zero)
                    Marshal.FreeHGlobal(pInfo);
            }
            return ret;
        }

        /// <summary>
        /// Follows the same open, size, fill and copy sequence as GetPrinterDriver but returns the
        /// port name field; an unopenable printer or a zero size yields an empty string.
        /// </summary>
        public static string GetPrinterPortName(string printerName)
        {
            string ret = "";
            PRINTER_DEFAULTS pdefaults;
            pdefaults.PDatatype = null;
            pdefaults.PDevMode = IntPtr.Zero;
            pdefaults.DesiredAccess = PrinterAllAccess;

            IntPtr hprinter;
            Int64 rc = Convert.ToInt64(PrinterPort.OpenPrinter(printerName, out hprinter, ref pdefaults));

            if (rc == 0)
                return ret;

            IntPtr pInfo = IntPtr.Zero;
            try
            {
                int needed;
                PrinterPort.GetPrinter(hprinter, 2, IntPtr.Zero, 0, out needed);
                if (needed == 0)
                    return "";

                pInfo = Marshal.AllocHGlobal(needed);
                bool success = PrinterPort.GetPrinter(hprinter, 2, pInfo, needed, out needed);
                if (success == true)
                {
                    object structure = Marshal.PtrToStructure(pInfo, typeof(PRINTER_INFO_2));
                    ret = ((PRINTER_INFO_2)structure).PPortName;
                }
            }
            catch (Exception ex)
            {
                string error = (string)new LocalizedString(typeof(PrinterPort), "ModifyPrinterFailed",
                    "Modifying printer settings failed {0}. Error:{1}");
                error = string.Format(error, printerName, ex.Message);
                throw new Win32Exception(error);
            }
            finally
            {
                PrinterPort.ClosePrinter(hprinter);
                if (pInfo != IntPtr.Zero)
                    Marshal.FreeHGlobal(pInfo);
            }
            return ret;
        }
        
        /// <summary>
        /// Reads the printer's current level-2 record, replaces only the driver and port names, and
        /// writes the whole record back with SetPrinter, so every other setting keeps the value the
        /// spooler reported. Returns false when the open, sizing, read or SetPrinter step fails;
        /// exceptions become Win32Exception.
        /// </summary>
        public static bool ModifyPrinterSettings(String printerName,string driverName,string portName)
        {
            // Set attributes for the printer
            PRINTER_DEFAULTS pdefaults;
            pdefaults.PDatatype = null;
            pdefaults.PDevMode = IntPtr.Zero;
            pdefaults.DesiredAccess = PrinterAllAccess;

            IntPtr hprinter;
            Int64 rc = Convert.ToInt64(PrinterPort.OpenPrinter(printerName, out hprinter, ref pdefaults));

            if (rc == 0)
                return false;

            IntPtr pInfo = IntPtr.Zero;
            try
            {

                int needed;
                PrinterPort.GetPrinter(hprinter, 2, IntPtr.Zero, 0, out needed);
                if (needed == 0)
                    return false;

                pInfo = Marshal.AllocHGlobal(needed);
                bool success = PrinterPort.GetPrinter(hprinter, 2, pInfo, needed, out needed);
                if (success == false)
                    return false;

                PRINTER_INFO_2 pInfo2 = (PRINTER_INFO_2)Marshal.PtrToStructure(pInfo, typeof(PRINTER_INFO_2));
                pInfo2.PDriverName = driverName;
                pInfo2.PPortName = portName;
                // Writes the edited record back into the buffer GetPrinter filled; the buffer must
                // stay allocated until SetPrinter returns because raw pointer fields such as
                // PDevMode still refer into it.
                Marshal.StructureToPtr(pInfo2, pInfo, false);
                // Command 0 applies the level-2 data. SetPrinter's bool is converted to 0 or 1 and
                // stored back in rc, which becomes the result.
                rc = Convert.ToInt64(PrinterPort.SetPrinter(hprinter, 2, pInfo, 0));
                return (rc != 0);

            }
            catch (Exception ex)
            {
                string error = (string)new LocalizedString(typeof(PrinterPort), "ModifyPrinterFailed",
                    "Modifying printer settings failed {0}. Error:{1}");
                error = string.Format(error, printerName, ex.Message);
                throw new Win32Exception(error);
            }
            finally
            {
                // Runs after the try's return value is computed, so the handle is closed and the
                // buffer freed on success, on the early false returns and on exceptions alike.
                PrinterPort.ClosePrinter(hprinter);
                if (pInfo != IntPtr.Zero)
                    Marshal.FreeHGlobal(pInfo);
            }
        }
    }
}
