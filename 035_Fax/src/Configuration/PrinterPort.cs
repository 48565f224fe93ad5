/*
 * Wraps the Windows spooler API in winspool.drv to list, create, read, change and delete local
 * printers and to list and add ports, and it runs printui.dll through rundll32 to install drivers.
 * The query methods use the spooler's two-call pattern. A first call with no buffer reports the
 * byte size, the caller allocates unmanaged memory, and a second call fills it. The records are
 * then copied out with Marshal.PtrToStructure before the memory is freed. The methods that read or
 * change one printer open a handle with OpenPrinter and release it with ClosePrinter. AddPrinter
 * checks the port list first and adds a missing port before it creates the printer. Failures are
 * written to one shared static Log or rethrown as Win32Exception.
 */
using System;
using System.ComponentModel;
using System.Runtime.InteropServices;
using System.Diagnostics;

using Fax.Localization;
using Fax.Diagnostics;


namespace Fax.Configuration
{
    public class PrinterPort
    {
        /// <summary>
        /// Port for local fax server accessed via named pipe
        /// </summary>
        private const string DefaultPort = @"\\.\pipe\fax";
        /// <summary>
        /// Win32 error code the spooler sets when the supplied buffer is too small. EnumPrinters
        /// uses it to tell a plain size query apart from a real failure.
        /// </summary>
        private const int ErrorInsufficientBuffer = 122;

        //printer rights
        private const int PrinterAccessAdminister = 0x00000004;
        private const int PrinterAccessUse = 0x00000008;

        //printer default
        private const int StandardRightsRequired = 0x000F0000;
        /// <summary>
        /// Combined access mask 0x000F0000 | 0x4 | 0x8 = 0x000F000C, requested by every OpenPrinter
        /// call in this class.
        /// </summary>
        private const int PrinterAllAccess = StandardRightsRequired | PrinterAccessAdminister | PrinterAccessUse;

        #region internal variables

        //the log to use to write errors to
        private static readonly Log PrinterLog = new Log("PrinterPort", "Installs a printer");

        #endregion internal variables

        #region API Imports and Internal structure

        [DllImport("winspool.Drv", EntryPoint = "ClosePrinter", SetLastError = true, ExactSpelling = true, CallingConvention = CallingConvention.StdCall)]
        private static extern bool ClosePrinter(IntPtr hPrinter);

        [DllImport("winspool.drv", CharSet = CharSet.Auto, SetLastError = true)]
        private static extern bool GetPrinter(IntPtr hPrinter, Int32 dwLevel, IntPtr pPrinter, Int32 dwBuf, out Int32 dwNeeded);

        /// <summary>
        /// Returns nonzero on success. Callers widen the int to long and compare it against 0, or
        /// against 1 in DeletePrinter.
        /// </summary>
        [DllImport("winspool.drv", CharSet = CharSet.Auto, SetLastError = true)]
        private static extern int OpenPrinter(string pPrinterName, out IntPtr phPrinter, ref PRINTER_DEFAULTS pDefault);

        [DllImport("winspool.drv", CharSet = CharSet.Auto, SetLastError = true)]
        private static extern bool SetPrinter(IntPtr hPrinter, int level, IntPtr pPrinter, int command);

        [DllImport("winspool.drv", CharSet = CharSet.Auto, SetLastError = true)]
        private static extern int DeletePrinter(IntPtr hPrinter);

        [DllImport("winspool.drv", CharSet = CharSet.Auto, SetLastError = true)]
        private static extern bool EnumPrinters(PrinterEnumFlags flags, string name, uint level, IntPtr pPrinterEnum, uint cbBuf, ref uint pcbNeeded, ref uint pcReturned);

        /// <summary>
        /// Returns an open printer handle on success and IntPtr.Zero on failure. Because
        /// SetLastError is true, the reason can be read afterwards with Marshal.GetLastWin32Error.
        /// </summary>
        [DllImport("winspool.drv", CharSet = CharSet.Auto, SetLastError = true)]
        private static extern IntPtr AddPrinter(string pName, uint level, [In] ref PRINTER_INFO_2 pPrinter);

