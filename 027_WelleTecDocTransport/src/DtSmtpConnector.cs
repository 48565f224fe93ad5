using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using System.Threading;
using System.Threading.Tasks;
using System.IO;
using System.Net;
using System.Net.Mail;
using System.Security;
using Fax.Cryptography;
using Fax.Storage;
using WelleTec.Tools.Diagnostics;

namespace WelleTec.DocTransport
{
    /// <summary>
    /// Implements IDtSmtpConnector, the interface for Smtp Connector process
    /// </summary>
    public class DtSmtpConnector : IDtSmtpConnector
    {
        /// <summary>
        /// Name of settings file
        /// </summary>
        public const string SettingsFile = @"DtSmtpConnector.settings.xml";

        /// <summary>
        /// Null until OnRun starts it; a second OnRun while it is set throws.
        /// </summary>
        private Task task;
        private CancellationTokenSource cancellation;
        private DtSmtpSettings smtpSettings;
        private SmtpClient smtpClient;

        //Secure string entropy byte array for encryption
        public static readonly byte[] SmtpEntropy = new byte[] { 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00 };

        //Scope of the protection of the data
        public static DataProtectionScope DataProtectionScope = DataProtectionScope.LocalMachine;

        /// <summary>
        /// Wrapper Encryption/Decryption Method to decrypt the Smtp password
        /// </summary>
        /// <param name="base64Ciphertext">Encrypted Password from settings file</param>
        /// <param name="postSimple">flag to denote if encryption is to be used</param>
        /// <returns></returns>
        public static string Decrypt(string base64Ciphertext, bool postSimple)
        {
            //Without the flag the settings file holds the plain text password
            if (!postSimple)
                return base64Ciphertext;
            else
            return Decrypt(base64Ciphertext);
        }

        /// <summary>
        /// Wrapper Encryption Method to Encrypt the Smtp Password
        /// </summary>
        /// <param name="plaintext">password to be encrypted</param>
        /// <returns></returns>
        public static string Encrypt(string plaintext)
        {
            // Passes the plain text straight to SimpleCrypto; the static entropy and scope fields
            // are not used by this wrapper.
            return SimpleCrypto.Encrypt(plaintext);
        }

        /// <summary>
        /// Wrapper Decryption Method to decrypt the Smtp Password
        /// </summary>
        /// <param name="base64Ciphertext">Encrypted Password from settings file</param>
        /// <returns></returns>
        public static string Decrypt(string base64Ciphertext)
        {
            return SimpleCrypto.Decrypt(base64Ciphertext);
        }

        /// <summary>
        /// Implement OnRun
        /// </summary>
        public void OnRun()
        {
            // Task is never reset to null here, so even after OnShutdown the same instance cannot
            // be started again.
            if (task != null)
                throw new InvalidOperationException("SMTP Connector cannot be started when it is already running.");

            // The token source must exist before the task starts, because Run reads
            // cancellation.Token on its first loop.
            cancellation = new CancellationTokenSource();
            task = new Task(this.Run);
            task.Start();
        }

        /// <summary>
        /// Main process for SMTP Connector, checks directory
        /// for files to be processed, authenticates, and passes
        /// them off to SMTP for sending.
        /// </summary>
        private void Run()
        {
            try
            {
                //Load the Connection settings for the SMTP Connector
                smtpSettings = DtSmtpSettings.Load();
                // An unset port (InvalidPort) keeps the client's default port.
                smtpClient = new SmtpClient(smtpSettings.SmtpServer);
                if (smtpSettings.SmtpPort > 0)
                    smtpClient.Port = smtpSettings.SmtpPort;
                smtpClient.EnableSsl = smtpSettings.Smtpssl;

                //The password needs to be configured by text setup
                //The Smtpps bit will need to be there to denote that it plain text password needs to get encrypted

                string realpassword = Decrypt(smtpSettings.SmtpPassword, smtpSettings.Smtpps);
                // When Smtpps is false the stored text was taken as plain, so it is encrypted, the
                // flag is set, and the file is re-saved so later starts decrypt it instead.
                if(!smtpSettings.Smtpps)
                {
                    //Encrypt password
                    smtpSettings.SetSmtpPassword(realpassword);

                    //Set the Smtp Secure Password (Smtpps) bit
                    smtpSettings.SetSmtpPs(true);

                    //Save settings
                    smtpSettings.SaveSettings();
                }

                //Create smtpClient Network Credential object from settings file
                NetworkCredential nwcredentials = new NetworkCredential(smtpSettings.SmtpUser, realpassword, smtpSettings.SmtpDomain);

                //force so it won't try to use logged in user for auth
                smtpClient.UseDefaultCredentials = false;
               
                //set creds for this client interface
                smtpClient.Credentials = nwcredentials;

                // WaitOne returns true once Cancel is called, so the loop polls every 5000 ms and
                // ends within one wait of shutdown.
                while (!cancellation.Token.WaitHandle.WaitOne(5000))
                {
                    // ReadUmInDirectory swallows its own exceptions, so a bad poll does not end
                    // this loop.
                    ReadUmInDirectory();
                }
            }
            catch (Exception ex)
            {
                // Every failure, including decrypt, credential or save errors, lands here and ends
                // the task, so no further polling happens until restart.
                throw new Exception("Could not process smtp messages, perhaps SmtpSettings.xml is missing.", ex);
            }
        }

