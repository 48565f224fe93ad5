/*
 * Static helpers for Windows processes and their windows. They check whether a process is running
 * and kill processes, tolerating ones that never started or already died. They close windows
 * politely, either through the main window or by posting WM_CLOSE to a window class, polling in 50
 * ms steps and reporting whether the target went away, which leaves any forced kill to the caller,
 * as ApplicationController.OnStop does. They also bring a window to the front and find a parent
 * process through a Toolhelp snapshot, which tells whether a process was started with a parent
 * named services.
 */
using System;
using System.IO;
using System.ComponentModel;
using System.Diagnostics;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading;

using Fax.Diagnostics;

namespace Fax.Processes
{
    public static class ProcessHelper
    {
        private static readonly Log Log = new Log( "ProcessHelper", "Utility functionality for managing processes." );

        /// <summary>
        ///     Returns true if the process is currently running.
        /// </summary>
        public static bool IsRunning( Process process )
        {
            // http://forums.microsoft.com/MSDN/ShowPost.aspx?PostID=185916&SiteID=1
            // http://support.microsoft.com/kb/318785#HasExited

            bool isRunning = false;

            // HasExited throws InvalidOperationException when no process is associated with the
            // object, e.g. a Process built but never started; that case and a null process both
            // count as not running.
            try
            {
                if( process != null && !process.HasExited )
                {
                    isRunning = true;
                }
            }
            catch( InvalidOperationException ) // process was not started, etc.
            {
            }
            return isRunning;
        }

        /// <summary>
        ///     Kills a currently running process, ignoring exceptions if it was already dead
        /// </summary>
        public static void KillProcess( Process process )
        {
            // Only InvalidOperationException, as for an exited or never-started process, is
            // swallowed; any other exception from Kill reaches the caller.
            try
            {
                process.Kill();
            }
            catch( InvalidOperationException ) // process was not started, etc.
            {
            }
        }

        public static void KillProcessesByName( string executableName )
        {
            // GetProcessesByName expects a name without extension, so app.exe becomes app; a name
            // without an extension passes through unchanged.
            string processName = Path.GetFileNameWithoutExtension( executableName );

            Process[] processes = Process.GetProcessesByName( processName );
            try
            {
                // IsRunning filters out processes that have already exited, so only live ones are
                // killed and logged.
                foreach( Process faxIntegration in processes.Where( IsRunning ) )
                {
                    KillProcess( faxIntegration );
                    Log.Info( LogLevel.Normal, new Localization.LocalizedString( typeof(ProcessHelper), "ProcessKilled", "Killed {0}", faxIntegration ) );
                }
            }
            finally
            {
                // Every Process returned by the lookup is disposed, including those skipped by the
                // filter, and even if a kill or the log call throws.
                foreach( Process process in processes )
                {
                    process.Dispose();
                }
            }
        }

        /// <summary>
        /// Returns true once the process has exited, or if reading it throws
        /// InvalidOperationException. Returns false when it has no main window or is still alive
        /// after the timeout.
        /// </summary>
        public static bool CloseMainWindow( Process process, TimeSpan timeout )
        {
            bool wasClosed = false;
            try
            {
                if( process.MainWindowHandle != IntPtr.Zero )
                {
                    // One pass per 50 ms of timeout, at least one. 15 s gives 300 passes and zero
                    // gives 1; 125 ms gives 2.5, so the loop runs i = 0, 1, 2, which is three
                    // passes.
                    double iterations = Math.Max( timeout.TotalMilliseconds / 50, 1.0 );
                    bool closeWindowTriggered = false;
                    for( int i = 0; !wasClosed && i < iterations; i++ )
                    {
                        if( !closeWindowTriggered )
                        {
                            // The close request is re-sent on each pass until CloseMainWindow
                            // reports it was posted; after that, only the wait continues.
                            if( process.CloseMainWindow() )
                            {
                                closeWindowTriggered = true;
                            }
                        }
                        if( process.WaitForExit( 50 ) )
                        {
                            wasClosed = true;
                        }
                    }
                }
            }
            catch( InvalidOperationException ) // raised by Process.MainWindowHandle if process exits
            {
                wasClosed = true;
            }

            return wasClosed;
        }