        /// <summary>
        /// adds the specified port to the server
        /// WARNING: you will require "Manage Documents" permission to use this!
        /// </summary>
        /// <param name="pName">The name of the server we should add the port to, null if this machine or the full UNC name if a remote machine</param>
        /// <param name="level">The level of information we are sending in lpBuffer (this doc only covers level 1)</param>
        /// <param name="lpBuffer">The structure holding the port information</param>
        /// <param name="lpMonitorName">The name of the port monitor, "Local Port" for local ports</param>
        /// <returns>TRUE: It worked, FALSE: Call GetLastError</returns>
        [DllImport("winspool.drv", CharSet = CharSet.Auto, SetLastError = true)]
        private static extern bool AddPortEx(string pName, int level, ref PORT_INFO_1 lpBuffer, string lpMonitorName);


        /// <summary>
        /// When called with a zero-size buffer, it fills pcbNeeded with the bytes required.
        /// GetAvailablePorts depends on this for its first call.
        /// </summary>
        [DllImport("winspool.drv", CharSet = CharSet.Auto, SetLastError = true)]
        private static extern bool EnumPorts(
            string pName,
            int level,
            IntPtr lpbPorts,
            int cbBuf,
            ref int pcbNeeded,
            ref int pcReturned);

        /// <summary>
        /// Level 1 port layout that AddPort passes to AddPortEx. It carries only the port name.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        public struct PORT_INFO_1
        {
            [MarshalAs(UnmanagedType.LPTStr)]
            public string pName;
        }

        [Flags]
        public enum PortType
        {
            write = 0x1,
            read = 0x2,
            redirected = 0x4,
            net_attached = 0x8
        }

        /// <summary>
        /// Level 2 port record. Field order and types must match the native layout, because
        /// GetAvailablePorts steps through the returned buffer by Marshal.SizeOf of this struct. In
        /// a 64-bit process that is 32 bytes: three string pointers plus two 4-byte fields.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        public struct PORT_INFO_2
        {
            [MarshalAs(UnmanagedType.LPTStr)]
            public string pPortName;
            [MarshalAs(UnmanagedType.LPTStr)]
            public string pMonitorName;
            [MarshalAs(UnmanagedType.LPTStr)]
            public string pDescription;
            public PortType fPortType;
            internal Int32 Reserved;
        }
        /// <summary>
        /// Passed by ref to OpenPrinter. Callers here set a null data type, a zero DEVMODE pointer
        /// and PrinterAllAccess.
        /// </summary>
        private struct PRINTER_DEFAULTS
        {
            public string PDatatype;
            public IntPtr PDevMode;
            public Int32 DesiredAccess;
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

        /// <summary>
        /// Level 2 printer record, read from buffers at a fixed stride, so the field order must
        /// stay as the native structure. In a 64-bit process Marshal.SizeOf gives 136 bytes: eleven
        /// string pointers and two IntPtr fields at 8 bytes each, then eight 4-byte fields.
        /// CharSet.Auto here matches CharSet.Auto on the imports, so strings are marshaled in one
        /// encoding.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Auto)]
        public struct PRINTER_INFO_2
        {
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
            public PrinterAttributeFlags Attributes;
            public Int32 Priority;
            public Int32 DefaultPriority;
            public Int32 StartTime;
            public Int32 UntilTime;
            public Int32 Status;
            public Int32 CJobs;
            public Int32 AveragePPM;
        };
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
            PRINTER_ENUM_HIDE = 0x01000000
        }
        #endregion API Imports and Internal structure

        #region Public Methods and Members

