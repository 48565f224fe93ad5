/*
 * Sends a set of document profiles as one fax. Each profile is printed through a temporary printer
 * whose port is a file in the temp folder, each output is moved to a numbered RFeDoc#.pcl file,
 * and the fax control program is then run on those files. Send fixes the order: clear old output,
 * install the printer and make it the default, print and move each document, start the fax
 * program, then put the old default back. The previous default printer name and the printer-ready
 * flag are static, so all instances share them.
 */
using System;
using System.Globalization;
using System.IO;
using System.Diagnostics;
using System.Printing;
using System.Runtime.InteropServices;
using System.ComponentModel;
using System.Threading;
using Fax.Configuration;
using Fax.Diagnostics;
using Fax.Localization;
using Fax.Print;
using Hummingbird.DM.Extensions.Interop.DOCSObjects;

namespace RFeDocsOMExtender
{
    internal class RFObjectFax
    {
        public RFObjectFax(IDocProfiles profiles)
        {
            docProfiles = profiles;
            numDocs = profiles.Count;
        }

        /// <summary>
        /// Puts the user's previous default printer back if this object's Send switched it and
        /// did not get to restore it.
        /// </summary>
        ~RFObjectFax()
        {
            if (defaultPrinterSwitched)
                RestoreDefaultPrinter();
        }

        public void Send()
        {
            // File.Exists also returns false for a null path, so an unconfigured FaxCtrlPath stops
            // the send here too.
            if (!File.Exists(myConfigInfo.FaxCtrlPath))
            {
                var exceptionMsg = new LocalizedString(GetType(), "Send.FaxCtrlMissing",
                    "WelleTec FaxPrinter is not properly installed on this machine. FaxCtrlPath: {0}",
                    myConfigInfo.FaxCtrlPath);
                throw new Exception(exceptionMsg);
            }

            // Ten is the most, which keeps output names within RFeDoc0.pcl to RFeDoc9.pcl.
            if (docProfiles.Count > 10)
            {
                var exceptionMsg = new LocalizedString(GetType(), "Send.ExceedMaxDocumentsAttached",
                    "Attaching more than 10 documents to a fax is not supported - please redo your selection before attempting to send as a fax.");
                throw new Exception(exceptionMsg);
            }

            // Old output is removed first so that SpawnRfQuickFax, which takes every consecutive
            // RFeDoc#.pcl it finds, sends only this run's files.
            CleanupTempPath();
            SetupRfPrinter();

            var countPrinted = 0;
            try
            {
                for (var i = 1; i <= docProfiles.Count; i++)
                {
                    // A document that fails to print is skipped with no activity record and does
                    // not use up an output number.
                    if (!docProfiles[i].PrintDoc())
                    {
                        continue;
                    }
                
                    // countPrinted grows only when a move succeeds, so names stay gapless: if
                    // documents 1 and 3 print and 2 fails, they become RFeDoc0.pcl and
                    // RFeDoc1.pcl. The activity is still recorded when the move fails.
                    if (CopyPrintedFile(countPrinted))
                        ++countPrinted;
                    docProfiles[i].AddUserDefinedActivity(new LocalizedString(GetType(), "Send.Activity",
                        "Output as an image for submitting to WelleTec server for faxing."));
                }

                if (countPrinted > 0)
                    SpawnRfQuickFax();
            }
            finally
            {
                // The default printer is put back at once, also when nothing was printed or a
                // step threw.
                RestoreDefaultPrinter();
                // Cleared so the finalizer does not restore the default a second time.
                defaultPrinterSwitched = false;
            }
        }


        /// <summary>
        /// Find all temp files (we print beginning as RFeDoc0.pcl and continue indexing *after* the last file we find
        /// inclusively) and batch those files to a Quick Fax command.
        /// </summary>
        private void SpawnRfQuickFax()
        {
            if (myConfigInfo.FaxCtrlPath == null)
                throw new InvalidOperationException(new LocalizedString(GetType(), "SpaqnRfQuickFax.NoFaxCtrlPath",
                    "FaxCtrl path is not known."));
            var numFiles = 0;
            // Arguments are bare file names, e.g. "-E RFeDoc0.pcl RFeDoc1.pcl ". They resolve
            // because the working directory set below is the temp folder.
            var args = string.Format("-E ");
            // Counting stops at the first missing number, so any file after a gap is not sent.
            while (File.Exists(Path.Combine(Path.GetTempPath(),
                string.Format("RFeDoc{0}.pcl", numFiles.ToString(CultureInfo.InvariantCulture)))))
            {
                args += string.Format("RFeDoc{0}.pcl ", numFiles.ToString(CultureInfo.InvariantCulture));
                ++numFiles;
            }
            if (numFiles == 0)
            {
                throw new FileNotFoundException(
                    new LocalizedString(GetType(), "SpaqnRfQuickFax.NoPclFile", "Could not locate {0}.",
                        "RFeDoc#.pcl"), "RFeDoc#.pcl");
            }

            var processInfo = new ProcessStartInfo
            {
                CreateNoWindow = false,
                UseShellExecute = false,
                FileName = myConfigInfo.FaxCtrlPath,
                Arguments = args,
                WorkingDirectory = Path.GetTempPath(),
            };

            // Blocks until the fax program exits, so Send restores the default printer only after
            // it has closed.
            using (var faxCtrl = Process.Start(processInfo))
            {
                faxCtrl.WaitForExit();
            }
        }