        /// <summary>
        /// Implement OnShutDown
        /// </summary>
        public void OnShutdown()
        {
            // Halt the task.
            cancellation.Cancel();

            // Wait for the task to exit.
            this.task.Wait(TimeSpan.FromSeconds(10));
        }

        /// <summary>
        /// Called by Run(), every 5 seconds to check the unified messaging dir
        /// for new file;  files are passed off to "ProcessFile" to be passed
        /// on to secure SMTP process.
        /// </summary>
        private void ReadUmInDirectory()
        {
            // An exception in the scan stops this poll silently; the loop will try again next
            // poll.
            try
            {
                // Limit number of read files per poll.
                int readFile = 0;
                // Only files untouched for more than 2 seconds are taken, giving the writer time
                // to finish the record.
                TimeSpan age = new TimeSpan(0, 0, 2);
                List<string> toProcess = new List<string>();
                // Only top-level *.xml files are taken; renamed .processing files no longer match,
                // so a record is never picked twice.
                string[] xmlFiles = Directory.GetFiles(smtpSettings.UmFaxDirectory, "*.xml", SearchOption.TopDirectoryOnly);              
                foreach (string xmlFile in xmlFiles)
                {
                    if (DateTime.Now - File.GetLastWriteTime(xmlFile) > age)
                    {
                        var jobId = Path.GetFileNameWithoutExtension(xmlFile);
                        var processingFilePattern = jobId + ".processing";
                        processingFilePattern = Path.Combine(Path.GetDirectoryName(xmlFile), processingFilePattern);
                        // Renaming claims the record before processing. A record that cannot be
                        // renamed, for example because a .processing file of that name already
                        // exists, is logged and left as it is.
                        try
                        {
                            File.Move(xmlFile, processingFilePattern);
                        }
                        catch (Exception ex)
                        {
                            new EzTrace("DtSmtpConnector", "Cannot claim SIP email file") { Level = System.Diagnostics.TraceLevel.Error }.Error(xmlFile, ex);
                            continue;
                        }

                        // Add to list of xml files for processing.
                        toProcess.Add(processingFilePattern);

                        // Max of 50 file per poll.                      
                        //NOTE: change this to 1 or some number to limit the number of emails sent
                        //per poll. 
                        if (++readFile == 50)
                        {
                            // At most 50 records are claimed per poll; the rest wait for the next
                            // 5-second poll.
                            break;
                        }
                    }
                }
                //Pass the .u-m files to be processed
                foreach (var file in toProcess)
                {
                    // An exception from one file is logged and that record stays as .processing;
                    // the other records are still processed.
                    try
                    {
                        ProcessFile(file);
                    }
                    catch (Exception ex)
                    {
                        new EzTrace("DtSmtpConnector", "Cannot process SIP email file") { Level = System.Diagnostics.TraceLevel.Error }.Error(file, ex);
                    }
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Process files retrieved by "ReadUmInDirectory" to be
        /// packaged/authenticated and pushed to SMTP for sending.
        /// </summary>
        /// <param name="filename"></param>
        private void ProcessFile(string filename)
        {
            //Get settings from .u-m file for sending msg over SMTP
            DtUnifiedMessageFax xmlData = DtUnifiedMessageFaxStorageProvider.Load(filename);
            // SIPReferralData is split on ';' after removing "sip:"; index 1 must hold
            // name=smtp-address and index 2 name=context, or the next lines throw outside the try
            // and the .processing file is left behind.
            string[] slist = xmlData.SIPReferralData.Replace("sip:", "").Split(';');

            string sipAddress = Uri.UnescapeDataString(slist[1].Split('=')[1].Replace("smtp:", ""));
            string uri = Uri.UnescapeDataString(slist[2].Split('=')[1]);

            try
            {
                //Build the MailMessage and populate its values
                //Provide unauthenticated sender
                var addressFrom = new MailAddress(@"faxserver@sender.example", @"WelleTec UM"); 
                // MailAddress throws FormatException on a malformed address; that is caught below,
                // logged, and the files are still deleted.
                var addressTo = new MailAddress(sipAddress);
                var message = new MailMessage(addressFrom, addressTo) { Subject = @"Incoming Fax via UM" };
                // An attachment failure does not stop the send; the mail goes out without the
                // image and with a changed partner status.
                try
                {
                    //Create the attachment of the file
                    if (!IsInFaxDirectory(xmlData.FileName))
                        throw new IOException("Fax image is not located in the unified messaging directory.");
                    // Only paths inside the fax directory are attached, so a record cannot point
                    // the mail at an arbitrary file.
                    var attachment1 = new Attachment(xmlData.FileName, "image/tiff");
                    message.Attachments.Add(attachment1);

                }
                catch (Exception ex)
                {
                    //Trace
                    TextWriter sw = new StreamWriter(".\\UnifiedMessaging\\SendError.txt");
                    sw.WriteLine(ex.Message);
                    sw.WriteLine(xmlData.FaxNumber);
                    sw.WriteLine(xmlData.FileName);
                    sw.WriteLine(xmlData.PagesTransmitted.ToString());
                    sw.WriteLine(xmlData.PartnerStatus);
                    sw.WriteLine(xmlData.SIPReferralData);
                    sw.WriteLine("EmailAttachments:");
                    sw.WriteLine(message.Attachments.ToString());
                    sw.WriteLine(sipAddress);
                    // A success status is rewritten to a cancellation so the receiving system is
                    // not told a fax arrived when no image is attached; the new value feeds the
                    // PartnerStatus header.
                    if (xmlData.PartnerStatus.Contains("200 OK"))
                        xmlData.PartnerStatus = @"204 Fax cancelled";
                    sw.WriteLine(xmlData.PartnerStatus);
                    sw.Close();

                    //Clear out attachments if there is an exception (in the even file is disrupted or folder permissions are wrong)
                    message.Attachments.Clear();

                }
                //Add content classifiers
                message.Headers.Add("Content-Class", "MS-Exchange-UM-Partner");
                // These headers mark the mail as unified-messaging partner content, and the
                // context carries the uri taken from the referral data.
                message.Headers.Add("X-MS-Exchange-UM-PartnerContent", @"Fax");
                message.Headers.Add("X-MS-Exchange-UM-PartnerStatus", xmlData.PartnerStatus);
                message.Headers.Add("X-MS-Exchange-UM-PartnerContext", uri);

                //Custom Header Pages Transmitted
                //Send the number of pages with the email
                message.Headers.Add("X-FaxNumberOfPages", xmlData.PagesTransmitted.ToString());

                //Add a message in the body
                message.Body = @"Message from WelleTec Via SMTP Connector";

                //Send the email
                smtpClient.Send(message);

                //Remove sentmail to free memory
                message.Dispose();
            }
            catch (Exception e)
            {
                //Log Smtp Failure
                var srOutputFile = new StreamWriter(".\\UnifiedMessaging\\LogonError.txt");
                srOutputFile.WriteLine(e.Message);
                srOutputFile.WriteLine(smtpSettings.SmtpUser);
                srOutputFile.WriteLine(smtpSettings.SmtpDomain);
                srOutputFile.Close();
                // The log files are overwritten on each error, so only the most recent failure is
                // kept.
                new EzTrace("DtSmtpConnector", "Cannot create email") { Level = System.Diagnostics.TraceLevel.Error }.Error("EnqueueActivity", e);
            }
            finally
            {
                //Remove the .u-m file and fax.tif file
                try
                {
                    // Runs whether or not the send succeeded, so a failed fax is not retried; the
                    // image is deleted only when it lies inside the fax directory.
                    File.Delete(filename);
                    if (IsInFaxDirectory(xmlData.FileName))
                        File.Delete(xmlData.FileName);
                }
                catch (Exception ex)
                {
                    //Log exception
                    new EzTrace("DtSmtpConnector", "Cannot delete SIP email file(s)") { Level = System.Diagnostics.TraceLevel.Error }.Error("EnqueueActivity", ex);
                }
            }
        }

        /// <summary>
        /// Checks that a path resolves to a location inside the unified messaging directory.
        /// </summary>
        /// <param name="path"></param>
        /// <returns></returns>
        private bool IsInFaxDirectory(string path)
        {
            // Null or empty paths count as outside, so they are never attached or deleted.
            if (string.IsNullOrEmpty(path))
                return false;
            // The base gets exactly one trailing separator, so a sibling folder such as
            // "UnifiedMessaging2" does not pass the prefix test. Example: base "C:\Um\" accepts
            // "C:\Um\a.tif" but not "C:\Um2\a.tif".
            string baseDir = Path.GetFullPath(smtpSettings.UmFaxDirectory).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + Path.DirectorySeparatorChar;
            // GetFullPath collapses ".." segments first, so "C:\Um\..\x.tif" resolves outside and
            // fails.
            return Path.GetFullPath(path).StartsWith(baseDir, StringComparison.OrdinalIgnoreCase);
        }


    }
}
