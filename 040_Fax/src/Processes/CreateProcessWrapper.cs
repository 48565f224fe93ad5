using System;
using System.ComponentModel;
using System.Runtime.InteropServices;
using System.Text;

namespace Fax.Processes
{
    /// <summary>
    /// This class is a wrapper for the win32 <code>CreateProcess</code> method.
    /// Microsoft do not publically expose a managed wrapper for this necessary method.
    /// </summary>
    public static class CreateProcessWrapper
    {
        /// <summary>The CreateProcess function creates a new process and its primary thread. 
        /// The new process runs the specified executable file. The calling thread can use 
        /// the WaitForInputIdle function to wait until the new process has finished its startup 
        /// and is waiting for user input with no input pending, before returning.</summary>
        /// <param name="lpApplicationName">The lpApplicationName parameter can be NULL. In that case, 
        /// the module name must be the first white space-delimited token in the lpCommandLine string. 
        /// If you are using a long file name that contains a space, use quoted strings to indicate where 
        /// the file name ends and the arguments begin; otherwise, the file name is ambiguous. If the file 
        /// name does not contain an extension, .exe is appended. Therefore, if the file name extension is 
        /// .com, this parameter must include the .com extension. If the file name ends in a period (.) with 
        /// no extension, or if the file name contains a path, .exe is not appended. If the file name does 
        /// not contain a directory path, the system searches for the executable file in the following sequence:
        /// <para>The directory from which the application loaded.</para>
        /// <para>The current directory for the parent process.</para>
        /// <para>The 32-bit Windows system directory. Use the GetSystemDirectory function to get the path of this directory.</para>
        /// <para>The 16-bit Windows system directory. There is no function that obtains the path of this directory, but it is searched. The name of this directory is System.</para>
        /// <para>The Windows directory. Use the GetWindowsDirectory function to get the path of this directory.</para>
        /// <para>The directories that are listed in the PATH environment variable.</para></param>
        /// <param name="lpCommandLine">Long pointer to null-terminated string that specifies the command line for the 
        /// application to be executed.</param>
        /// <param name="lpProcessAttributes">Ignored for Windows 95/98. 
        /// Pointer to a SECURITY_ATTRIBUTES structure that determines whether the returned handle to the new 
        /// process object can be inherited by child processes. If lpProcessAttributes is NULL or lpSecurityDescriptor 
        /// is NULL, the handle cannot be inherited.</param>
        /// <param name="lpThreadAttributes">Ignored for Windows 95/98.
        /// Pointer to a SECURITY_ATTRIBUTES structure that determines whether the returned handle to the new 
        /// thread object can be inherited by child processes. If lpThreadAttributes is NULL or lpSecurityDescriptor 
        /// is NULL, the handle cannot be inherited.</param>
        /// <param name="bInheritHandles">If TRUE, each inheritable handle in the calling process is inherited 
        /// by the new process. If FALSE, the handles are not inherited. </param>
        /// <param name="dwCreationFlags">Flags that control the priority class and the creation of the process.</param>
        /// <param name="lpEnvironment">Pointer to a variable block to use for the new process. If NULL, the new process uses 
        /// the environment of the calling process.</param>
        /// <param name="lpCurrentDirectory">Points to a null-terminated string that specifies the current drive and directory 
        /// for the child process. If NULL, the new process is created with the same current drive and directory as the calling process.</param>
        /// <param name="lpStartupInfo">Pointer to STARTUPINFO structure.</param>
        /// <param name="lpProcessInformation">Ignored for Windows 95/98. Pointer to PROCESS_INFORMATION structure that receives identification 
        /// information about the new process.</param>
        /// <returns>If the function succeeds, it returns TRUE.
        /// If the function fails, it returns FALSE. To get extended error information, call GetLastError.</returns>
        [DllImport("Kernel32.dll", SetLastError = true, CharSet = CharSet.Auto)]
        private static extern bool CreateProcess(
            string lpApplicationName,
            StringBuilder lpCommandLine,
            IntPtr lpProcessAttributes,
            IntPtr lpThreadAttributes,
            bool bInheritHandles,
            uint dwCreationFlags,
            IntPtr lpEnvironment,
            string lpCurrentDirectory,
            [In] ref StartupInfo lpStartupInfo,
            out ProcessInfo lpProcessInformation);