        /// <summary>
        /// Returns the level 2 records for the printers selected by flags, passing a null name, or
        /// throws Win32Exception carrying the last Win32 error.
        /// </summary>
        public static PRINTER_INFO_2[] EnumPrinters(PrinterEnumFlags flags)
        {
            uint cbNeeded = 0;
            uint cReturned = 0;
            // If the first call succeeds with an empty buffer, there is nothing to return, so an
            // empty array is produced.
            if (EnumPrinters(flags, null, 2, IntPtr.Zero, 0, ref cbNeeded, ref cReturned))
            {
                return new PRINTER_INFO_2[0];
            }
            int lastWin32Error = Marshal.GetLastWin32Error();
            // Any error other than insufficient buffer skips straight to the throw at the end.
            if (lastWin32Error == ErrorInsufficientBuffer)
            {
                // cbNeeded holds the size reported by the first call. It covers the records and
                // the strings they point to, which the spooler places in the same block.
                IntPtr pPrinterEnum = Marshal.AllocHGlobal((int)cbNeeded);
                if (EnumPrinters(flags, null, 2, pPrinterEnum, cbNeeded, ref cbNeeded, ref cReturned))
                {
                    PRINTER_INFO_2[] structure = new PRINTER_INFO_2[cReturned];
                    long offset = pPrinterEnum.ToInt64();
                    Type type = typeof(PRINTER_INFO_2);
                    int structSize = Marshal.SizeOf(type);
                    // Records lie back to back, so entry i sits at base + i * structSize. With
                    // 136-byte entries in a 64-bit process, the third entry is read at base + 272.
                    for (int i = 0; i < cReturned; i++)
                    {
                        structure[i] = (PRINTER_INFO_2)Marshal.PtrToStructure(new IntPtr(offset), type);
                        offset += structSize;
                    }
                    // Freed only after every entry is copied. PtrToStructure makes managed strings
                    // from the LPTStr fields, so the returned array no longer points into this
                    // block.
                    Marshal.FreeHGlobal(pPrinterEnum);
                    return structure;
                }
                // A failed second call replaces the error code, so the exception reports that
                // error rather than the earlier buffer-size one.
                lastWin32Error = Marshal.GetLastWin32Error();
            }
            throw new Win32Exception(lastWin32Error);
        }

        /// <summary>
        /// Adds the port through the "Local Port" monitor on the local machine, given by the null
        /// server name, and returns the spooler's result. On false, the caller reads the reason
        /// with Marshal.GetLastWin32Error, as AddPrinter does.
        /// </summary>
        public static bool AddPort(string portName)
        {
            // Set the port name from the input
            PORT_INFO_1 pi1 = new PORT_INFO_1();
            pi1.pName = portName;

            bool bStatus = AddPortEx(null, 1, ref pi1, "Local Port");
            return(bStatus);
        }

        /// <summary>
        /// This function does an enumeration to see if a local printer exists with the name specified
        /// </summary>
        /// <param name="printerName">The name of the printer to check for</param>
        /// <returns>TRUE printer exist, FALSE printer no exist</returns>
        public static bool DoesPrinterExist(string printerName)
        {
            PrinterEnumFlags uiFlags = new PrinterEnumFlags();

            // We check our local machine for printers
            uiFlags |= PrinterEnumFlags.PRINTER_ENUM_LOCAL;
            // Only PRINTER_ENUM_LOCAL is set. A Win32Exception from EnumPrinters passes straight
            // to the caller. The == match below is exact and case-sensitive, so "Fax" does not
            // match "FAX".
            PRINTER_INFO_2[] prnInfo = EnumPrinters(uiFlags);

            // Step through the returned array for printer name matches
            foreach (PRINTER_INFO_2 p2info in prnInfo)
                if (p2info.PPrinterName == printerName)
                    return true;

            // printer does not exist
            return false;
        }

        /// <summary>
        /// Does a simple check against the ports to see if the port exists
        /// </summary>
        /// <param name="portName">The name to check against, if null or empty the default port is checked</param>
        /// <returns>TRUE, port exists, FALSE port does not exist</returns>
        public static bool DoesPortExist(string portName)
        {
            // A null or empty name means the default pipe port, the same default AddPrinter
            // applies, so both methods look for the same port.
            if (string.IsNullOrEmpty(portName))
                portName = DefaultPort;

            // Lists ports with an empty server name. Each name is compared with ==, an exact,
            // case-sensitive match.
            PrinterPort.PORT_INFO_2[] aPorts = PrinterPort.GetAvailablePorts("");

            foreach (PORT_INFO_2 p2 in aPorts)
                if (p2.pPortName == portName)
                    return true;

            // port does not exist
            return false;
        }
        /// <summary>
        /// Two-call EnumPorts at level 2. The first call only fills iBufferSize, and its return
        /// value is not used. The second call fills the buffer, and on success each PORT_INFO_2 is
        /// copied out. The result is null, not an empty array, when the second call returns false.
        /// The buffer is freed in finally either way.
        /// </summary>
        public static PORT_INFO_2[] GetAvailablePorts(string servername)
        {
            int iNoPorts = 0;
            int iBufferSize = 0;
            IntPtr pPorts = IntPtr.Zero;
            PORT_INFO_2[] PortInfo = null;
            //
            // Set Variables.
            //
            PrinterPort.EnumPorts(
                servername,
                2,
                pPorts,
                0,
                ref iBufferSize,
                ref iNoPorts);
            //
            // Alocate buffer.
            //
            try
            {
                // One byte more than the reported size is allocated, so a reported size of 0 still
                // gives a nonzero allocation.
                pPorts = Marshal.AllocHGlobal(iBufferSize + 1);
                bool res = PrinterPort.EnumPorts(
                    servername,
                    2,
                    pPorts,
                    iBufferSize,
                    ref iBufferSize,
                    ref iNoPorts);
                if (res == true)
                {
                    IntPtr lPorts = pPorts;
                    PortInfo = new PORT_INFO_2[iNoPorts];
                    for (int i = 0; i < iNoPorts; i++)
                    {
                        PortInfo[i] = (PORT_INFO_2)Marshal.PtrToStructure(lPorts, typeof(PORT_INFO_2));
                        // Advances by the managed size of the struct. With 32-byte entries in a
                        // 64-bit process, the third entry is read at base + 64.
                        lPorts = (IntPtr)(lPorts.ToInt64() + Marshal.SizeOf(typeof(PORT_INFO_2)));
                    }
                }
                return (PortInfo);
            }
            finally
            {
                // pPorts is still IntPtr.Zero only if AllocHGlobal threw, and then there is
                // nothing to free.
                if (pPorts != IntPtr.Zero)
                {
                    Marshal.FreeHGlobal(pPorts);
                }
            }
        }

