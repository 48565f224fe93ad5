using System;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading;

using Fax.Diagnostics;
using Fax.Localization;

namespace Fax.Processes
{
    /// <summary>
    /// Static class with general utilty functionality for working with general processes.
    /// </summary>
    public static class ProcessHelper
    {
        private static readonly Fax.Diagnostics.Log Log = new Diagnostics.Log("ProcessHelper", "Utility functionality for managing processes.");
        /// <summary>
        /// WM_CLOSE asks a window to close. The window is free to refuse or to prompt the user.
        /// </summary>
        const uint WM_CLOSE = 0x0010;

        /// <summary>
        /// Process32Next reports this error when the snapshot has no more entries, which is the
        /// normal end of the loop rather than a failure.
        /// </summary>
        const int ERROR_NO_MORE_FILES = 18;

        /// <summary>
        /// CreateToolhelp32Snapshot returns this value on failure, not zero.
        /// </summary>
        const int INVALID_HANDLE_VALUE = -1;

        [DllImport("user32.dll", SetLastError = true)]
        static extern bool PostMessage(IntPtr hWnd, uint msg, IntPtr wParam, IntPtr lParam);

        [DllImport("user32.dll", SetLastError = true)]
        private static extern IntPtr FindWindow(string lpClassName, string lpWindowName);

        [DllImport("kernel32.dll", SetLastError = true, CharSet = CharSet.Auto)]
        private static extern IntPtr CreateToolhelp32Snapshot([In] uint dwFlags, [In] uint th32ProcessID);

        [DllImport("kernel32.dll", SetLastError = true, CharSet = CharSet.Auto)]
        private static extern bool Process32First([In] IntPtr hSnapshot, ref Processentry32 lppe);

        [DllImport("kernel32.dll", SetLastError = true, CharSet = CharSet.Auto)]
        private static extern bool Process32Next([In] IntPtr hSnapshot, ref Processentry32 lppe);

        [DllImport("kernel32.dll", SetLastError = true)]
        private static extern bool CloseHandle(IntPtr hHandle);

        [DllImport("user32.dll")]
        private static extern bool SetForegroundWindow(IntPtr hWnd);

        [DllImport("User32.dll")]
        private static extern bool ShowWindowAsync(IntPtr hWnd, [MarshalAs(UnmanagedType.I4)] SwShow cmdShow);

        [Flags]
        enum SnapshotFlags : uint
        {
            /// <summary>
            /// TH32CS_SNAPPROCESS includes every process in the system in the snapshot.
            /// </summary>
            Process = 0x00000002
        }

        /// <summary>
        /// Dictates how a window should be displayed.
        /// </summary>
        private enum SwShow
        {
            SW_FORCEMINIMIZE = 11,
            SW_HIDE = 0,
            SW_MAXIMIZE = 3,
            SW_MINIMIZE = 6,
            SW_RESTORE = 9,
            SW_SHOW = 5,
            SW_SHOWDEFAULT = 10,
            SW_SHOWMAXIMIZED = 3,
            SW_SHOWMINIMIZED = 2,
            SW_SHOWMINNOACTIVE = 7,
            SW_SHOWNA = 8,
            SW_SHOWNOACTIVATE = 4,
            SW_SHOWNORMAL = 1
        }

