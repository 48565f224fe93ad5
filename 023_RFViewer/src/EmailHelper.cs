/*
 * Merges several image files into one temporary TIFF and hands it to a mail client. It can do this
 * through a mailto: URL launched with the shell, or through Outlook automation, which opens a new
 * message with the TIFF attached. Each path keeps the temp file until the user is done: the mailto
 * path waits for the started process to exit, and the Outlook path blocks on a modal Display. The
 * Outlook path checks for Outlook first, and afterwards quits it only if it was not already
 * running.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using Fax.Error;
using Fax.Imaging.Tiff;
using Fax.IO;
using Fax.Storage;
using Microsoft.Office.Interop.Outlook;
using RFViewer.Properties;
using Action = System.Action;
using Exception = System.Exception;
using MessageBox = System.Windows.MessageBox;
using Task = System.Threading.Tasks.Task;

namespace RFViewer
{
    class EmailHelper
    {
        public void SendAsMailTo(IEnumerable<string> fileNames, string subject)
        {
            using (var tempTiff = FileHelper.GetTempFile())
            {
                TiffHelper.Combine(fileNames, tempTiff);
                // The temp file is removed when the using block ends, after the started mail
                // client process, if any, has exited.
                using (var process = Process.Start(string.Format("mailto:?subject={0}&attachment={1}", Uri.EscapeDataString(subject ?? string.Empty), tempTiff)))
                {
                    // Process.Start returns null when no new process was started; nothing is then
                    // waited on, and the using block ends at once.
                    process?.WaitForExit();
                }
            }
        }

        public static bool IsOutlookInstalled()
        {
            // Checks the Outlook.Application.11 through .15 class keys and returns true on the
            // first one found.
            for (int version = 11; version < 16; version++)
            {
                if (Registry.Exists($"\\HKLM\\Software\\Classes\\Outlook.Application.{version}"))
                {
                    return true;
                }
            }
            return false;
        }

        public void SendViaOutlook(IEnumerable<string> fileNames, string subject, string documentName)
        {
            if (!IsOutlookInstalled())
            {
                throw new InvalidOperationException(Resources.EmailHelper_OutlookNotInstalled);
            }
            using (var tempTiff = FileHelper.GetTempFile())
            {
                // Outlook needs a proper extension for some reason and not just 'temp'
                tempTiff.Path = Path.ChangeExtension(tempTiff.Path, "tif");
                TiffHelper.Combine(fileNames, tempTiff);

                // This is recorded before new Application(), which can start Outlook itself. It
                // needs both an OUTLOOK process and a registered running Outlook object.
                var wasOutlookInitiallyRunning =
                    Process.GetProcessesByName("OUTLOOK").Any() &&
                    Marshal.GetActiveObject("Outlook.Application") != null;

                _Application outlook = new Application();
                outlook.GetNamespace("MAPI").GetDefaultFolder(OlDefaultFolders.olFolderInbox);

                _MailItem mail = (MailItem) outlook.CreateItem(OlItemType.olMailItem);

                // The attachment appears under documentName rather than the temp file's name.
                mail.Attachments.Add((string)tempTiff, 1, 1, documentName);

                mail.Subject = subject;

                // Display(true) is modal, so this call blocks until the mail window closes and the
                // temp file outlives the user's editing.
                mail.Display(true);
                // Outlook is closed only if this method started it, so an Outlook the user already
                // had open stays open.
                if (!wasOutlookInitiallyRunning)
                {
                    ErrorHelper.Try(outlook.Quit);
                }
            }
        }
    }
}