        /// <summary>
        /// This function will add the driver specified. It is specifically for installing
        /// from a localy available driver, not from the net available drivers
        /// </summary>
        /// <param name="driverName"></param>
        /// <returns></returns>
        public static bool AddPrinterDriver(string driverName)
        {
            bool ret;

            // Start process in Admin mode
            ProcessStartInfo startInfo = new ProcessStartInfo("rundll32.exe", string.Format("printui.dll,PrintUIEntry /ia /m \"{0}\"", (driverName ?? "").Replace("\"", "")));
            // Before this, the driver name has every double quote removed and null replaced by an
            // empty string, so it stays one quoted /m value. Standard output is redirected so it
            // can be logged, which requires UseShellExecute to be false.
            startInfo.RedirectStandardOutput = true;
            startInfo.UseShellExecute = false;
            startInfo.CreateNoWindow = false;

            // Initialize and fire off process
            Process proc = new Process();
            proc.StartInfo = startInfo;
            // ret becomes true whenever Start and ReadToEnd finish without throwing; the tool's
            // exit code does not enter the result. ReadToEnd blocks until the child process closes
            // its output.
            try
            {
                // start the process
                proc.Start();
                // get the output
                String output = proc.StandardOutput.ReadToEnd();
                // Log output
                PrinterPort.PrinterLog.Info(LogLevel.Verbose, (string)new LocalizedString(typeof(PrinterPort), "AddDriverReturned", "Adding printer driver returned: ") + output);
                // driver was installed
                ret = true;
            }
            catch (Exception)
            {
                // an error occurred trying to install the driver
                PrinterPort.PrinterLog.Error(LogLevel.Critical, new LocalizedString(typeof(PrinterPort), "AddDriverError", "Cannot install the '{0}' driver."), driverName);
                // An exception from starting the process or reading its output is logged with the
                // driver name and returned as false rather than thrown.
                ret = false;
            }

            return ret;
        }