        private const uint WM_CLOSE = 0x0010;

        [DllImport( "user32.dll", SetLastError = true )]
        [return: MarshalAs( UnmanagedType.Bool )]
        private static extern bool PostMessage( IntPtr hWnd, uint msg, IntPtr wParam, IntPtr lParam );


        [DllImport( "user32.dll", SetLastError = true )]
        private static extern IntPtr FindWindow( [In] string lpClassName, [In][Optional] string lpWindowName );
        public static bool CloseByClassName( string windowClassName, TimeSpan timeout )
        {
            bool wasClosed = false;
            // Same pass count as CloseMainWindow; each pass that still finds the window posts
            // WM_CLOSE and sleeps 50 ms.
            double iterations = Math.Max( timeout.TotalMilliseconds / 50, 1.0 );
            for( int i = 0; !wasClosed && i < iterations; i++ )
            {
                IntPtr windowHandle = FindWindow( windowClassName, null );
                // Success means no top-level window of that class remains, so a class that was
                // never open returns true on the first pass. False means the window still existed
                // after the last pass.
                if( windowHandle == IntPtr.Zero )
                {
                    wasClosed = true;
                }
                else
                {
                    PostMessage( windowHandle, WM_CLOSE, IntPtr.Zero, IntPtr.Zero );
                    Thread.Sleep( 50 );
                }
            }

            return wasClosed;
        }


        /// <summary>
        ///     Switch to show the window associated with the process.
        /// </summary>
        public static bool ActivateWindow( Process process )
        {
            // Returns false without side effects when the process has no main window. Otherwise
            // the result comes from SetForegroundWindow alone; the ShowWindowAsync result is
            // ignored.
            if( process.MainWindowHandle != IntPtr.Zero )
            {
                ShowWindowAsync( process.MainWindowHandle, SwShow.SW_SHOWNORMAL );
                return SetForegroundWindow( process.MainWindowHandle );
            }
            return false;
        }

        [DllImport( "user32.dll" )]
        [return: MarshalAs( UnmanagedType.Bool )]
        private static extern bool SetForegroundWindow( IntPtr hWnd );

        [DllImport( "user32.dll" )]
        [return: MarshalAs( UnmanagedType.Bool )]
        private static extern bool ShowWindowAsync( IntPtr hWnd, [MarshalAs( UnmanagedType.I4 )] SwShow cmdShow );

        /// <summary>
        /// Values of the Win32 ShowWindow command constants; SW_MAXIMIZE and SW_SHOWMAXIMIZED share
        /// a value, which a C# enum allows.
        /// </summary>
        private enum SwShow
        {
            SW_HIDE = 0,
            SW_SHOWNORMAL = 1,
            SW_MINIMIZE = 6,
            SW_RESTORE = 9,
            SW_MAXIMIZE = 3,
            SW_SHOW = 5,
            SW_FORCEMINIMIZE = 11,
            SW_SHOWMAXIMIZED = 3,
            SW_SHOWMINIMIZED = 2,
            SW_SHOWMINNOACTIVE = 7,
            SW_SHOWNOACTIVATE = 4,
            SW_SHOWNA = 8,
            SW_SHOWDEFAULT = 10
        }


