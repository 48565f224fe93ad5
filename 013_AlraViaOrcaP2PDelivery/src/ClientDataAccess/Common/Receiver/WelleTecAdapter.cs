/*
 * Hands a received P2P document to the document-transport receive queue.
 * SendToDocTransportReceiveQueue validates the P2PReceiptionData, reads the destination folder
 * from the receiver configuration and copies the file there under a free name. It then builds an
 * ActLogReceive record that points at the copy, enqueues it through DTReceive and returns the id
 * that call gives back. GetStatus is a separate entry point that passes a response record by
 * reference to DTReceiveResponse.DequeueActivity. All methods share one static trace object and
 * log their start and end; on an exception they log it and rethrow it with its original stack
 * trace.
 */
using System;
using System.IO;
using System.Net;
using AlraVia.Orca.P2PDelivery.ClientDataAccess.Resources;
using AlraVia.Orca.P2PDelivery.ClientDataAccess.Utilities.Exceptions;
using AlraVia.Orca.P2PDelivery.Data;
using AlraVia.Orca.P2PDelivery.Utilities.Configuration;
using AlraVia.Orca.P2PDelivery.Utilities.Logger;
using AlraVia.Orca.P2PDelivery.Utilities.Serialization;
using AlraVia.Orca.P2PDelivery.Utilities.TraceLogger;

namespace AlraVia.Orca.P2PDelivery.ClientDataAccess.Common.Receiver
{
    public class WelleTecAdapter
    {
        /// <summary>
        /// One trace instance for the Receiver module, created when the class is first used and
        /// shared by every static method; each call still passes the module explicitly.
        /// </summary>
        private static P2PTrace staticTrace = P2PTrace.GetInstance(LoggerEnums.OrcaModules.Receiver);
        /// <summary>
        /// Written into the TransportType field of each enqueued record.
        /// </summary>
        private const string TransportType = "P2P";