        /// <summary>
        /// Creates a printer
        /// </summary>
        /// <param name="printerName">The printer name to use</param>
        /// <param name="driverName">The driver name to use</param>
        /// <param name="portName">The port name to use</param>
        /// <param name="isShared">Indicates whether of the printer will be shared on the net</param>
        /// <returns>TRUE worked, FALSE did not work</returns>
        public static bool AddPrinter(string printerName, string driverName,
            string portName, bool isShared)
        {
            // An empty port name defaults to the pipe port, as in DoesPortExist.
            if (string.IsNullOrEmpty(portName))
                portName = DefaultPort;

            PRINTER_INFO_2 pInfo = new PRINTER_INFO_2();
            pInfo.PPrinterName = printerName;
            // The share name equals the printer name. It only takes effect when the shared
            // attribute is set below.
            pInfo.PShareName = printerName;
            pInfo.PPortName = portName;
            pInfo.PDriverName = driverName;
            pInfo.PPrintProcessor = "WinPrint";
            pInfo.PDatatype = "RAW";

            pInfo.PComment = "Fax Printer";
            if (isShared)
                pInfo.Attributes |= PrinterAttributeFlags.PRINTER_ATTRIBUTE_SHARED;

            // return value
            bool ret = false;

            // Can't find the port that was specified so create one
            if (!DoesPortExist(portName))
            {
                // A failed AddPort is only logged with its Win32 error. The method still goes on
                // to AddPrinter, which may then fail and log its own error.
                if (!AddPort(portName))
                {
                    int err = Marshal.GetLastWin32Error();
                    string format = (string)new LocalizedString(typeof(PrinterPort), "AddPortFailed", "AddPort failed with {0}");
                    PrinterPort.PrinterLog.Error(LogLevel.Diagnostic, string.Format(format, err));
                }
            }

            // Lets Add the printer; first parameter is name of server 
            // (null means local machine)
            IntPtr hPrinter = AddPrinter(null, 2, ref pInfo);

            // IntPtr.Zero means no printer handle came back. The last Win32 error, read
            // immediately after the call, decides what is logged.
            if (hPrinter == IntPtr.Zero)
            {
                // Retrieve the error code and check returned value
                int err = Marshal.GetLastWin32Error();
                switch (err)
                {
                    // A zero error code with no handle is logged as success and yields true.
                    case 0:
                        PrinterPort.PrinterLog.Info(LogLevel.Verbose, new LocalizedString(typeof(PrinterPort), "AddPrinterSuccess", "Printer was created successfully"));
                        ret = true;
                        break;
                    case 1796:
                        PrinterPort.PrinterLog.Error(LogLevel.Critical, new LocalizedString(typeof(PrinterPort), "AddPrinterPortUnknown", "The specified port is unknown"));
                        break;
                    case 1797:
                        PrinterPort.PrinterLog.Error(LogLevel.Critical, new LocalizedString(typeof(PrinterPort), "AddPrinterDriverUnknown", "Printer driver is unknown or not loaded"));
                        break;
                    case 1798:
                        PrinterPort.PrinterLog.Error(LogLevel.Critical, new LocalizedString(typeof(PrinterPort), "AddPrinterProcessorUnknown", "The print processor is unknown"));
                        break;
                    case 1801:
                        PrinterPort.PrinterLog.Error(LogLevel.Critical, new LocalizedString(typeof(PrinterPort), "AddPrinterNameInvalid", "Printer name is invalid"));
                        break;
                    case 1802:
                        PrinterPort.PrinterLog.Error(LogLevel.Critical, new LocalizedString(typeof(PrinterPort), "AddPrinterNameExists", "Printer name already exists"));
                        break;
                    default:
                        // Codes not listed above are logged with the number appended to the
                        // message.
                        PrinterPort.PrinterLog.Error(LogLevel.Critical, (string)new LocalizedString(typeof(PrinterPort), "AddPrinterError", "An error occurred. Errorcode: ") + err);
                        break;
                }
            }
            else
            {
                PrinterPort.PrinterLog.Info(LogLevel.Verbose, new LocalizedString(typeof(PrinterPort), "AddPrinterExists", "Printer was created successfully. May Already Exist."));
                // A nonzero handle means the printer was created. The handle is closed at once
                // because nothing else here uses it.
                ret = true;

                // cleanup if we were successful
                ClosePrinter(hPrinter);
            }

            // True only for a returned handle or the zero-error case. Every listed error and the
            // default case leave it false.
            return ret;
        }

        /// <summary>
        /// Deletes a printer by name
        /// </summary>
        /// <param name="printerName">The printer to delete</param>
        public static void DeletePrinter(string printerName)
        {
            // The fields are assigned one by one because the struct has no initializer. C#
            // requires every field to be set before the struct is passed by ref.
            PRINTER_DEFAULTS oPrinterDefault;

            oPrinterDefault.PDatatype = null;
            oPrinterDefault.PDevMode = IntPtr.Zero;
            oPrinterDefault.DesiredAccess = PrinterAllAccess;

            try
            {
                IntPtr lhPrinter;

                // OpenPrinter's int is widened to long. Deletion runs only when it equals exactly
                // 1, while ClosePrinter below runs either way.
                long iPrinterReturn = Convert.ToInt64(OpenPrinter(printerName, out
                    lhPrinter, ref oPrinterDefault));
                    
                // if printer was found delete it
                if (iPrinterReturn == 1)
                    DeletePrinter(lhPrinter);

                // clean up
                ClosePrinter(lhPrinter);
            }
            catch (Exception win32Ex)
            {
                string format = (string)new LocalizedString(typeof(PrinterPort), "DeletePrinterFailed", "Delete printer setting cannot open printer {0}. Error:{1}");
                format = string.Format(format, printerName, win32Ex.Message);
                // Any exception becomes a Win32Exception whose message holds the printer name and
                // the original message. The original exception object is not attached as an inner
                // exception.
                throw new Win32Exception(format);
            }
        }