        /// <summary>
        ///     Gets the process which is the immediate parent of the given process.
        ///     The caller is responsible for calling Dispose on the returned Process instance.
        /// </summary>
        /// <param name="process">The process whose parent is requested</param>
        /// <returns>A Process instance representing the parent process or null if the parent is not found (i.e. already exited)</returns>
        /// <exception cref="System.ComponentModel.Win32Exception">Thrown if a call to the Windows API failed.</exception>
        /// <exception cref="System.ArgumentNullException">Thrown when process is null</exception>
        public static Process GetParentProcess( Process process )
        {
            if( process == null )
            {
                throw new ArgumentNullException( "process" );
            }

            Process parent = null;

            // Takes a snapshot of all processes; if it cannot be taken, the method returns null
            // without throwing.
            IntPtr handleToSnapshot = CreateToolhelp32Snapshot( (uint)SnapshotFlags.Process, 0 );
            if( handleToSnapshot.ToInt32() != -1 )
            {
                Processentry32 pe32 = new Processentry32 { dwSize = (UInt32)Marshal.SizeOf( typeof( Processentry32 ) ) };

                bool found = Process32First( handleToSnapshot, ref pe32 );
                while( found )
                {
                    // The snapshot is walked in order until the entry for this process id is
                    // found. Its parent id is then resolved to a live Process, leaving null if
                    // that id no longer exists.
                    if( process.Id == pe32.th32ProcessID )
                    {
                        int parentPid = (int)pe32.th32ParentProcessID;
                        try
                        {
                            parent = Process.GetProcessById( parentPid );
                        }
                        catch( ArgumentException ) // parent is no longer running
                        {
                        }
                        break;
                    }
                    found = Process32Next( handleToSnapshot, ref pe32 );
                }

                // The error code is read before CloseHandle, which could otherwise overwrite it.
                // After a break, found is still true, so the code is 0.
                int lasterror = found ? 0 : Marshal.GetLastWin32Error();
                CloseHandle( handleToSnapshot );

                // Turn off the warnings for using constants in switch statements factor on purpose. 
#pragma warning disable 1720

                switch( lasterror )
                {
                    case 0:
                    // ERROR_NO_MORE_FILES is the normal end of the walk when the process is not in
                    // the snapshot, so null is returned; any other failure of Process32First or
                    // Process32Next throws.
                    case ERROR_NO_MORE_FILES:
                        break;
                    default:
                        throw new Win32Exception( lasterror );
                }

#pragma warning restore
            }
            return parent;
        }

        [DllImport( "kernel32.dll", SetLastError = true, CharSet = CharSet.Auto )]
        private static extern IntPtr CreateToolhelp32Snapshot( [In] uint dwFlags, [In] uint th32ProcessID );

        [DllImport( "kernel32.dll", SetLastError = true, CharSet = CharSet.Auto )]
        private static extern bool Process32First( [In]    IntPtr hSnapshot, ref Processentry32 lppe );

        [DllImport( "kernel32.dll", SetLastError = true, CharSet = CharSet.Auto )]
        private static extern bool Process32Next( [In]     IntPtr hSnapshot, ref Processentry32 lppe );

        [DllImport( "kernel32.dll", SetLastError = true )]
        private static extern bool CloseHandle( IntPtr hHandle );

        private const int ERROR_NO_MORE_FILES = 18;

        private const int INVALID_HANDLE_VALUE = -1;
        [StructLayout( LayoutKind.Sequential, CharSet = CharSet.Auto )]
        private struct Processentry32
        {
            private const int MaxPath = 260;

            /// <summary>
            /// Field order and sizes follow the native PROCESSENTRY32 layout. The struct and the
            /// imports both use CharSet.Auto, so the width of szExeFile matches the function
            /// variant chosen.
            /// </summary>
            internal UInt32 dwSize;
            internal UInt32 cntUsage;
            internal UInt32 th32ProcessID;
            internal IntPtr th32DefaultHeapID;
            internal UInt32 th32ModuleID;
            internal UInt32 cntThreads;
            internal UInt32 th32ParentProcessID;
            internal Int32 pcPriClassBase;
            internal UInt32 dwFlags;

            [MarshalAs( UnmanagedType.ByValTStr, SizeConst = MaxPath )]
            internal string szExeFile;
        }
        [Flags]
        private enum SnapshotFlags : uint
        {
            Process = 0x00000002
        }



        /// <summary>
        /// True only when the parent process exists and its name equals services, ignoring case.
        /// The parent Process is disposed here, and a null process makes GetParentProcess throw
        /// ArgumentNullException.
        /// </summary>
        public static bool IsRunningAsService( Process process )
        {
            using( Process parentProcess = GetParentProcess( process ) )
            {
                bool isRunningAsService = parentProcess != null &&
                    String.Compare( parentProcess.ProcessName, "services", StringComparison.InvariantCultureIgnoreCase ) == 0;
                return isRunningAsService;
            }
        }
    }
}