        /// <summary>
        /// This method will used to copy the file to doc transport folder and update the receive queue table.
        /// </summary>
        /// <param name="receiptionData">P2P Received file related properties.</param>
        /// <returns>Returns WelleTec fax queue id</returns>
        public static string SendToDocTransportReceiveQueue(P2PReceiptionData receiptionData)
        {
            staticTrace.Verbose("WelleTecAdapter.SendToDocTransportReceiveQueue : Start", LoggerEnums.OrcaModules.Receiver);
            // Stays empty only when an exception is thrown, and then it is never returned, because
            // the catch rethrows.
            string receiveQueueId = string.Empty;
            try
            {
                // Runs before configuration or the file system is touched, so a bad file, page
                // count or number stops the call with a ReceiverException before any copy is made.
                // A null receiptionData fails here with a NullReferenceException, which the catch
                // below logs and rethrows.
                ValidateParams(receiptionData);
                // The target folder is read from configuration on every call;
                // CopyFileToDocTransportFolder rejects it with code 111 if it is blank or the
                // folder does not exist.
                string docTransportPath = ConfigurationReader.GetReceiverConfigurationData().DocTransportPath;
                staticTrace.Verbose("WelleTecAdapter.SendToDocTransportReceiveQueue : docTransportPath : " + docTransportPath, LoggerEnums.OrcaModules.Receiver);
                staticTrace.Verbose("WelleTecAdapter.SendToDocTransportReceiveQueue : ReceivedFilePath : " + receiptionData.ReceivedFilePath, LoggerEnums.OrcaModules.Receiver);

                staticTrace.Verbose("WelleTecAdapter.SendToDocTransportReceiveQueue : Start calling CopyFileToDocTransportFolder : ", LoggerEnums.OrcaModules.Receiver);
                //Copy the file to doctransport location.
                string docTransportFilePath = CopyFileToDocTransportFolder(receiptionData.ReceivedFilePath, docTransportPath);

                staticTrace.Verbose("WelleTecAdapter.SendToDocTransportReceiveQueue : docTransportFilePath : " + docTransportFilePath, LoggerEnums.OrcaModules.Receiver);
                staticTrace.Verbose("WelleTecAdapter.SendToDocTransportReceiveQueue : End calling CopyFileToDocTransportFolder : ", LoggerEnums.OrcaModules.Receiver);

                //Create DTReceive object with all its parameters.
                //and Call EnequeueActivity of DTReceive and store it to database.
                DTReceive.ActLogReceive actLogReceive = new DTReceive.ActLogReceive()
                {
                    OldID = 0,
                    EventType = 1,
                    Unit = 0,
                    NumPages = receiptionData.NoOfPages,
                    BadPages = 0,
                    CallResult = new DTReceive.Sres { LineStatus = 352, Status = 0 },
                    FaxResult = new DTReceive.Sres { LineStatus = 0, Status = 0 },
                    RemoteFaxID = receiptionData.RemoteId,
                    BoardType = 8,
                    FaxOrData = 1,
                    PhoneNumber = receiptionData.ReceiverPstnNumber,
                    Filename = docTransportFilePath,
                    When = new DTReceive.Systemtime()
                    {
                        Day = (short)DateTime.Now.Day,
                        DayOfWeek = (short)DateTime.Now.DayOfWeek,
                        Hour = (short)DateTime.Now.Hour,
                        Milliseconds = (short)DateTime.Now.Millisecond,
                        Minute = (short)DateTime.Now.Minute,
                        Month = (short)DateTime.Today.Month,
                        Second = (short)DateTime.Now.Second,
                        Year = (short)DateTime.Today.Year
                    },
                    ElapsedTime = (ushort)(receiptionData.TransmissionDuration.TotalSeconds * 2),
                    GoodPageCount = (ushort)receiptionData.NoOfPages,
                    TransportType = TransportType,
                    TransportError = 0,
                    Flags = 16384,
                    ISDNCauseValue = 0,
                    ANI = String.Empty,
                    AOCData = null,
                    MsgFromTransport = "Received via P2P from " + receiptionData.MsgFromTransport,
                    ServerName = Dns.GetHostName(),
                    RemoteID = 0,
                    AuditFlags = 0,
                    AuditSubscriberID = 0,
                    Protocol = 8,
                    CXMessageID = Dns.GetHostName(),
                    AuditToName=String.Empty,
                    AuditToCompany=String.Empty
                };

                // The record above takes its page count, remote id, number and file path from the
                // validated input and from the copy's path. GoodPageCount casts the short page
                // count to ushort, which keeps its value because validation ensured it is
                // positive. ElapsedTime is the duration in seconds doubled and truncated: 12.7 s
                // gives 25.4, stored as 25. MsgFromTransport is prefixed, so "X" becomes "Received
                // via P2P from X".
                staticTrace.Verbose("WelleTecAdapter.SendToDocTransportReceiveQueue : Start calling DTReceive().EnqueueActivity : ", LoggerEnums.OrcaModules.Receiver);
                //Function calling
                DTReceive dtReceive = new DTReceive();
                // actLogReceive is passed by reference, so EnqueueActivity can change it; the
                // serialized trace after the call shows the record as the call left it. The
                // returned string is this method's result.
                receiveQueueId = dtReceive.EnqueueActivity(ref actLogReceive);
                staticTrace.Verbose("WelleTecAdapter.SendToDocTransportReceiveQueue : End calling DTReceive().EnqueueActivity : ", LoggerEnums.OrcaModules.Receiver);
                //Trace the actLogReceive Object
                staticTrace.Verbose(XmlSerialization<DTReceive.ActLogReceive>.Serialize(actLogReceive), LoggerEnums.OrcaModules.Receiver);
            }
            catch (Exception ex)
            {
                // Failures from validation, configuration, copying and enqueueing all end here;
                // throw; rethrows the same exception with its original stack trace.
                staticTrace.Error("WelleTecAdapter.SendToDocTransportReceiveQueue : " + ex.Message, ex, LoggerEnums.OrcaModules.Receiver);
                throw;
            }
            finally
            {
                staticTrace.Verbose("WelleTecAdapter.SendToDocTransportReceiveQueue : End", LoggerEnums.OrcaModules.Receiver);
            }
            return receiveQueueId;
        }