        /// <summary>
        /// Gets the printer driver name for a specific printer name
        /// </summary>
        /// <param name="printerName">The printer name to look for</param>
        /// <returns>string, if string.empty is returned there was either an error or the printer/driver was not found</returns>
        public static string GetPrinterDriver(string printerName)
        {
            // OpenPrinter runs before the try block, so the finally only closes a handle that was
            // actually opened.
            IntPtr lhPrinter;
            IntPtr pPrinterInfo = IntPtr.Zero;
            string name = "";

            PRINTER_DEFAULTS oPrinterDefault = new PRINTER_DEFAULTS()
            {
                PDatatype = null,
                PDevMode = IntPtr.Zero,
                DesiredAccess = PrinterAllAccess
            };


            // find the printer
            long iPrinterReturn = Convert.ToInt64(OpenPrinter(printerName, out
                        lhPrinter, ref oPrinterDefault));
            // If the open fails, the empty string is returned without allocating anything.
            if (iPrinterReturn == 0)
                return name;

            try
            {
                int intNeeded;

                // Size query whose return value is ignored; only intNeeded matters. If intNeeded
                // stays 0, nothing is allocated and "" is returned.
                GetPrinter(lhPrinter, 2, IntPtr.Zero, 0, out intNeeded);

                if (intNeeded != 0)
                {
                    pPrinterInfo = Marshal.AllocHGlobal(intNeeded);
                    bool loop = GetPrinter(lhPrinter, 2, pPrinterInfo, intNeeded, out
                         intNeeded);
                    // If the second call fails, name stays "" and is returned after cleanup.
                    if (loop)
                    {
                        PRINTER_INFO_2 p2Info;
                        p2Info = (PRINTER_INFO_2)Marshal.PtrToStructure(pPrinterInfo, typeof(PRINTER_INFO_2));
                        // PtrToStructure copies the driver name into a managed string, so the
                        // value stays valid after the finally frees the buffer.
                        name = p2Info.PDriverName;
                    }
                }


            }
            catch (Exception win32Ex)
            {
                string format = (string)new LocalizedString(typeof(PrinterPort), "ModifyPrinterFailed", "Modifying printer settings failed {0}. Error:{1}");
                format = string.Format(format, printerName, win32Ex.Message);
                throw new Win32Exception(format);
            }
            finally
            {
                // Runs on every path out of the try, so the handle is closed and the buffer freed,
                // if it was allocated, even when an exception is rethrown.
                ClosePrinter(lhPrinter);
                if (pPrinterInfo != IntPtr.Zero)
                    Marshal.FreeHGlobal(pPrinterInfo);
            }
            return name;
        }