        private static readonly Log log = new Log("Object Fax", "Object Fax diagnostics");

        /// <summary>
        /// Move the printed file to a numbered order.
        /// Does not check for access to the local port - waits 3s and checks ten times before giving up.
        /// </summary>
        /// <param name="countPrinted">index of the file to be moved - rfdoc0.pcl through rfdoc9.pcl migh be moved.</param>
        /// <returns>true of success, false otherwise.</returns>
        private bool CopyPrintedFile(int countPrinted)
        {
            // Each attempt, failed or not, is followed by a 3 s pause, so one call takes from 3 s
            // up to 30 s over ten tries. Any exception from File.Move, such as the port file still
            // being written, counts as a failed try. Nothing is tried if the printer was never set
            // up.
            var moved = false;
            var tries = 0;
            while (!moved && rfdocPrinterValid && tries < 10)
            {
                try
                {
                    File.Move(rfdocPrinterLocalPort,
                        Path.Combine(Path.GetTempPath(),
                            string.Format("RFeDoc{0}.pcl",
                                countPrinted.ToString(CultureInfo.InvariantCulture))));
                    moved = true;
                }
                catch
                {
                    moved = false;
                }
                Thread.Sleep(3000);
                ++tries;
            }
            return moved;
        }

        private void SetupRfPrinter()
        {
            // An existing printer of the same name is deleted so it is added anew on the temp-file
            // port with the named driver.
            if (PrinterPort.DoesPrinterExist(RfdocPrinterName))
            {
                PrinterPort.DeletePrinter(RfdocPrinterName);
            }

            // A failure here throws before the default printer is changed.
            if (!PrinterPort.AddPrinter(RfdocPrinterName, RfdocDriverName, rfdocPrinterLocalPort, false))
                throw new Exception(
                    new LocalizedString(GetType(), "SetupRfPrinter.AddPrinter.Failure",
                        "Failed to add printer {0} using driver {1} on port {2}.", RfdocPrinterName,
                        RfdocDriverName, rfdocPrinterLocalPort));
            // The profiles are printed later in Send, while this printer is the default.
            SetMyDefaultPrinter(RfdocPrinterName);
            defaultPrinterSwitched = true;
            rfdocPrinterValid = true;
        }

        private void SetMyDefaultPrinter(string rfdocPrinterName)
        {
            try
            {
                // The previous default is recorded before switching; a failure is logged and
                // stops the send before anything prints on the old default.
                rfdocPrevDefaultPrinterName = LocalPrintServer.GetDefaultPrintQueue().Name;
                var ret = WinSpool.SetDefaultPrinter(rfdocPrinterName);
                if (!ret)
                    throw new Win32Exception(Marshal.GetLastWin32Error());
            }
            catch (Exception ex)
            {
                log.Error(LogLevel.Verbose, new LocalizedString(GetType(), "SetDefaultPrinter.Error",
                    "Problem setting the default printer - {0}."), ex);
                throw;
            }
        }

        private static void RestoreDefaultPrinter()
        {
            // Does nothing when no previous default was recorded; the result of the call is not
            // checked.
            if (!string.IsNullOrEmpty(rfdocPrevDefaultPrinterName))
            {
                WinSpool.SetDefaultPrinter(rfdocPrevDefaultPrinterName);
            }
        }

        private readonly IDocProfiles docProfiles;

        private int numDocs;
        /// <summary>
        /// Printer output lands in this one file. CopyPrintedFile moves it away after each document
        /// so the next print starts a new file.
        /// </summary>
        private static readonly string rfdocPrinterLocalPort =
            Path.Combine(Path.GetTempPath(), "RFeDocsOMExtender.pcl");

        private const string RfdocPrinterName = "RFeDocsOMExtender File Printer";
        private const string RfdocDriverName = "HP LaserJet 5200 Series PCL 5";
        private static bool rfdocPrinterValid;
        private static string rfdocPrevDefaultPrinterName;
        private bool defaultPrinterSwitched;
        private readonly RfClientConfiguration myConfigInfo = new RfClientConfiguration();
        private static void CleanupTempPath()
        {
            // The pattern matches without regard to case on Windows, so it removes the RFeDoc#.pcl
            // files and also a leftover RFeDocsOMExtender.pcl port file.
            foreach (var pclFile in Directory.GetFiles(Path.GetTempPath(), "rfedoc*.pcl"))
            {
                File.Delete(pclFile);
            }
        }
    }
}