        /// <summary>
        /// Closes an open object handle.
        /// </summary>
        /// <param name="hObject">Handle to an open object.This parameter can be a handle returned by CreateFile, 
        /// CreateFileMapping, FindFirstChangeNotification, OpenMutex, OpenProcess, or OpenSemaphore.</param>
        /// <returns>If the function succeeds, the return value is nonzero.
        /// If the function fails, the return value is zero. To get extended error information, call GetLastError.</returns>
        [DllImport("kernel32", SetLastError = true)]
        private static extern bool CloseHandle(IntPtr hObject);

        /// <summary>
        /// Structure we use to hold the process information.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Auto)]
        private struct ProcessInfo
        {
            /// <summary>
            /// The field order and types must match PROCESS_INFORMATION exactly, because the
            /// structure is filled in by native code.
            /// </summary>
            public IntPtr hProcess;
            public IntPtr hThread;
            public int ProcessId;
            public int ThreadId;
        }

        /// <summary>
        /// Structure we use to specify how the process should be created.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Auto)]
        private struct StartupInfo
        {
            /// <summary>
            /// The field order must match STARTUPINFO. cb must hold the marshaled size of this
            /// struct before the call is made.
            /// </summary>
            public uint cb;
            public string lpReserved;
            public string lpDesktop;
            public string lpTitle;
            public uint dwX;
            public uint dwY;
            public uint dwXSize;
            public uint dwYSize;
            public uint dwXCountChars;
            public uint dwYCountChars;
            public uint dwFillAttribute;
            public uint dwFlags;
            /// <summary>
            /// wShowWindow is only used when dwFlags asks for it. Here dwFlags stays zero, so the
            /// default show behaviour applies.
            /// </summary>
            public short wShowWindow;
            public short cbReserved2;
            public IntPtr lpReserved2;
            public IntPtr hStdInput;
            public IntPtr hStdOutput;
            public IntPtr hStdError;
        }

        /// <summary>Starts an executable.</summary>
        /// <param name="application">Application to run.</param>
        /// <param name="args">Arguments to the application.</param>
        public static void Start(string application, string args)
        {
            // A null or empty application is rejected, but args may be null. StringBuilder.Append
            // ignores null, which leaves a trailing space.
            if (string.IsNullOrEmpty(application))
            {
                throw new ArgumentException("Cannot be null or empty", "application");
            }

            // The command line is passed as a StringBuilder because CreateProcess may write into
            // the command-line buffer, so it must not be an immutable string.
            StringBuilder commandLine = new StringBuilder();
            // The application is quoted unless it already is. With a null application name,
            // CreateProcess takes the first token as the module, so quoting keeps a path
            // containing spaces whole.
            bool quote = !application.StartsWith("\"", StringComparison.Ordinal);
            if (quote) commandLine.Append('"');
            commandLine.Append(application);
            if (quote) commandLine.Append('"');
            commandLine.Append(' ');
            commandLine.Append(args);

            // structure to specify how we want to start the process.
            var startupInfo = new StartupInfo
            {
                // we need to inform the process the size of the structure
                cb = (uint)Marshal.SizeOf(typeof(StartupInfo))
            };

            // a structure to hold the process information
            ProcessInfo processInfo = new ProcessInfo();

            // The handles are closed in finally, so they are released both after success and when
            // Win32Exception is thrown.
            try
            {
                // call the method
                bool success = CreateProcessWrapper.CreateProcess(
                                            null, // Application name
                                            commandLine,  // Command line
                                            IntPtr.Zero,  // Inheritance
                                            IntPtr.Zero,  // Inheritance
                                            false,  // Inherit Handles?
                                            0,  // creation flags
                                            IntPtr.Zero, // environment block pointer
                                            null, // Use parents starting directory
                                            ref startupInfo,  // Startup Info
                                            out processInfo); // process info

                // if it failed
                if (!success)
                {
                    // The parameterless Win32Exception reads the last Win32 error. This works
                    // because the import sets SetLastError.
                    throw new Win32Exception(); // throw the exception
                }
            }
            finally
            {
                // free the returned process handle
                if (processInfo.hProcess != IntPtr.Zero)
                {
                    // Closing these handles does not stop the child process. It only releases this
                    // process's references, so the child keeps running untracked.
                    CreateProcessWrapper.CloseHandle(processInfo.hProcess);
                    processInfo.hProcess = IntPtr.Zero;
                }

                // free the returned thread handle
                if (processInfo.hThread != IntPtr.Zero)
                {
                    // The thread handle is returned separately from the process handle and must be
                    // closed on its own.
                    CreateProcessWrapper.CloseHandle(processInfo.hThread);
                    processInfo.hThread = IntPtr.Zero;
                }
            }
        }
    }
}