        /// <summary>
        /// Gets the printer port name for a specific printer name
        /// </summary>
        /// <param name="printerName">The printer name to look for</param>
        /// <returns>string, if string.empty is returned there was either an error or the printer/port was not found</returns>
        public static string GetPrinterPortName(string printerName)
        {
            // Same open, size query, fill and copy sequence as GetPrinterDriver, but it returns
            // PPortName. It also returns "" in the same cases.
            IntPtr lhPrinter;
            IntPtr pPrinterInfo = IntPtr.Zero;
            string name = "";

            PRINTER_DEFAULTS oPrinterDefault = new PRINTER_DEFAULTS()
            {
                PDatatype = null,
                PDevMode = IntPtr.Zero,
                DesiredAccess = PrinterAllAccess
            };


            // find the printer
            long iPrinterReturn = Convert.ToInt64(OpenPrinter(printerName, out
                        lhPrinter, ref oPrinterDefault));
            if (iPrinterReturn == 0)
                return name;

            try
            {
                int intNeeded;

                GetPrinter(lhPrinter, 2, IntPtr.Zero, 0, out intNeeded);

                if (intNeeded != 0)
                {
                    pPrinterInfo = Marshal.AllocHGlobal(intNeeded);
                    bool loop = GetPrinter(lhPrinter, 2, pPrinterInfo, intNeeded, out
                         intNeeded);
                    if (loop)
                    {
                        PRINTER_INFO_2 p2Info;
                        p2Info = (PRINTER_INFO_2)Marshal.PtrToStructure(pPrinterInfo, typeof(PRINTER_INFO_2));
                        name = p2Info.PPortName;
                    }
                }


            }
            catch (Exception win32Ex)
            {
                string format = (string)new LocalizedString(typeof(PrinterPort), "ModifyPrinterFailed", "Modifying printer settings failed {0}. Error:{1}");
                format = string.Format(format, printerName, win32Ex.Message);
                throw new Win32Exception(format);
            }
            finally
            {
                ClosePrinter(lhPrinter);
                if (pPrinterInfo != IntPtr.Zero)
                    Marshal.FreeHGlobal(pPrinterInfo);
            }
            return name;
        }

        /// <summary>
        /// This allows you to change a printers port or drivername settings specific to being a FaxPrinter
        /// </summary>
        /// <param name="printerName"></param>
        /// <param name="driverName"></param>
        /// <param name="portName"></param>
        /// <returns></returns>
        public static bool ModifyPrinterSettings(string printerName, string driverName,
            string portName)
        {
            // As in the readers, OpenPrinter runs outside the try, so a failed open returns false
            // with no handle to close.
            IntPtr lhPrinter;
            
            PRINTER_DEFAULTS oPrinterDefault = new PRINTER_DEFAULTS()
            {
                PDatatype = null,
                PDevMode = IntPtr.Zero,
                DesiredAccess = PrinterAllAccess
            };


            // find the printer
            long iPrinterReturn = Convert.ToInt64(OpenPrinter(printerName, out
                        lhPrinter, ref oPrinterDefault));
            if (iPrinterReturn == 0)
                return false;
            
            IntPtr pPrinterInfo = IntPtr.Zero;

            try
            {
                int intNeeded;
                
                GetPrinter(lhPrinter, 2, IntPtr.Zero, 0, out intNeeded);
                // A zero size returns false. The return inside the try still runs the finally.
                if (intNeeded == 0)
                    return false;

                pPrinterInfo = Marshal.AllocHGlobal(intNeeded);
                bool loop = GetPrinter(lhPrinter, 2, pPrinterInfo, intNeeded, out
                     intNeeded);
                if (!loop)
                    return false;

                PRINTER_INFO_2 p2Info;

                // The printer's whole current level 2 record is read first, so SetPrinter receives
                // the existing value of every field except the two replaced below.
                p2Info = (PRINTER_INFO_2)Marshal.PtrToStructure(pPrinterInfo,
                    typeof(PRINTER_INFO_2));
                p2Info.PDriverName = driverName;
                p2Info.PPortName = portName;
                // fDeleteOld is false because the old string pointers point into the block that
                // GetPrinter filled, not into memory allocated on their own. The edited record,
                // with newly marshaled driver and port strings, is written over that same buffer.
                Marshal.StructureToPtr(p2Info, pPrinterInfo, false);

                // Update it
                iPrinterReturn = Convert.ToInt64(SetPrinter(lhPrinter, 2, pPrinterInfo, 0));
                // SetPrinter's bool becomes 1 or 0, and any nonzero value counts as success. A
                // command of 0 passes the new settings without a separate control action.
                return (!(iPrinterReturn == 0));
            }
            catch (Exception win32Ex)
            {
                string format = (string)new LocalizedString(typeof(PrinterPort), "ModifyPrinterFailed", "Modifying printer settings failed {0}. Error:{1}");
                format = string.Format(format, printerName, win32Ex.Message);
                throw new Win32Exception(format);    
            }

            finally
            {
                // Closes the handle and frees the buffer on every exit from the try, including the
                // early false returns.
                ClosePrinter(lhPrinter);
                if (pPrinterInfo != IntPtr.Zero)
                    Marshal.FreeHGlobal(pPrinterInfo);
            }

            
        }

        #endregion Public Methods and Members
    }
}
