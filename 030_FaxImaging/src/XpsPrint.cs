/*
 * Prints an XPS file on an STA thread, either to a named local queue or to an output file through
 * the Win32 spooler, then polls the job until it reaches a stopping status. Print fills in a
 * default callback and hands PrintSta to XpsHelper.WpfInvoker. PrintSta picks AddJob or
 * SpoolToFile and loops, calling canContinue and then refreshing the job. It throws unless the job
 * ended printed or completed.
 */
namespace Fax.Imaging
{
    using System;
    using System.ComponentModel;
    using System.IO;
    using System.Printing;
    using System.Runtime.InteropServices;
    using System.Threading;

    public static class XpsPrint
    {
        public static void Print(string xpsFile, string printerName, string outputFile, System.Func<PrintJobStatus, bool> canContinue)
        {
            // The default callback only paces polling: it sleeps 50 ms per check and never
            // cancels.
            if (canContinue == null)
                canContinue = status => { Thread.Sleep(50); return true;  };

            XpsHelper.WpfInvoker(() => PrintSta(xpsFile, printerName, outputFile, canContinue));
        }

        private static void PrintSta(string xpsFile, string printerName, string outputFile, System.Func<System.Printing.PrintJobStatus, bool> canContinue)
        {
            using (var printServer = new LocalPrintServer())
            {
                var queue = printServer.GetPrintQueue(printerName);

                var jobName = "Render " + Path.GetFileName(xpsFile);

                // Cannot pass a print ticket because it will use the defaultdevice print ticket XML
                var info = string.IsNullOrEmpty(outputFile)
                    ? queue.AddJob(jobName, xpsFile, true)
                    : SpoolToFile(queue, jobName, xpsFile, outputFile);

                // Any of these statuses ends the wait; only printed and completed are success, so a
                // blocked, offline or failed job raises an error below.
                while ((info.JobStatus & (PrintJobStatus.Blocked
                   | PrintJobStatus.UserIntervention
                   | PrintJobStatus.Deleted
                   | PrintJobStatus.Error
                   | PrintJobStatus.Offline
                   | PrintJobStatus.Printed
                   | PrintJobStatus.Completed)) == 0)
                {
                    // A false return cancels the job and returns without an exception, so a
                    // cancelled print looks like success to the caller.
                    if (!canContinue(info.JobStatus))
                    {
                        info.Cancel();
                        return;
                    }
                    // JobStatus is a snapshot. Refresh reloads it; without it the loop would keep
                    // re-testing the same value.
                    info.Refresh();
                }
                // For example, a job that went Offline leaves the loop but has neither Printed nor
                // Completed set, so this throws with its status.
                if ((info.JobStatus & (PrintJobStatus.Printed | PrintJobStatus.Completed)) == 0)
                    throw new InvalidOperationException(new Localization.LocalizedString(typeof(XpsPrint), "PrintFailed", "Printing {0} on {1} stopped with job status {2}.", xpsFile, printerName, info.JobStatus));
            }
        }

        /// <summary>
        /// AddJob cannot name an output file, so a job with one is spooled through winspool with
        /// DOC_INFO_1.pOutputFile set (for instance to the XPS document writer), the XPS file as its data.
        /// </summary>
        private static PrintSystemJobInfo SpoolToFile(PrintQueue queue, string jobName, string xpsFile, string outputFile)
        {
            IntPtr printer;
            if (!OpenPrinter(queue.FullName, out printer, IntPtr.Zero))
                throw new Win32Exception();
            try
            {
                // Level 1 tells StartDocPrinter to read a DOC_INFO_1. It returns the new job id,
                // or 0 on failure.
                var jobId = StartDocPrinter(printer, 1, new DocInfo1 { DocName = jobName, OutputFile = outputFile, DataType = "XPS_PASS" });
                if (jobId == 0)
                    throw new Win32Exception();
                var info = queue.GetJob(jobId);
                // The whole XPS file is read into memory and sent in a single WritePrinter call.
                var bytes = File.ReadAllBytes(xpsFile);
                int written;
                // The Win32Exception is built before EndDocPrinter runs because it reads the last
                // error when constructed, and EndDocPrinter would overwrite it.
                var error = WritePrinter(printer, bytes, bytes.Length, out written) ? null : new Win32Exception();
                EndDocPrinter(printer);
                if (error != null)
                    throw error;
                return info;
            }
            finally
            {
                // The handle from a successful OpenPrinter is closed here even when
                // StartDocPrinter or WritePrinter throws.
                ClosePrinter(printer);
            }
        }

        /// <summary>
        /// This is marshalled by reference as DOC_INFO_1, so the field order must stay DocName,
        /// OutputFile, DataType, each a Unicode string pointer.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        private class DocInfo1
        {
            public string DocName;
            public string OutputFile;
            public string DataType;
        }

        /// <summary>
        /// CharSet.Unicode binds the wide-character entry points to match DocInfo1's strings.
        /// SetLastError lets Win32Exception read each call's error code.
        /// </summary>
        [DllImport("winspool.drv", CharSet = CharSet.Unicode, SetLastError = true)]
        private static extern bool OpenPrinter(string printerName, out IntPtr printer, IntPtr defaults);

        [DllImport("winspool.drv", CharSet = CharSet.Unicode, SetLastError = true)]
        private static extern int StartDocPrinter(IntPtr printer, int level, [In] DocInfo1 docInfo);

        [DllImport("winspool.drv", SetLastError = true)]
        private static extern bool WritePrinter(IntPtr printer, byte[] bytes, int count, out int written);

        [DllImport("winspool.drv", SetLastError = true)]
        private static extern bool EndDocPrinter(IntPtr printer);

        [DllImport("winspool.drv", SetLastError = true)]
        private static extern bool ClosePrinter(IntPtr printer);
    }
}
