namespace Fax.Imaging
{
    using System.IO;
    using System.Printing;
    using System.Threading;

    public static class XpsPrint
    {
        /// <summary>
        /// canContinue is polled with each job status while waiting; returning false cancels the
        /// job. When null, the default sleeps 50 ms per poll and never cancels.
        /// </summary>
        public static void Print(string xpsFile, string printerName, string outputFile, System.Func<PrintJobStatus, bool> canContinue)
        {
            if (canContinue == null)
                canContinue = status => { Thread.Sleep(50); return true;  };

            XpsHelper.WpfInvoker(() => PrintSta(xpsFile, printerName, outputFile, canContinue));
        }

        private static void PrintSta(string xpsFile, string printerName, string outputFile, System.Func<System.Printing.PrintJobStatus, bool> canContinue)
        {
            using (var printServer = new LocalPrintServer())
            {
                var queue = printServer.GetPrintQueue(printerName);

                // Cannot pass a print ticket because it will use the defaultdevice print ticket XML
                var info = queue.AddJob("Render " + Path.GetFileName(xpsFile), xpsFile, true);

                // Any of these statuses ends the wait, so a blocked, offline or failed job returns
                // without an error being raised.
                while (info.JobStatus != PrintJobStatus.Blocked
                   && info.JobStatus != PrintJobStatus.UserIntervention
                   && info.JobStatus != PrintJobStatus.Deleted
                   && info.JobStatus != PrintJobStatus.Error
                   && info.JobStatus != PrintJobStatus.Offline
                   && info.JobStatus != PrintJobStatus.Completed)
                {
                    // The cancel check also paces the loop; a check that returns at once makes
                    // this a busy spin.
                    if (!canContinue(info.JobStatus))
                    {
                        info.Cancel();
                        break;
                    }
                }
            }
        }
    }
}
