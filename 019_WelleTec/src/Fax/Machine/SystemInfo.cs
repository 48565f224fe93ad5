/*
 * Answers architecture and folder questions from environment variables read through the settable
 * QueryEnvironmentVariable source, which a caller may replace. Is64BitProcess and IsWow64 combine
 * into Is64BitPlatform and pick between the Program Files variables. FixProgramFilesFolderName
 * chains GetProgramFilesFolder and GetProgramFilesx86Folder to move a path between them.
 */
using System.IO;
using System.Runtime.InteropServices.ComTypes;
using Fax.Configuration;
using Microsoft.VisualBasic.Devices;

namespace Fax.Machine
{
    using System;

    /// <summary> Class to find out system information for OS version, architecture, etc.  </summary>
    public class SystemInfo
    {
        private static readonly SystemInfo @default = new SystemInfo();

        public IQueryEnvironmentVariable QueryEnvironmentVariable { get; set; }

        public SystemInfo()
        {
            this.QueryEnvironmentVariable = new SystemQueryEnvironmentVariable();
        }

        public static SystemInfo Default
        {
            get { return @default; }
        }

        public bool IsWow64()
        {
            string architecture = QueryEnvironmentVariable.GetEnvironmentVariable("PROCESSOR_ARCHITEW6432");
            // A non-empty PROCESSOR_ARCHITEW6432 marks a 32-bit process on 64-bit Windows.
            return !string.IsNullOrEmpty(architecture);
        }

        public bool Is64BitProcess()
        {
            // Matches any value containing "64", such as AMD64 or IA64.
            return QueryEnvironmentVariable.GetEnvironmentVariable("PROCESSOR_ARCHITECTURE").Contains("64");
        }

        public bool Is64BitPlatform()
        {
            return Is64BitProcess() || IsWow64();
        }

        public string GetProgramFilesx86Folder()
        {
            if (Is64BitProcess() || IsWow64())
            {
                return QueryEnvironmentVariable.GetEnvironmentVariable("ProgramFiles(x86)");
            }

            return QueryEnvironmentVariable.GetEnvironmentVariable("ProgramFiles");
        }

        public string GetProgramFilesFolder()
        {
            // Under WOW64 a 32-bit process sees the x86 folder in ProgramFiles, so the native
            // folder is read from ProgramW6432.
            if (Is64BitProcess() || !IsWow64())
            {
                return QueryEnvironmentVariable.GetEnvironmentVariable("ProgramFiles");
            }

            return QueryEnvironmentVariable.GetEnvironmentVariable("ProgramW6432");
        }

        public string FixProgramFilesFolderName(string folder)
        {
            string programFiles = GetProgramFilesFolder();
            if (folder.StartsWith(programFiles))
            {
                int len = programFiles.Length;
                // Example: programFiles "C:\Program Files" and folder "C:\Program Files\App" give
                // len 16, raised to 17 to skip the separator, leaving "App".
                if (!programFiles.EndsWith(@"\"))
                {
                    len++;
                }

                folder = Path.Combine(GetProgramFilesx86Folder(), folder.Substring(len));
            }

            return folder;
        }

        public int GetLogicalProcessorCount()
        {
            return Environment.ProcessorCount;
        }

        public uint GetPhysicalRamGigs()
        {
            var computer = new ComputerInfo();
            // The divisor is 1,048,576,000 and the division truncates, so 8 GiB (8,589,934,592
            // bytes) yields 8.
            ulong gigs = computer.TotalPhysicalMemory / (1024 * 1024 * 1000);
            return (uint) gigs;
        }
    }
}
