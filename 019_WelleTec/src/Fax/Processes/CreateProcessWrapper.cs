/*
 * Launches an executable through the Win32 CreateProcess call instead of
 * System.Diagnostics.Process. It builds a quoted command line, starts the process, and at once
 * releases the process and thread handles it gets back. Nothing about the started process is
 * returned, so the caller cannot wait for, query or stop it through this class. A failed launch
 * surfaces as a Win32Exception.
 */
using System;
using System.ComponentModel;
using System.Runtime.InteropServices;
using System.Text;

namespace Fax.Processes
{
    public static class CreateProcessWrapper
    {
        [DllImport( "kernel32.dll", SetLastError = true, CharSet = CharSet.Auto )]
        private static extern bool CreateProcess( string lpApplicationName,
            StringBuilder lpCommandLine, IntPtr lpProcessAttributes, IntPtr lpThreadAttributes,
            bool bInheritHandles, uint dwCreationFlags, IntPtr lpEnvironment, string lpCurrentDirectory,
            [In] ref StartupInfo lpStartupInfo, out ProcessInfo lpProcessInformation );


        [DllImport( "kernel32", SetLastError = true )]
        private static extern bool CloseHandle( IntPtr hObject );


        /// <summary>
        /// Throws ArgumentException for a null or empty application before any native call.
        /// Example: application C:\Program Files\App\app.exe with args -q gives the command line
        /// "C:\Program Files\App\app.exe" -q.
        /// </summary>
        public static void Start( string application, string args )
        {
            if( String.IsNullOrEmpty( application ) )
            {
                throw new ArgumentException( "Cannot be null or empty", "application" );
            }


            // Application and args are joined with one space; the application is quoted unless it
            // already is, so a path containing spaces stays whole. A null args appends nothing.
            // CreateProcessW may write into the command-line buffer, hence a mutable StringBuilder.
            bool quote = !application.StartsWith( "\"", StringComparison.Ordinal );
            StringBuilder cmdLine = new StringBuilder();
            if( quote ) cmdLine.Append( '"' );
            cmdLine.Append( application );
            if( quote ) cmdLine.Append( '"' );
            cmdLine.Append( ' ' );
            cmdLine.Append( args );

            // cb must hold the struct's own size. Every other field stays zero, so the new process
            // gets default window and standard-handle settings.
            StartupInfo startupInfo = new StartupInfo
                {
                    cb = (uint)Marshal.SizeOf( typeof( StartupInfo ) )
                };

            bool processStarted = false;
            ProcessInfo processInfo = new ProcessInfo();
            try
            {
                // With a null application name, the executable comes from the first token of the
                // command line, which is why it is quoted above. Handles are not inherited, no
                // creation flags are set, and the child uses this process's environment and
                // current directory.
                processStarted = CreateProcess( null, cmdLine, IntPtr.Zero, IntPtr.Zero,
                                                false, 0, IntPtr.Zero, null, ref startupInfo, out processInfo );
                if( !processStarted )
                {
                    // The parameterless Win32Exception reads the last Win32 error, which
                    // SetLastError = true on the import preserves.
                    throw new Win32Exception();
                }
            }
            finally
            {
                // Runs whether or not the launch succeeded; on failure processInfo stays zeroed,
                // so nothing is closed. Closing these handles does not end the new process.
                if( processInfo.hProcess != IntPtr.Zero )
                {
                    CloseHandle( processInfo.hProcess );
                    processInfo.hProcess = IntPtr.Zero;
                }

                if( processInfo.hThread != IntPtr.Zero )
                {
                    CloseHandle( processInfo.hThread );
                    processInfo.hThread = IntPtr.Zero;
                }
            }
        }

        #region Native Structs

        [StructLayout( LayoutKind.Sequential, CharSet = CharSet.Auto )]
        private struct ProcessInfo
        {
            public IntPtr hProcess;
            public IntPtr hThread;
            public Int32 ProcessId;
            public Int32 ThreadId;
        }

        [StructLayout( LayoutKind.Sequential, CharSet = CharSet.Auto )]
        private struct StartupInfo
        {
            public uint cb;
            public String lpReserved;
            public String lpDesktop;
            public String lpTitle;
            public uint dwX;
            public uint dwY;
            public uint dwXSize;
            public uint dwYSize;
            public uint dwXCountChars;
            public uint dwYCountChars;
            public uint dwFillAttribute;
            public uint dwFlags;
            public Int16 wShowWindow;
            public Int16 cbReserved2;
            public IntPtr lpReserved2;
            public IntPtr hStdInput;
            public IntPtr hStdOutput;
            public IntPtr hStdError;
        }

        #endregion
    }
}
