/*
 * Declares the calls a fax client offers over the hosted service, each one synchronous. Send
 * returns a job id string, and the per-job calls take a jobId string. The profile, queue, ping and
 * owner calls take no job argument. MostRecentError is the only member that can be written;
 * Username and ServiceUri can only be read.
 */
using System;
using System.Collections.Generic;

namespace Fax.ZenreRoApi
{
    /// <summary>
    /// The hosted fax service client as ZenreRoBuffer uses it: ZenreRoClient's operations
    /// (the "IZenreRoClient Members" region) and the account and queue calls the buffer makes.
    /// </summary>
    public interface IZenreRoClient
    {
        string Username { get; }

        Uri ServiceUri { get; }

        /// <summary>
        /// Has a setter, so code that holds only the interface can clear or replace the stored
        /// error, not just read it.
        /// </summary>
        Exception MostRecentError { get; set; }

        CancelInfo Cancel(string jobId);

        DocumentInfo Download(string jobId);

        IEnumerable<InboundInfo> GetReceives(DateTime from, DateTime to, int? maxCount);

        StatusResult GetStatus(string jobId);

        /// <summary>
        /// In the example, the returned id goes straight to ZenreRoBuffer.StartTrackingStatus, and
        /// each whole TIFF file becomes one entry of tiffs. Every parameter after tiffs is optional
        /// and defaults to an empty string or false.
        /// </summary>
        string Send(
            string messageId,
            string customId,
            string faxNumber,
            bool fine,
            List<byte[]> tiffs,
            string billingcode = "",
            string fromEmailAddress = "",
            bool useZenreRoCoversheet = false,
            string csName = "",
            string csToName = "",
            string csToCompany = "",
            string csFromName = "",
            string csAttn = "",
            string csSubject = "",
            string csNotes = "");

        void Close();

        string GetDiagnostics(string jobId);

        string ProfileRead(string itemName);

        void ProfileUpdate(string name, string value);

        void ProfileUpdateReportFormat(string name, string password, bool production);

        DocumentInfo QueuedDocumentRetrieve(uint? groupNumber);

        DocumentInfo QueuedDocumentRetrieveEx(uint? groupNumber, bool ignoreReport = false);

        void QueuedDocumentRelease(QueuedDocumentId documentId);

        TimeSpan Ping();

        void EnsureOwner(bool verboseErrorMessage, params string[] expectedOwners);
    }
}