        /// <summary>Describes an entry from a list of the processes residing in the system address space when a snapshot was taken.</summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Auto)]
        private struct Processentry32
        {
            /// <summary>
            /// szExeFile is a fixed buffer of MAX_PATH characters. With CharSet.Auto, the native
            /// size depends on Unicode or ANSI, and dwSize must agree with it.
            /// </summary>
            const int MaxPath = 260;
#pragma warning disable 169
            internal UInt32 dwSize;
            internal UInt32 cntUsage;
            internal UInt32 th32ProcessID;
            internal IntPtr th32DefaultHeapID;
            internal UInt32 th32ModuleID;
            internal UInt32 cntThreads;
            internal UInt32 th32ParentProcessID;
            internal Int32 pcPriClassBase;
            internal UInt32 dwFlags;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = MaxPath)]
            internal string szExeFile;
#pragma warning restore 169
        }

        /// <summary>
        /// Determines whether the specified process is running.
        /// </summary>
        /// <param name="process">The process.</param>
        /// <returns><c>true</c> if the specified process is running; otherwise, <c>false</c>.</returns>
        public static bool IsRunning(Process process)
        {
            // A null process, or a process whose state can no longer be read, is reported as not
            // running.
            var isRunning = false;

            try
            {
                if (process != null && !process.HasExited)
                {
                    isRunning = true;
                }
            }
            catch (InvalidOperationException)
            {
                // This is throw if a process has no associated processes, expected if the Kill method
                // was called before.
                // Since Kill is an asynchronous method call and HasExited is synchronous.
            }

            return isRunning;
        }

        /// <summary>
        /// Kills the specified process.
        /// </summary>
        /// <param name="process">The process.</param>
        public static void KillProcess(Process process)
        {
            try
            {
                // Kill returns before the process has exited, so a check right after this call can
                // still see the process as running.
                process.Kill();
            }
            catch (InvalidOperationException)
            {
                // This is throw if a process has no associated processes, expected if the Kill method
                // was called before.
                // Since Kill is an asynchronous method call and HasExited is synchronous.
            }
        }

        /// <summary>
        /// Kills the processes by name.
        /// </summary>
        /// <param name="executableName">The executable name.</param>
        public static void KillProcessesByName(string executableName)
        {
            // The extension is stripped because GetProcessesByName expects names without ".exe".
            // For example, "srv.exe" becomes "srv".
            var name = Path.GetFileNameWithoutExtension(executableName);
            var processes = Process.GetProcessesByName(name);
            try
            {
                // Only processes still running are killed. All returned Process objects are
                // disposed in finally, killed or not.
                foreach (var process in processes.Where(IsRunning))
                {
                    KillProcess(process);
                    Log.Info(LogLevel.Diagnostic, new LocalizedString(typeof(ProcessHelper), "ProcessKilled", "Killed {0}", process));
                }
            }
            finally
            {
                foreach (var process in processes)
                {
                    process.Dispose();
                }
            }
        }

        /// <summary>
        /// Closes the main window of the process.
        /// </summary>
        /// <param name="process">The process which main window to close.</param>
        /// <param name="timeout">The amount of time to wait.</param>
        /// <returns>
        /// <c>true</c> if the process was closed gracefully, otherwise <c>false</c>.
        /// </returns>
        public static bool CloseMainWindow(Process process, TimeSpan timeout)
        {
            var isClosed = false;

            try
            {
                // A process with no main window is never sent a close message, and the method
                // returns false. The caller will then kill the process.
                if (process.MainWindowHandle != IntPtr.Zero)
                {
                    // calculate the amount of iterations, as to stay inside the timeout specified
                    var timeCount = Math.Max(timeout.TotalMilliseconds / 50, 1);
                    var mainWindowClosed = false;
                    for (var i = 0; !isClosed && i < timeCount; i++)
                    {
                        // send the close message
                        if (!mainWindowClosed && process.CloseMainWindow())
                        {
                            mainWindowClosed = true;
                        }

                        // wait for the process to exit
                        if (process.WaitForExit(50))
                        {
                            isClosed = true;
                        }
                    }
                }
            }
            catch (InvalidOperationException)
            {
                // This is throw if a process has no associated processes, expected if the Kill method
                // was called before.
                // Since Kill is an asynchronous method call and HasExited is synchronous.
                isClosed = true;
            }

            return isClosed;
        }

        /// <summary>
        /// Closes the main window of a process by the specified window class name.
        /// </summary>
        /// <param name="windowClassName">Name of the window class.</param>
        /// <param name="timeout">The amount of time to wait.</param>
        /// <returns><c>true</c> if the process was closed gracefully, otherwise <c>false</c>.</returns>
        public static bool CloseByClassName(string windowClassName, TimeSpan timeout)
        {
            var isClosed = false;

            // calculate the amount of iterations, as to stay inside the timeout specified
            var timeCount = Math.Max(timeout.TotalMilliseconds / 50, 1);
            for (var i = 0; !isClosed && i < timeCount; i++)
            {
                // The class name is searched again on every pass. If another top-level window has
                // the same class, it is closed next.
                var handle = FindWindow(windowClassName, null);
                if (handle == IntPtr.Zero)
                {
                    // No window found counts as closed, including when no such window existed at
                    // the start.
                    isClosed = true;
                }
                else
                {
                    // send the close message
                    PostMessage(handle, WM_CLOSE, IntPtr.Zero, IntPtr.Zero);

                    Thread.Sleep(50);
                }
            }

            return isClosed;
        }

        /// <summary>
        /// Activates the main window of the specified process.
        /// </summary>
        /// <param name="process">The process which main window to activate.</param>
        /// <returns>
        /// <c>true</c> if the window was activated, otherwise <c>false</c>.
        /// </returns>
        public static bool ActivateWindow(Process process)
        {
            if (process.MainWindowHandle != IntPtr.Zero)
            {
                // The window is restored first, because SetForegroundWindow alone does not bring
                // back a minimized window.
                ShowWindowAsync(process.MainWindowHandle, SwShow.SW_SHOWNORMAL);

                // Windows may refuse to change the foreground window, and the false result is
                // returned to the caller.
                return SetForegroundWindow(process.MainWindowHandle);
            }

            return false;
        }

        /// <summary>
        /// Gets the parent process.
        /// </summary>
        /// <param name="process">The process.</param>
        /// <returns>The parent process.</returns>
        public static Process GetParentProcess(Process process)
        {
            if (process == null)
            {
                throw new ArgumentNullException("process");
            }

            Process runningProcess = null;

            // The snapshot covers all processes (process ID 0 means all). The handle must be
            // closed on every path that gets past the validity check.
            var handle = CreateToolhelp32Snapshot((uint)SnapshotFlags.Process, 0);
            if (handle.ToInt32() != INVALID_HANDLE_VALUE)
            {
                var processEntry = new Processentry32 { dwSize = (UInt32)Marshal.SizeOf(typeof(Processentry32)) };
                var processSuccessfullyIterated = Process32First(handle, ref processEntry);

                while (processSuccessfullyIterated)
                {
                    // th32ProcessID is unsigned and is compared with the signed Process.Id after
                    // numeric promotion.
                    if (process.Id == processEntry.th32ProcessID)
                    {
                        var processId = (int)processEntry.th32ParentProcessID;
                        // GetProcessById throws if the parent has already exited; null is
                        // returned then.
                        try
                        {
                            runningProcess = Process.GetProcessById(processId);
                        }
                        catch (ArgumentException)
                        {
                        }
                        break;
                    }

                    processSuccessfullyIterated = Process32Next(handle, ref processEntry);
                }

                // The error is captured before CloseHandle, because that call can overwrite the
                // last Win32 error.
                var error = processSuccessfullyIterated ? 0 : Marshal.GetLastWin32Error();
                CloseHandle(handle);

                // check exit code, ignore defined, success and no more files as errors.
                switch (error)
                {
                    case 0:
                    case ERROR_NO_MORE_FILES:
                        break;

                    default:
                        throw new Win32Exception(error);
                }
            }

            // The result is null if the process is not found or the snapshot could not be created.
            // The caller owns the returned Process and must dispose it.
            return runningProcess;
        }

        /// <summary>
        /// Determines whether the process is running as service.
        /// </summary>
        /// <param name="process">The process to check.</param>
        /// <returns>
        /// <c>true</c> if the specified process is running as service, otherwise <c>false</c>.
        /// </returns>
        public static bool IsRunningAsService(Process process)
        {
            // If no parent is found, GetParentProcess returns null, and the process does not count
            // as a service.
            using (var parentProcess = GetParentProcess(process))
            {
                // Services are started by the Service Control Manager process named "services",
                // compared here without regard to case.
                var isRunningAsService = parentProcess != null && string.Compare(
                    parentProcess.ProcessName, "services", StringComparison.InvariantCultureIgnoreCase) == 0;

                return isRunningAsService;
            }
        }
    }
}