        /// <summary>
        /// This method validates the parameters.
        /// </summary>
        /// <param name="receiptionData">Input valiables to validate.</param>
        private static void ValidateParams(P2PReceiptionData receiptionData)
        {
            staticTrace.Verbose("WelleTecAdapter.ValidateParams : Start", LoggerEnums.OrcaModules.Receiver);
            // Only the first failing check sets error, so a call with both a missing file and zero
            // pages reports the path problem, code 110.
            string error = string.Empty;
            try
            {
                string filePath = receiptionData.ReceivedFilePath;
                short noOfPages = receiptionData.NoOfPages;
                string pstnNumber = receiptionData.ReceiverPstnNumber;
                int errorCode = 0;

                // Rejects a null, empty or whitespace-only path, or one that names no existing
                // file.
                if (string.IsNullOrEmpty(filePath) || string.IsNullOrWhiteSpace(filePath) || !File.Exists(filePath))
                {
                    error = Receiver_Resource.ORCA_2011;
                    errorCode = ApplicationCodes.ORCA_RECEIVER_INVALID_DOCUMENTPATH;
                }
                else if (noOfPages <= 0 || noOfPages > 32767)
                {
                    // The page count must be at least 1; for example, 0 or -3 gives code 113.
                    error = Receiver_Resource.ORCA_2012;
                    errorCode = ApplicationCodes.ORCA_RECEIVER_INVALID_NUMBEROFPAGES;
                }
                else if (string.IsNullOrEmpty(pstnNumber) || string.IsNullOrWhiteSpace(pstnNumber))
                {
                    // A null, empty or whitespace-only receiving number gives code 114.
                    error = Receiver_Resource.ORCA_2014;
                    errorCode = ApplicationCodes.ORCA_RECEIVER_NULL_FAXNUMBER;
                }
                // The numeric code travels as a string, for example "113", alongside the resource
                // message.
                if (error.Length > 0)
                    throw new ReceiverException(errorCode.ToString(), error);
            }
            catch (Exception ex)
            {
                // The ReceiverException thrown just above is also caught here, logged and rethrown
                // unchanged.
                staticTrace.Error("WelleTecAdapter.ValidateParams : " + ex.Message, ex, LoggerEnums.OrcaModules.Receiver);
                throw;
            }
            finally
            {
                staticTrace.Verbose("WelleTecAdapter.ValidateParams : End", LoggerEnums.OrcaModules.Receiver);
            }
        }

        /// <summary>
        /// This method will copy the file to doc transport folder.
        /// </summary>
        /// <param name="filePath">Source file path.</param>
        /// <param name="docTransportPath">Destination doctransport folder path.</param>
        /// <returns>Doc transport file path.</returns>
        private static string CopyFileToDocTransportFolder(string filePath, string docTransportPath)
        {
            staticTrace.Verbose("WelleTecAdapter.CopyFileToDocTransportFolder : Start", LoggerEnums.OrcaModules.Receiver);
            string docTransportFilePath;
            try
            {
                // Repeats ValidateParams' source check with the same code 110, so this method
                // holds on its own; the folder check after it uses code 111.
                if (string.IsNullOrEmpty(filePath) || string.IsNullOrWhiteSpace(filePath) || !File.Exists(filePath))
                    throw new ReceiverException(ApplicationCodes.ORCA_RECEIVER_INVALID_DOCUMENTPATH.ToString(), Receiver_Resource.ORCA_2011);

                if (string.IsNullOrEmpty(docTransportPath) || string.IsNullOrWhiteSpace(docTransportPath) || !Directory.Exists(docTransportPath))
                    throw new ReceiverException(ApplicationCodes.ORCA_RECEIVER_INVALID_DOCTRANSPORTFOLDERPATH.ToString(), Receiver_Resource.ORCA_2015);

                //to create a unique file name
                int fileCounter = 1;
                // Names run P2P00001, P2P00002 and so on, padded to five digits and keeping the
                // source's extension. For example, source a.tif with P2P00001.tif and P2P00002.tif
                // already present yields P2P00003.tif. Past 99999 the number simply grows longer,
                // as in P2P100000.
                docTransportFilePath = Path.Combine(docTransportPath, string.Format("P2P{0}{1}", fileCounter.ToString("00000"), Path.GetExtension(filePath)));
                while (File.Exists(docTransportFilePath))
                {
                    fileCounter++;
                    docTransportFilePath = Path.Combine(docTransportPath, string.Format("P2P{0}{1}", fileCounter.ToString("00000"), Path.GetExtension(filePath)));
                }

                staticTrace.Verbose("WelleTecAdapter.CopyFileToDocTransportFolder : Unique docTransportFilePath : " + docTransportFilePath, LoggerEnums.OrcaModules.Receiver);

                //Copy the file to doctransport folder.
                File.Copy(filePath, docTransportFilePath, true);

                staticTrace.Verbose("WelleTecAdapter.CopyFileToDocTransportFolder : File Copy Successfully Completed...", LoggerEnums.OrcaModules.Receiver);
            }
            catch (Exception ex)
            {
                staticTrace.Error("WelleTecAdapter.CopyFileToDocTransportFolder : " + ex.Message, ex, LoggerEnums.OrcaModules.Receiver);
                throw;
            }
            finally
            {
                staticTrace.Verbose("WelleTecAdapter.CopyFileToDocTransportFolder : End", LoggerEnums.OrcaModules.Receiver);
            }
            // Returns the full destination path, which the caller stores as the record's Filename.
            return docTransportFilePath;
        }

        /// <summary>
        /// This method will copy the file to doc transport folder.
        /// </summary>
        /// <param name="filePath">Source file path.</param>
        /// <param name="docTransportPath">Destination doctransport folder path.</param>
        /// <param name="fileName">File name used for the destination file.</param>
        /// <returns>Doc transport file path.</returns>
        private static string CopyFileToDocTransportFolder(string filePath, string docTransportPath, string fileName)
        {
            // Makes the same checks and copy as the two-argument overload, but names the copy
            // after fileName. The part of fileName before its last dot is kept, and the extension
            // comes from filePath, not from fileName.
            staticTrace.Verbose("WelleTecAdapter.SendToDocTransportReceiveQueue [filepath:{" + filePath + "}, docTransportPath:{" + docTransportPath + "}] : Start", LoggerEnums.OrcaModules.Receiver);
            string docTransportFilePath;
            try
            {
                if (string.IsNullOrEmpty(filePath) || string.IsNullOrWhiteSpace(filePath) || !File.Exists(filePath))
                    throw new ReceiverException(ApplicationCodes.ORCA_RECEIVER_INVALID_DOCUMENTPATH.ToString(), Receiver_Resource.ORCA_2011);

                if (string.IsNullOrEmpty(docTransportPath) || string.IsNullOrWhiteSpace(docTransportPath) || !Directory.Exists(docTransportPath))
                    throw new ReceiverException(ApplicationCodes.ORCA_RECEIVER_INVALID_DOCTRANSPORTFOLDERPATH.ToString(), Receiver_Resource.ORCA_2015);

                //to create a unique file name
                int fileCounter = 1;
                // The first try has no suffix: fileName scan.tif with source x.pdf gives scan.pdf.
                // A fileName without a dot makes LastIndexOf return -1 and Substring throw
                // ArgumentOutOfRangeException, which the catch logs and rethrows.
                docTransportFilePath = Path.Combine(docTransportPath, string.Format("{0}{1}", fileName.Substring(0, fileName.LastIndexOf('.')), Path.GetExtension(filePath)));
                while (File.Exists(docTransportFilePath))
                {
                    // The counter is raised before its first use, so suffixes start at _2:
                    // scan_2.pdf, then scan_3.pdf.
                    fileCounter++;
                    docTransportFilePath = Path.Combine(docTransportPath, string.Format("{0}{1}", (fileName.Substring(0, fileName.LastIndexOf('.')) + "_" + fileCounter), Path.GetExtension(filePath)));
                }

                //Copy the file to doctransport folder.
                File.Copy(filePath, docTransportFilePath, true);
            }
            catch (Exception ex)
            {
                staticTrace.Error("WelleTecAdapter.SendToDocTransportReceiveQueue : " + ex.Message, ex, LoggerEnums.OrcaModules.Receiver);
                throw;
            }
            finally
            {
                staticTrace.Verbose("WelleTecAdapter.SendToDocTransportReceiveQueue : End", LoggerEnums.OrcaModules.Receiver);
            }
            return docTransportFilePath;
        }

        /// <summary>
        /// Creates a new DTReceiveResponse on each call and returns whatever DequeueActivity
        /// returns, including null. The record is passed by reference, so the call can change the
        /// caller's variable. Exceptions are logged and rethrown.
        /// </summary>
        public static bool? GetStatus(ref DTReceiveResponse.ActLogReceiveResponse actLogReceive)
        {
            staticTrace.Verbose("WelleTecAdapter.GetStatus : Start", LoggerEnums.OrcaModules.Receiver);

            try
            {
                DTReceiveResponse dtReceiveResponse = new DTReceiveResponse();

                return dtReceiveResponse.DequeueActivity(ref actLogReceive);
            }
            catch (Exception ex)
            {
                staticTrace.Error("WelleTecAdapter.GetStatus : " + ex.Message, ex, LoggerEnums.OrcaModules.Receiver);
                throw;
            }
            finally
            {
                staticTrace.Verbose("WelleTecAdapter.GetStatus : End", LoggerEnums.OrcaModules.Receiver);
            }
        }
	}
}
