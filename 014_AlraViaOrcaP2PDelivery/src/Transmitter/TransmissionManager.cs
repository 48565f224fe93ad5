/*
 * Sends a fax file to a peer receiver service and records each attempt in a database transmission
 * log. SendFax calls SentFaxDataToRecipient, which validates the request and asks the registrar
 * for the receiver of the PSTN number. It then inserts a log row and drives InitiateTransmission,
 * TransmitDataInChunks and EndTransmission over a pooled receiver proxy, finalising the log row in
 * a finally block. When the receiver hands back a MessageID, SendFax polls GetReceptionStatus
 * until the fax is consumed, stores the reception status, and posts an encrypted transaction log
 * to the registrar for a delivered fax. The steps pass their state through instance fields, so
 * each step reads what an earlier step of the same send has written.
 */
using System;
using System.Linq;
using System.IO;
using System.Net;
using System.Data;
using System.ServiceModel;
using System.Threading;
using AlraVia.Orca.P2PDelivery.ClientDataAccess;
using AlraVia.Orca.P2PDelivery.ClientDataAccess.Receiver;
using AlraVia.Orca.P2PDelivery.ClientDataAccess.Registrar;
using AlraVia.Orca.P2PDelivery.ClientDataAccess.Resources;
using AlraVia.Orca.P2PDelivery.Common;
using AlraVia.Orca.P2PDelivery.WelleTecTransmitter.Data;
using AlraVia.Orca.P2PDelivery.WelleTecTransmitter.ObjectPool;
using AlraVia.Orca.P2PDelivery.Transmitter.Configuration;
using AlraVia.Orca.P2PDelivery.Transmitter.Configuration.Data;
using AlraVia.Orca.P2PDelivery.Utilities.Configuration;
using AlraVia.Orca.P2PDelivery.Utilities.Exceptions;
using AlraVia.Orca.P2PDelivery.Utilities.Logger;
using AlraVia.Orca.P2PDelivery.Utilities.Processes;
using AlraVia.Orca.P2PDelivery.Utilities.WelleTec;
using AlraVia.Orca.P2PDelivery.Utilities.TraceLogger;
using AlraVia.Orca.P2PDelivery.Utilities.ObjectPool;
using AlraVia.Orca.P2PDelivery.Utilities.EncryptDecript;
using System.Web;
using System.Net.Sockets;

namespace AlraVia.Orca.P2PDelivery.Transmitter
{
    /// <summary>
    /// The instance fields carry one send's state from SentFaxDataToRecipient into SendFax's later
    /// steps. A new send resets only the log row id and the message id. Every other field keeps its
    /// earlier value until the step that sets it runs again.
    /// </summary>
    public class TransmissionManager
    {

        /* Registrar License failure error code*/
        public const string REGISTRAR_LICENSEFAILURE_ERRORCODE = "ORCA_5007";

        /* Registrar Transmitter configuration missing error code*/
        public const string REGISTRAR_TRANSMITTERCONFIGURATION_ERRORCODE = "ORCA_5008";

        /* Registrar Fax Number not registered error code*/
        public const string REGISTRAR_FAXNUBERNOTREGISTERED_ERRORCODE = "ORCA_5009";

        /* Registrar Receiver Not Reachable error code*/
        public const string REGISTRAR_RECEIVERNOTREACHABLE_ERRORCODE = "ORCA_5010";

        /* Number of times to get receiver details from registrar */
        private const int TrialsToRegistrar = 3;

        /*Instance of Transmitter trace layer class*/
        P2PTrace trace = P2PTrace.GetInstance(LoggerEnums.OrcaModules.Transmitter);

        /*Instance of Content Receiver Service*/
        private ContentReceiverServiceClient _objReceiverServiceClient;

        /// <summary>
        /// Filled as a side effect of GetRegistrarUrl, through GetP2PConfiguration.
        /// GetReceiverDetails reads RICIdentity from it for the registrar request, and
        /// WriteTransactionLog reads it for the log line. It stays null until the first registrar
        /// lookup.
        /// </summary>
        P2P_Configurations _configurations = null;
        /// <summary>
        /// Set by GetReceiverDetails during SentFaxDataToRecipient. CreateReceiverServiceClient
        /// rewrites its ReceiverUrl in place. SendFax later passes it to GetReceptionStatus, and
        /// WriteTransactionLog reads SelectedLicense from it.
        /// </summary>
        AlraVia.Orca.P2PDelivery.ClientDataAccess.Registrar.GetReceiverDetailsResponse _objp2PReceiver;

        /// <summary>
        /// Stored at the start of each SentFaxDataToRecipient call. GetTransmissionDataAccess takes
        /// the connection string from it, and WriteTransactionLog takes the JobId from it.
        /// </summary>
        TransmissionRequest transmisisonRequest;
        /// <summary>
        /// Set only by EndTransmission, when the receiver accepts the end request and returns a
        /// non-empty MessageID. SendFax polls for reception status only when this is non-empty.
        /// </summary>
        string _messageId;

        /*Registry key containing Registrar Url*/
        public static readonly string RegistrarUrlRegistryKey = @"SOFTWARE\WELLETEC\CAPASYNC\Plugins\PPS";

        /*Registry string containing Registrar Url*/
        public static readonly string RegistrarUrlRegistryString = "RegistrarUrl";

        /// <summary>
        /// Tick counts rendered as strings. The start is taken just before InitiateTransmission,
        /// and both values go into the registrar transaction log line.
        /// </summary>
        private string _transmissionStartDateTime;
        /// <summary>
        /// Written by EndTransmission and by GetReceptionStatus. SendFax writes it once more, as a
        /// tick count, right before WriteTransactionLog, so the logged end time falls after
        /// reception polling.
        /// </summary>
        private string _transmissionEndDateTime;
        /// <summary>
        /// _iTransactionId is the id of this send's log row, and 0 means no row was inserted.
        /// _iDestTransctionId is the receiver's id from InitiateTransmission, and reception status
        /// polling uses it.
        /// </summary>
        private int _iTransactionId, _iDestTransctionId;
        /// <summary>
        /// File length in bytes. It goes to the registrar lookup, the InitiateTransmission request,
        /// the TotalBytes parameter of EndTransmission, both log rows and the transaction log.
        /// </summary>
        private long _totalSize;
        /// <summary>
        /// Count of chunks the receiver accepted with a matching hash. It is sent as TotalChunks
        /// only when EndTransmission reports success.
        /// </summary>
        private int _chunksTransmitted = 0;
        /// <summary>
        /// Hash over the chunk manager's FileHashChunk, computed after the chunk loop. It is sent
        /// base64-encoded as FileHash in a successful EndTransmission.
        /// </summary>
        private byte[] _fileHash;

        #region Constructor & Destructor
        /// <summary>
        /// With no client supplied, CreateReceiverServiceClient takes a pooled proxy built from the
        /// receiver URL the registrar returns.
        /// </summary>
        public TransmissionManager()
        {
        }

        /// <summary>
        /// The supplied client is used in place of a pooled proxy while its state is not Closed. At
        /// the end of each SentFaxDataToRecipient call, the client held in the field is passed to
        /// the pool's ReleaseObject, and DisposeAll is then called.
        /// </summary>
        public TransmissionManager(ContentReceiverServiceClient objContentServer)
        {
            _objReceiverServiceClient = objContentServer;
        }


        #endregion

        /// <summary>
        /// Function to Send Fax
        /// </summary>
        /// <param name="objTransmissionRequest">Transmission request object</param>
        /// <returns>TransmissionResponse object, with the transmission status and other details</returns>
        public TransmissionResponse SendFax(TransmissionRequest objTransmissionRequest)
        {
            // The response starts as a failure. It is replaced by the result of
            // SentFaxDataToRecipient. An exception that escapes that call, for example from its
            // final log update, reaches the catches below with this initial object still in place.
            TransmissionResponse objTransmissionResponse = new TransmissionResponse();
            objTransmissionResponse.Success = false;

            try
            {
                // The status starts as "Delivered", so a send whose receiver returned no MessageID
                // still counts as delivered and reaches the transaction log. Only an unsuccessful
                // reception status response changes it to "Delivery Failed".
                string status = "Delivered";
                trace.Verbose("Entered TransmissionManager.SendFax.");
                objTransmissionResponse = SentFaxDataToRecipient(objTransmissionRequest);

                // Reception status is polled only when the transfer succeeded and the receiver
                // returned a MessageID.
                if (objTransmissionResponse.Success && !String.IsNullOrEmpty(_messageId))
                {
                    string strErrorMessage = string.Empty;
                    // Blocks until the receiver reports the fax consumed or sends an unsuccessful
                    // response. It sleeps the configured number of minutes between polls, so
                    // SendFax can run for a long time after the transfer itself ends.
                    GetReceptionStatusResponse receptionStatusResponse = GetReceptionStatus(_messageId, _objp2PReceiver, _iDestTransctionId);

                    if (!receptionStatusResponse.Success)
                    {
                        status = "Delivery Failed";
                        strErrorMessage = receptionStatusResponse.ErrorMessage;
                    }

                    trace.Verbose("Updating Reception Status to database.");
                    // UpdateReceptionStatus either returns true or rethrows. A database failure
                    // here therefore reaches the catch blocks below rather than the else branch.
                    if (UpdateReceptionStatus(_iTransactionId, status, strErrorMessage, objTransmissionRequest.RecipientPstnNumber))
                    {
                        trace.Verbose("Update Reception Status to database successful.");
                    }
                    else
                    {
                        objTransmissionResponse.Success = false;
                        trace.Error("Update Reception Status to database failed.");
                    }
                }

                // The registrar transaction log is written only for a successful send whose status
                // is still "Delivered". A failed reception status skips it.
                if (objTransmissionResponse.Success && string.Compare(status, "Delivered") == 0)
                {
                    _transmissionEndDateTime = DateTime.UtcNow.Ticks.ToString();
                    // WriteTransactionLog returns an empty string when it has started the upload,
                    // or an error code otherwise. A code turns the response into a failure even
                    // though the fax itself was delivered.
                    string errorResponse = WriteTransactionLog(objTransmissionRequest.RecipientPstnNumber, status);
                    if (!String.IsNullOrEmpty(errorResponse))
                    {
                        objTransmissionResponse.Success = false;
                        objTransmissionResponse.ErrorCode = errorResponse;
                    }
                }
            }
            catch (EntityException entityEx)
            {
                // Entity Framework and data access exceptions are mapped to the database error
                // code. The last catch maps every other exception to the unknown-failure code. C#
                // requires the general catch to come after the specific ones.
                objTransmissionResponse.Success = false;
                objTransmissionResponse.ErrorMessage = entityEx.Message;
                objTransmissionResponse.ErrorCode = ApplicationCodes.ORCA_TRANSMITTER_SEND_FAILURE_DBERROR.ToString();
                trace.Error("Error in TransmissionManager.SendFax", entityEx);
            }

            catch (DataAccessException objDataAccessException)
            {
                objTransmissionResponse.Success = false;
                objTransmissionResponse.ErrorMessage = objDataAccessException.Message;
                objTransmissionResponse.ErrorCode = ApplicationCodes.ORCA_TRANSMITTER_SEND_FAILURE_DBERROR.ToString();
                trace.Error("Error in TransmissionManager.SendFax", objDataAccessException);
            }

            catch (Exception ex)
            {
                objTransmissionResponse.Success = false;
                objTransmissionResponse.ErrorMessage = ex.Message;
                objTransmissionResponse.ErrorCode = ApplicationCodes.ORCA_TRANSMITTER_SEND_FAILURE_UNKNOWN.ToString();
                trace.Error("Error in TransmissionManager.SendFax", ex);
            }

            return objTransmissionResponse;
        }


        /// <summary>
        /// Function to transmit data file for the recipient to the Receiver component
        /// </summary>
        /// <param name="objTransmissionRequest">Transmission request object containing the request details</param>
        /// <returns>TransmissionResponse object, with the transmission status and other details</returns>
        public TransmissionResponse SentFaxDataToRecipient(TransmissionRequest objTransmissionRequest)
        {
            P2P_TransmissionLog objP2PTransmissionLog;
            // Stays null until InitiateTransmission has been called. The finally block sends
            // EndTransmission only when this is non-null.
            InitiateTransmissionResponse objInitiateTransmissionResponse = null;
            // Holds the outcome at each stage. EndTransmission in the finally block can still turn
            // a true into false.
            bool blnIsTransmissionSuccess = true;
            string strErrorMessage = "";
            // An empty code means no receiver step supplied one. In the finally block an empty
            // value keeps the code already on the response, and a non-empty one replaces it.
            string strErrorCode = "";
            // Stored before anything else runs, so every GetTransmissionDataAccess call in this
            // send uses the request's connection string when one is given.
            transmisisonRequest = objTransmissionRequest;
            // The log row id and the receiver's MessageID of an earlier call on this instance
            // belong to that call's fax.
            _iTransactionId = 0;
            _messageId = null;

            // Assigned only after the registrar call. The finally block uses it only when
            // _iTransactionId is non-zero, which requires the insert through this object to have
            // run.
            TransmissionDataAccess objTransmissionDa = null;

            TransmissionResponse objTransmissionResponse = new TransmissionResponse();
            DateTime sentDateTime = DateTime.MinValue;
            string pstnNumber = string.Empty;
            // A value of -1 marks that the chunk loop was never entered, because
            // TransmitDataInChunks sets it to 0 first. The final log update writes 0 bytes in that
            // case.
            long contentLength = -1;
            // Starts as "Completed". EndTransmission may change it to "Transmitted" (a MessageID
            // came back) or "Delivered". The finally block sets it to "Transmission Failed" on
            // failure before it is written to the log row.
            string sentStatus = "Completed";

            // The outer try/finally makes sure the log row is finalised and the proxy pool is
            // released whatever happens. The inner catches only turn exceptions into a failed
            // flag, a message and a code.
            try
            {
                try
                {
                    blnIsTransmissionSuccess = ValidateTransmissionRequest(objTransmissionRequest, ref strErrorMessage);

                    if (blnIsTransmissionSuccess)
                    {
                        pstnNumber = objTransmissionRequest.RecipientPstnNumber;

                        trace.Verbose("TransmissionManager.SentFaxDataToRecipient : Started the processing of request to transmit data. The request details:");
                        trace.Verbose("TransmissionManager.SentFaxDataToRecipient : File Path: " + objTransmissionRequest.FilePath);
                        trace.Verbose("TransmissionManager.SentFaxDataToRecipient : JobID: " + objTransmissionRequest.JobId);
                        trace.Verbose("TransmissionManager.SentFaxDataToRecipient : Recipient PSTNNumber: " +
                                      objTransmissionRequest.RecipientPstnNumber);
                        // Only whether a connection string was supplied is traced, not its value.
                        trace.Verbose("TransmissionManager.SentFaxDataToRecipient : SqlConnectionString provided: " +
                                      !string.IsNullOrWhiteSpace(objTransmissionRequest.SqlConnectionString));

                        //Get the file details using fileinfo
                        FileInfo objFileInfo = new FileInfo(objTransmissionRequest.FilePath);
                        sentDateTime = DateTime.UtcNow;
                        // Reading Length throws FileNotFoundException when the file does not
                        // exist. That happens before the registrar call and before any log row,
                        // and the catch below handles it.
                        _totalSize = objFileInfo.Length;

                        trace.Verbose("TransmissionManager.SentFaxDataToRecipient : Fetching Receiver from registrar.");
                        // The file size goes with the PSTN number to the registrar. A failed
                        // lookup comes back as a response with Success false, not as an exception.
                        _objp2PReceiver = GetReceiverDetails(pstnNumber, _totalSize);
                        objTransmissionDa = GetTransmissionDataAccess();

                        // When the registrar gives no receiver, no log row is inserted and
                        // _iTransactionId stays 0. The finally block then skips the log update and
                        // the second failure-count increment.
                        if (_objp2PReceiver.Success)
                        {
                            trace.Verbose("TransmissionManager.SentFaxDataToRecipient : Fetched Receiver from registrar");
                            objTransmissionResponse.TransmissionDestination = _objp2PReceiver.ReceiverUrl;

                            // The log row is inserted with status "Initiated" before the receiver
                            // is contacted, so a failure from this point on can still be finalised
                            // by the final log update. The destination id and received bytes start empty.
                            objP2PTransmissionLog = objTransmissionDa.InsertP2P_TransmissionLog(objTransmissionRequest.JobId, _objp2PReceiver.FaxSystemId,
                                null, objTransmissionRequest.FilePath, sentDateTime, _totalSize, 0, null, "Initiated", string.Empty,
                                pstnNumber, objTransmissionRequest.Csid, objTransmissionRequest.NoOfPages);
                            // This row id goes to the receiver as SenderTransactionID and is the
                            // key for every later update of the row.
                            _iTransactionId = objP2PTransmissionLog.TransactionID;

                            //Make a call to receiver for initiating the transmission
                            CreateReceiverServiceClient();
                            // The start time is taken after the proxy exists and right before the
                            // initiation call, so registrar lookup and log insert time are not
                            // counted.
                            _transmissionStartDateTime = DateTime.UtcNow.Ticks.ToString();

                            // InitiateTransmission catches its own exceptions and returns a failed
                            // response with a code. Because that response is non-null, the finally
                            // block still sends EndTransmission, with SentSuccess false.
                            objInitiateTransmissionResponse = InitiateTransmission(_objReceiverServiceClient, objTransmissionRequest, _objp2PReceiver, _totalSize, _iTransactionId);

                            if (objInitiateTransmissionResponse.Success)
                            {
                                trace.Verbose("TransmissionManager.SentFaxDataToRecipient : Initiate transmission successful.");
                                //Send the data to receiver in chunks
                                _iDestTransctionId = objInitiateTransmissionResponse.DestinationTransactionID;
                                // Returns false when the receiver rejects a chunk or a hash does
                                // not match, filling the message and, for a rejection, the code.
                                // Exceptions are rethrown into the catches below. contentLength
                                // receives the bytes counted so far.
                                blnIsTransmissionSuccess = TransmitDataInChunks(objTransmissionRequest.FilePath,
                                                                                objTransmissionDa, _iTransactionId,
                                                                                objInitiateTransmissionResponse,
                                                                                ref contentLength,
                                                                                ref strErrorMessage,
                                                                                ref strErrorCode);
                            }
                            else
                            {
                                trace.Error("TransmissionManager.SentFaxDataToRecipient : " +
                                            objInitiateTransmissionResponse.ErrorMessage);
                                // The code from the initiation response is kept, for example the
                                // receiver-not-reachable code for a missing endpoint. strErrorCode
                                // stays empty, so the finally block does not overwrite it.
                                objTransmissionResponse.ErrorCode = objInitiateTransmissionResponse.ErrorCode;
                                blnIsTransmissionSuccess = false;
                                // The receiver's message is wrapped in the resource's prefix
                                // format before it becomes the response message.
                                strErrorMessage = string.Format(
                                    Transmitter_Resource.InitiateTransmissionErrorPrefix,
                                    objInitiateTransmissionResponse.ErrorMessage);
                            }
                        }
                        else
                        {
                            blnIsTransmissionSuccess = false;

                            trace.Warning(
                                "TransmissionManager.SentFaxDataToRecipient : No Receiver found with RecipientPSTNNumber:" +
                                objTransmissionRequest.RecipientPstnNumber);

                            trace.Warning("ErrorCode: " + _objp2PReceiver.ErrorCode);
                            trace.Warning("ErrorMessage: " + _objp2PReceiver.ErrorMessage);

                            // The failure count for the number is increased for every registrar
                            // failure except a missing transmitter configuration and a database
                            // error. The finally block does not increase it again, because no log
                            // row exists here.
                            if (_objp2PReceiver.ErrorCode != REGISTRAR_TRANSMITTERCONFIGURATION_ERRORCODE &&
                                _objp2PReceiver.ErrorCode != ApplicationCodes.ORCA_TRANSMITTER_SEND_FAILURE_DBERROR.ToString())
                            {
                                //Increment Failure Count for Target
                                objTransmissionResponse.FailureCount = UpdateFailedTransactionForReceiverFaxNumber(pstnNumber);
                            }

                            objTransmissionResponse.ErrorCode = _objp2PReceiver.ErrorMessage.StartsWith("No receiver found with number:") ? ApplicationCodes.ORCA_TRANSMITTER_SEND_FAILURE_RECEIVER_NOT_AVAILABLE.ToString() : _objp2PReceiver.ErrorCode;

                            // Registrar codes are mapped to transmitter codes. The not-registered,
                            // configuration-missing and receiver-unreachable codes all become
                            // receiver-not-available. License failure becomes
                            // license-expired-or-not-available. Any other code, such as the
                            // registrar-unreachable code GetReceiverDetails sets for endpoint
                            // errors, passes through unchanged.
                            switch (_objp2PReceiver.ErrorCode)
                            {
                                case REGISTRAR_FAXNUBERNOTREGISTERED_ERRORCODE:
                                case REGISTRAR_TRANSMITTERCONFIGURATION_ERRORCODE:
                                case REGISTRAR_RECEIVERNOTREACHABLE_ERRORCODE:
                                    objTransmissionResponse.ErrorCode =
                                        ApplicationCodes.ORCA_TRANSMITTER_SEND_FAILURE_RECEIVER_NOT_AVAILABLE.ToString();
                                    break;
                                case REGISTRAR_LICENSEFAILURE_ERRORCODE:
                                    objTransmissionResponse.ErrorCode =
                                        ApplicationCodes.ORCA_TRANSMITTER_SEND_FAILURE_LICENSE_EXPIRED_OR_NOT_AVAILABLE
                                        .ToString();
                                    break;
                                default:
                                    objTransmissionResponse.ErrorCode = _objp2PReceiver.ErrorCode;
                                    break;
                            }

                            // The registrar's message becomes the response message in the finally
                            // block, since the success flag is now false.
                            strErrorMessage = _objp2PReceiver.ErrorMessage;
                        }
                    }
                }
                catch (FileNotFoundException ex)
                {
                    // None of these catches touches strErrorCode, so a code set here survives
                    // unless a receiver step filled strErrorCode earlier.
                    if (objTransmissionRequest != null) 
                        trace.Error("TransmissionManager.SentFaxDataToRecipient : " + ex.Message, ex);
                    objTransmissionResponse.ErrorCode = ApplicationCodes.ORCA_TRANSMITTER_SEND_FAILURE_UNKNOWN.ToString();
                    blnIsTransmissionSuccess = false;
                    strErrorMessage = ex.Message;
                }
                catch (EndpointNotFoundException ex)
                {
                    if (objTransmissionRequest != null) 
                        trace.Error("TransmissionManager.SentFaxDataToRecipient : Receiver EndpointNotFound Exception" + ex.Message, ex);
                    // A missing receiver endpoint raised from the chunk transfer ends up here.
                    // Initiation handles its own endpoint errors.
                    objTransmissionResponse.ErrorCode = ApplicationCodes.ORCA_TRANSMITTER_SEND_FAILURE_RECEIVER_NOT_REACHABLE.ToString();
                    blnIsTransmissionSuccess = false;
                    strErrorMessage = ex.Message;
                }
                catch (Exception ex)
                {
                    trace.Error("TransmissionManager.SentFaxDataToRecipient : " + ex.Message, ex);
                    trace.Verbose(
                        "TransmissionManager.SentFaxDataToRecipient : Sending EndTransmission request with status as Error.");
                    objTransmissionResponse.ErrorCode = ApplicationCodes.ORCA_TRANSMITTER_SEND_FAILURE_UNKNOWN.ToString();
                    blnIsTransmissionSuccess = false;
                    strErrorMessage = ex.Message;
                }
            }
            finally
            {
                // A faulted channel cannot be closed normally, so it is aborted before
                // EndTransmission tries it. SendEndTransmissionRequest catches the exception that
                // the aborted proxy then raises.
                if (_objReceiverServiceClient != null && _objReceiverServiceClient.State == CommunicationState.Faulted)
                    _objReceiverServiceClient.Abort();

                // The success flag and error are set here first so the response is filled in
                // before EndTransmission. They are set again below, after EndTransmission has had
                // a chance to change the outcome.
                objTransmissionResponse.Success = blnIsTransmissionSuccess;

                if (!blnIsTransmissionSuccess)
                {
                    objTransmissionResponse.ErrorMessage = strErrorMessage;
                    // An empty strErrorCode keeps the code set by the registrar mapping, the
                    // initiation branch or a catch above.
                    objTransmissionResponse.ErrorCode = strErrorCode == ""
                                                            ? objTransmissionResponse.ErrorCode
                                                            : strErrorCode;
                }

                // EndTransmission is sent whenever initiation was attempted, even when initiation
                // or the transfer failed, and it carries the current success flag to the receiver.
                if (objInitiateTransmissionResponse != null)
                {
                    //End Data Transmission
                    blnIsTransmissionSuccess = EndTransmission(objTransmissionRequest, objInitiateTransmissionResponse, ref strErrorMessage, ref sentStatus, ref strErrorCode, blnIsTransmissionSuccess);
                }

                // A zero _iTransactionId means no log row was inserted, because validation failed
                // or the registrar gave no receiver. In that case there is no row to finalise.
                if (_iTransactionId != 0)
                {
                    // On success the remarks stay null, so the final log update clears the empty
                    // remarks written at insert.
                    string exMsg = null;
                    //Write the Data Transmission Log to the P2P Database
                    //sending the final status as Completed. If the transmission is failed, send the status as Transmission Failed 
                    if (!blnIsTransmissionSuccess)
                    {
                        // A failure replaces any status EndTransmission set, so the row never ends
                        // as "Transmitted" or "Delivered" for a failed send.
                        sentStatus = "Transmission Failed";
                        exMsg = strErrorMessage;
                        trace.Verbose(
                            "TransmissionManager.SentFaxDataToRecipient : Writing the final status to  TransmissionLog as 'Failed' with remarks : " +
                            strErrorMessage);
                        //Increment Failure Count for Target
                        objTransmissionResponse.FailureCount = UpdateFailedTransactionForReceiverFaxNumber(pstnNumber);
                    }
                    else
                    {
                        trace.Verbose(
                            "TransmissionManager.SentFaxDataToRecipient : Writing the final status to  TransmissionLog as 'Completed'.");
                    }

                    // Write History
                    if (objTransmissionRequest != null)
                    {
                        // objTransmissionDa is non-null here, because a non-zero row id came from
                        // it. The destination id becomes 0 when initiation never ran, and the -1
                        // byte marker is written as 0.
                        if (_objp2PReceiver != null)
                            objTransmissionDa.UpdateP2P_TransmissionLog(_iTransactionId, objTransmissionRequest.JobId, _objp2PReceiver.FaxSystemId,
                                                                    objInitiateTransmissionResponse == null ? 0 : (int?)objInitiateTransmissionResponse.DestinationTransactionID,
                                                                    objTransmissionRequest.FilePath, sentDateTime, _totalSize,
                                                                    contentLength==-1 ? 0 :contentLength, DateTime.UtcNow,
                                                                    sentStatus, exMsg, pstnNumber,
                                                                    objTransmissionRequest.Csid, objTransmissionRequest.NoOfPages);
                    }
                }

                // The response is filled again from values EndTransmission may have changed. For
                // example, all chunks sent but EndTransmission failing with code X gives Success
                // false, the end response's message and code X.
                objTransmissionResponse.Success = blnIsTransmissionSuccess;
                objTransmissionResponse.ErrorMessage = strErrorMessage;
                objTransmissionResponse.ErrorCode = strErrorCode == "" ? objTransmissionResponse.ErrorCode : strErrorCode;

                // The held client is released and DisposeAll is called after every send. A later
                // CreateReceiverServiceClient on this instance then finds the client closed and
                // takes a fresh proxy.
                ObjectPool<AlraVia.Orca.P2PDelivery.ClientDataAccess.Receiver.ContentReceiverServiceClient, ProxyObjectPoolSupport<AlraVia.Orca.P2PDelivery.ClientDataAccess.Receiver.ContentReceiverServiceClient>>.ReleaseObject(_objReceiverServiceClient);
                ObjectPool<AlraVia.Orca.P2PDelivery.ClientDataAccess.Receiver.ContentReceiverServiceClient, ProxyObjectPoolSupport<AlraVia.Orca.P2PDelivery.ClientDataAccess.Receiver.ContentReceiverServiceClient>>.DisposeAll();
            }

            // Error details leave through the response object, and the exceptions that the inner
            // catches handle do not propagate to the caller.
            return objTransmissionResponse;
        }

        /// <summary>
        /// Function to validate the transmission request
        /// </summary>
        /// <param name="transmissionRequest"></param>
        /// <returns></returns>
        private bool ValidateTransmissionRequest(TransmissionRequest transmissionRequest, ref string strErrorMessage)
        {
            // JobId, RecipientPstnNumber and FilePath must be non-empty. Csid, NoOfPages and the
            // connection string are not checked. A whitespace-only value passes, because only null
            // and empty fail.
            if (transmissionRequest == null ||
                string.IsNullOrEmpty(transmissionRequest.JobId) ||
                string.IsNullOrEmpty(transmissionRequest.RecipientPstnNumber) ||
                string.IsNullOrEmpty(transmissionRequest.FilePath))
            {
                trace.Error(
                    "TransmissionManager.SentFaxDataToRecipient : All the required details are not passed in Transmission Request. The transmission failed");
                strErrorMessage =
                    Transmitter_Resource.
                        TransmissionRequestDetailsInsufficient_Error;
                return false;
            }
            return true;
        }

        /// <summary>
        /// Create instance of receiver service client object
        /// </summary>
        private void CreateReceiverServiceClient()
        {
            // An instance built with a supplied client keeps that client until it is closed, and
            // no pooled proxy is created in that case. A closed client, such as the pooled proxy
            // that an earlier call released and disposed, is replaced by a new pooled proxy.
            if (_objReceiverServiceClient == null || _objReceiverServiceClient.State == CommunicationState.Closed)
            {
                _objp2PReceiver.ReceiverUrl = _objp2PReceiver.ReceiverUrl.ToLower().TrimEnd('/');

                _objp2PReceiver.ReceiverUrl = _objp2PReceiver.ReceiverUrl.EndsWith("/receiver.svc")
                                                   ? _objp2PReceiver.ReceiverUrl
                                                   : _objp2PReceiver.ReceiverUrl + "/receiver.svc";

                // The pooled proxy is created from the normalised URL and the receiver's
                // PublicKey, both taken from the registrar response.
                _objReceiverServiceClient = ObjectPool<AlraVia.Orca.P2PDelivery.ClientDataAccess.Receiver.ContentReceiverServiceClient, AlraVia.Orca.P2PDelivery.WelleTecTransmitter.ObjectPool.ProxyObjectPoolSupport<AlraVia.Orca.P2PDelivery.ClientDataAccess.Receiver.ContentReceiverServiceClient>>.CreateObject(_objp2PReceiver.ReceiverUrl, _objp2PReceiver.PublicKey);
            }
        }

        /// <summary>
        /// Function to end data transmission
        /// </summary>
        /// <param name="transmissionRequest">Transmission request received from P2P Server</param>
        /// <param name="initiateTransmissionResponse">InitiateTransmissionResponse object returned by the receiver serevice</param>
        /// <param name="strErrorMessage">Error message.</param>
        /// <param name="status">Status of transmission process</param>
        /// <param name="strErrorCode">Error code</param>
        /// <param name="blnIsTransmissionSuccess">Flag to indicate if data transmission was successful or not</param>
        /// <returns></returns>
        private bool EndTransmission(TransmissionRequest transmissionRequest, InitiateTransmissionResponse initiateTransmissionResponse, ref string strErrorMessage, ref string status, ref string strErrorCode, bool blnIsTransmissionSuccess)
        {
            // Only a transfer that succeeded can be turned into a failure by the end response. A
            // failed transfer stays failed whatever the receiver answers. A null end response
            // leaves the flag, message, status and code unchanged.
            if (blnIsTransmissionSuccess)
            {
                trace.Verbose(
                    "TransmissionManager.SentFaxDataToRecipient : Sending EndTransmission request with status as Success at: " +
                    DateTime.UtcNow);
            }
            else
            {
                trace.Verbose(
                    "TransmissionManager.SentFaxDataToRecipient : Sending EndTransmission request with status as Error.");
                trace.Verbose("TransmissionManager.SentFaxDataToRecipient : Error Message: " + strErrorMessage);
            }

            // The file type is the extension without its leading dot. For example, "job.tif" gives
            // "tif", and a path with no extension gives an empty type.
            EndTransmissionResponse objEndTransmissionResponse = SendEndTransmissionRequest(
                    _objReceiverServiceClient,
                    initiateTransmissionResponse,
                    blnIsTransmissionSuccess,
                    strErrorMessage,
                    Path.GetExtension(transmissionRequest.FilePath).TrimStart('.'));

            // The response is null when SendEndTransmissionRequest skipped the call because the
            // client, the initiation response or the file type was null.
            if (objEndTransmissionResponse != null)
            {
                // The receiver's message replaces the local one only for a successful transfer. A
                // failed transfer keeps its own message.
                if (blnIsTransmissionSuccess)
                {
                    blnIsTransmissionSuccess = objEndTransmissionResponse.Success;
                    strErrorMessage = objEndTransmissionResponse.ErrorMessage;
                }

                // "Transmitted" together with a MessageID means the receiver queued the fax, and
                // SendFax then polls for it. With no MessageID the receiver reported it delivered
                // outright.
                if (objEndTransmissionResponse.Success)
                {
                    trace.Verbose(
                        "TransmissionManager.SentFaxDataToRecipient : EndTransmission request successful.");

                    if (!string.IsNullOrEmpty(objEndTransmissionResponse.MessageID))
                    {
                        _messageId = objEndTransmissionResponse.MessageID;
                        //Set Transmitted status
                        status = "Transmitted";
                    }
                    else
                    {
                        status = "Delivered";
                    }
                }
                else
                {
                    // Only a failed EndTransmission replaces the error code. The code is null when
                    // the response was built locally from an exception in SendEndTransmissionRequest.
                    strErrorCode = objEndTransmissionResponse.ErrorCode;
                    // The end response's message is traced as an error even when the transfer
                    // itself had already failed.
                    trace.Error("TransmissionManager.SentFaxDataToRecipient : " + objEndTransmissionResponse.ErrorMessage);
                }
            }

            // Recorded after the end exchange, whether or not it succeeded.
            _transmissionEndDateTime = DateTime.UtcNow.Ticks.ToString();
            return blnIsTransmissionSuccess;
        }

        /// <summary>
        /// Function to get TransmitConfigurationData
        /// </summary>
        /// <returns>TransmitConfigurationData object read from the configuration file</returns>
        public TransmitConfigurationData GetTransmitConfigurationData()
        {
            // The configuration is read anew on every call. GetReceptionStatus uses it once per
            // polling session for the interval.
            TransmitConfigurationData transmitConfigObj =
                ConfigurationReader.ReadTransmitConfiguration();

            return transmitConfigObj;
        }

        /// <summary>
        /// Function to get the host machine IP address
        /// </summary>
        /// <returns>Host IP Address as string</returns>
        private static string GetHostIpAddress()
        {
            // Returns the first IPv4 address in the order the resolver lists them. It returns an
            // empty string when the host resolves only to other address families. DNS exceptions
            // surface inside InitiateTransmission's try block.
            string hostIpAddress = string.Empty;
            IPHostEntry objhostEntiry = Dns.GetHostEntry(Dns.GetHostName());
            IPAddress[] addresses = objhostEntiry.AddressList;

            foreach (IPAddress address in addresses)
            {
                if (address.AddressFamily != AddressFamily.InterNetwork)
                    continue;
                hostIpAddress = address.ToString();
                break;
            }

            return hostIpAddress;
        }

        /// <summary>
        /// Function to transmit data in chunks of the configurable size
        /// </summary>
        /// <param name="filePath">Source File Path</param>
        /// <param name="objTransmissionDa">Transmission Data Access Object used to write transaction logs to P2P database</param>
        /// <param name="iTransactionId">The transacction ID to be assigned for this transmission and recorded in the P2P transaction log</param>
        /// <param name="objInitiateTransmissionResponse">InitiateTransmissionResponse object returned by the receiver on initiation of the transmission</param>
        /// <param name="bytesRead">Total bytes of data transmitted</param>
        /// <param name="strErrorMessage">Error message to be returned if the data transmission fails</param>
        /// <param name="strErrorCode">Error code to be returned if the data transmission fails</param>
        /// <returns>Status of data transmission process</returns>
        private bool TransmitDataInChunks(string filePath,
                                          TransmissionDataAccess objTransmissionDa,
                                          int iTransactionId,
                                          InitiateTransmissionResponse objInitiateTransmissionResponse,
                                          ref long bytesRead,
                                          ref string strErrorMessage,
                                          ref string strErrorCode)
        {
            trace.Verbose("Entered TransmissionManager.TransmitDataInChunks");

            // If the chunk manager yields no chunk on its first Next call, the loop is skipped and
            // true is returned with zero bytes and zero chunks.
            bool retVal = true;
            // Packet numbers start at 1 and rise by one for each accepted chunk.
            int chunknumber = 1;
            ChunkManager chunkManager = new ChunkManager(filePath);
            HashManager hashManager = new HashManager();
            // Setting the ref counter to 0 here replaces the caller's -1 marker as soon as the
            // loop is entered.
            bytesRead = 0;
            // Integer division gives whole kilobytes. For example 65536 bytes logs "64kb" and 1000
            // bytes logs "0kb".
            trace.Verbose("TransmissionManager.TransmitDataInChunks: Starting transmission of chunks with chunksize " + chunkManager.ChunkSize / 1024 + "kb");
            while (chunkManager.Next())
            {
                try
                {
                    var bytesReadInChunk = chunkManager.CurrentChunk.Length;
                    // The chunk hash is computed before sending and compared with the hash the
                    // receiver returns for the same packet. Both sides have to agree on the
                    // argument passed to GenerateHash. The file hash (_fileHash) uses a different
                    // argument.
                    byte[] chunkHash = hashManager.GenerateHash(chunkManager.CurrentChunk, 10);
                    // Each packet carries the destination id and token returned by initiation, so
                    // the receiver can tie it to the transfer it opened.
                    TransmitContentRequest transmitDataRequest = new TransmitContentRequest
                    {
                        ContentPacket = chunkManager.CurrentChunk,
                        ContentPacketNumber = chunknumber,
                        DestinationTransactionID = objInitiateTransmissionResponse.DestinationTransactionID,
                        Token = objInitiateTransmissionResponse.Token
                    };
                    // Authorize and Validate each return an object, and that return value, not the
                    // original, is what gets sent or read.
                    transmitDataRequest = ComponentAuthorization.Authorize(transmitDataRequest);

                    trace.Verbose("TransmissionManager.TransmitDataInChunks : Sending data packet number: " +
                                   chunknumber + " of " + bytesReadInChunk + " bytes at UTC: " + DateTime.UtcNow);

                    TransmitContentResponse transmitDataResponse =
                        _objReceiverServiceClient.TransmitContent(transmitDataRequest);

                    transmitDataResponse = ComponentAuthorization.Validate(transmitDataResponse);

                    // A rejected chunk stops the loop. Its bytes are not counted, and the
                    // receiver's message and code are passed back through the ref parameters.
                    if (!transmitDataResponse.Success)
                    {
                        trace.Verbose(
                            "TransmissionManager.TransmitDataInChunks : Failed to send data packet number: " +
                            chunknumber + " of " + bytesReadInChunk + " bytes at UTC: " + DateTime.UtcNow);
                        trace.Error("TransmissionManager.TransmitDataInChunks : Error message sent by receiver: " +
                                    transmitDataResponse.ErrorMessage);

                        retVal = false;
                        strErrorMessage = transmitDataResponse.ErrorMessage;
                        strErrorCode = transmitDataResponse.ErrorCode;

                        break;
                    }

                    // Bytes are counted before the hash check. For example, two accepted
                    // 65536-byte chunks with a mismatch on the second report 131072 bytes.
                    bytesRead += bytesReadInChunk;

                    // On a hash mismatch only the message is set. strErrorCode keeps its earlier
                    // value, so the response keeps whatever code it already had.
                    if (!hashManager.CompareHash(chunkHash, transmitDataResponse.ReceiverHash))
                    {
                        strErrorMessage = Transmitter_Resource.TransmissionFailed_HashNotMatching;
                        retVal = false;
                        break;
                    }

                    trace.Verbose(
                        "TransmissionManager.TransmitDataInChunks : Successfully Sent data packet number: " +
                        chunknumber + " of " + bytesReadInChunk + " bytes at UTC: " + DateTime.UtcNow);

                    // A progress update follows each accepted chunk. Only the row id, destination
                    // id, running byte total and "Transmitting" status carry values, and the other
                    // arguments are blanks, zeros or nulls.
                    objTransmissionDa.UpdateP2P_TransmissionLog(iTransactionId, String.Empty, 0,
                                                                objInitiateTransmissionResponse.DestinationTransactionID,
                                                                String.Empty, null, 0,
                                                                bytesRead, null,
                                                                "Transmitting", string.Empty, string.Empty, string.Empty, 0);

                    chunknumber++;
                }
                catch (Exception exFileReadingException)
                {
                    // Any exception, whether from reading, the proxy call or the progress update,
                    // is logged, a faulted proxy is aborted, and the exception is rethrown.
                    // _chunksTransmitted and _fileHash are not updated on that path.
                    trace.Error(
                        "TransmissionManager.TransmitDataInChunks : Exception : " + exFileReadingException.Message,
                        exFileReadingException);
                    if (_objReceiverServiceClient != null && _objReceiverServiceClient.State == CommunicationState.Faulted)
                        _objReceiverServiceClient.Abort();
                    trace.Verbose("Exiting TransmissionManager.TransmitDataInChunks");
                    throw;
                }
            }

            // The counter runs one ahead of the accepted chunks. For example, three accepted
            // chunks leave chunknumber at 4, giving 3, and a rejection on chunk 2 gives 1.
            _chunksTransmitted = chunknumber - 1;
            // The file hash uses a different GenerateHash argument from the chunk hashes. It is
            // computed even after a failed loop, but only a successful EndTransmission sends it.
            _fileHash = hashManager.GenerateHash(chunkManager.FileHashChunk, 20);


            trace.Verbose("Exiting TransmissionManager.TransmitDataInChunks");

            return retVal;
        }

        /// <summary>
        /// Function to update failed transaction log for the specified target fax number
        /// </summary>
        /// <param name="receiverFaxNumber">Target fax number for which failed transactins are to be updated</param>
        /// <returns>Updated records count</returns>
        public int UpdateFailedTransactionForReceiverFaxNumber(string receiverFaxNumber)
        {
            // Builds a new data access object on each call and returns the row count it reports.
            // Exceptions are logged and rethrown. When this is called from the finally block of
            // SentFaxDataToRecipient, they reach SendFax's catches.
            trace.Verbose(
                    $"TransmissionManager.UpdateFailedTransactionForReceiverFaxNumber : Start Update failed transaction for receiver fax number : {receiverFaxNumber}.");
            int updatedRecords = 0;
            try
            {
                TransmissionDataAccess transmissionDataAccess = GetTransmissionDataAccess();
                updatedRecords = transmissionDataAccess.UpdateFailedTransactionForReceiverFaxNumber(receiverFaxNumber);
            }
            catch (Exception ex)
            {
                trace.Error("TransmissionManager.UpdateFailedTransactionForReceiverFaxNumber : Exception : " + ex.Message, ex);
                throw;
            }
            trace.Verbose(
                    $"TransmissionManager.UpdateFailedTransactionForReceiverFaxNumber : Completed Update failed transaction for receiver fax number : {receiverFaxNumber}.");
            return updatedRecords;
        }

        /// <summary>
        /// Function to Initiate the transmission operations
        /// </summary>
        /// <param name="receiverServiceClient">Receiver Service Client object</param>
        /// <param name="objTransmissionRequest">ISendFaxWelleTecTransmitterData request</param>
        /// <param name="objp2PReceiver">Target Receiver detail got from Registrar</param>
        /// <param name="contentLength">The size of the content which need to send to target</param>
        /// <param name="iTransactionId">The transacction ID of initial Data Transmission Process</param>
        /// <returns>InitiateTransmissionResponse object</returns>
        private InitiateTransmissionResponse InitiateTransmission(ContentReceiverServiceClient receiverServiceClient,
                                                 TransmissionRequest objTransmissionRequest,
                                                 AlraVia.Orca.P2PDelivery.ClientDataAccess.Registrar.GetReceiverDetailsResponse objp2PReceiver,
                                                 long contentLength, int iTransactionId)
        {
            InitiateTransmissionResponse objInitiateTransmissionResponse = null;
            try
            {
                // SenderPSTNNumber is filled from the request's Csid. TotalContentBytes is the
                // file length measured before the registrar call.
                InitiateTransmissionRequest objInitiateTransmissionRequest = new InitiateTransmissionRequest
                {
                    JobID = objTransmissionRequest.JobId,
                    SenderTransactionID = iTransactionId,
                    TotalContentBytes = contentLength,
                    ReceiverPSTNNumber = objTransmissionRequest.RecipientPstnNumber,
                    NoOfPages = objTransmissionRequest.NoOfPages,
                    SenderPSTNNumber = objTransmissionRequest.Csid,
                    SenderIPAddress = GetHostIpAddress()
                };
                objInitiateTransmissionRequest = ComponentAuthorization.Authorize(objInitiateTransmissionRequest);

                trace.Verbose("TransmissionManager.SentFaxDataToRecipient : Making a call to Initiate Transmission.");
                // The receiver's destination id and token from this response are used for every
                // chunk and for the end request.
                objInitiateTransmissionResponse = receiverServiceClient.InitiateTransmission(objInitiateTransmissionRequest);
                objInitiateTransmissionResponse = ComponentAuthorization.Validate(
                        objInitiateTransmissionResponse);
            }
            catch (EndpointNotFoundException ex)
            {
                if (objTransmissionRequest != null) trace.Error("TransmissionManager.InitiateTransmission : Receiver EndpointNotFound Exception" + ex.Message, ex);

                // If the endpoint error arrived after a response had been assigned, that response
                // is kept and only its code is replaced. Otherwise a failed response carrying the
                // exception message is built.
                if (objInitiateTransmissionResponse == null)
                    objInitiateTransmissionResponse = new InitiateTransmissionResponse() { Success = false, ErrorMessage = ex.Message };
                objInitiateTransmissionResponse.ErrorCode = ApplicationCodes.ORCA_TRANSMITTER_SEND_FAILURE_RECEIVER_NOT_REACHABLE.ToString();
            }
            catch (Exception ex)
            {
                // Any other exception gives a failed response with the unknown-failure code, and a
                // faulted proxy is aborted so that later calls do not reuse a broken channel.
                objInitiateTransmissionResponse = new InitiateTransmissionResponse() { Success = false, ErrorMessage = ex.Message, ErrorCode = ApplicationCodes.ORCA_TRANSMITTER_SEND_FAILURE_UNKNOWN.ToString() };
                if (receiverServiceClient != null && receiverServiceClient.State == CommunicationState.Faulted)
                    receiverServiceClient.Abort();
            }

            return objInitiateTransmissionResponse;
        }

        /// <summary>
        /// Function to get the URL of Registrar from database.
        /// </summary>
        /// <returns>Registrar Url</returns>
        private string GetRegistrarUrl()
        {
            trace.Verbose("Getting Registrar Url from database.");
            string strRegistrarUrl = string.Empty;

            // This refreshes _configurations, and GetReceiverDetails and WriteTransactionLog read
            // RICIdentity from it afterwards.
            _configurations = GetP2PConfiguration();

            // Without a configuration row for this host the URL stays empty, which
            // GetReceiverDetails reports as the transmitter-configuration error.
            if (_configurations != null)
                strRegistrarUrl = _configurations.RegistrarUri;

            trace.Verbose("Obtained Registrar Url [" + strRegistrarUrl + "] from database.");

            return strRegistrarUrl;
        }


        /// <summary>
        /// Function to get the P2P configuration of this machine from the database.
        /// </summary>
        /// <returns>P2P configuration of the host machine</returns>
        private P2P_Configurations GetP2PConfiguration()
        {
            trace.Verbose("Getting P2P Configuration from database.");
            TransmissionDataAccess objTransmissionDa = GetTransmissionDataAccess();
            // The configuration row is looked up by this machine's DNS host name.
            _configurations = objTransmissionDa.GetP2PConfigurations(Dns.GetHostName());
            trace.Verbose("Obtained  P2P Configuration  from database.");

            return _configurations;
        }

        private TransmissionDataAccess GetTransmissionDataAccess()
        {
            // A null request, or a null, empty or whitespace connection string, falls back to the
            // parameterless constructor.
            return (transmisisonRequest != null && !string.IsNullOrWhiteSpace(transmisisonRequest.SqlConnectionString)
                        ? new TransmissionDataAccess(transmisisonRequest.SqlConnectionString)
                        : new TransmissionDataAccess());
        }

        /// <summary>
        /// Function to get Receiver Details from Registrar.
        /// </summary>
        /// <param name="pstnNumber">PSTNNumber using which the receiver is identified</param>
        /// <param name="totalBytes">Size of the content to be sent</param>
        /// <returns>GetReceiverDetailsResponse object, containing receiver details</returns>
        private AlraVia.Orca.P2PDelivery.ClientDataAccess.Registrar.GetReceiverDetailsResponse GetReceiverDetails(string pstnNumber, long totalBytes)
        {
            trace.Verbose("Getting Receiver Details from Registrar.");
            // Starts as a success. It is replaced by the registrar's response, or marked failed by
            // the checks and catches below.
            AlraVia.Orca.P2PDelivery.ClientDataAccess.Registrar.GetReceiverDetailsResponse objResponse = new AlraVia.Orca.P2PDelivery.ClientDataAccess.Registrar.GetReceiverDetailsResponse() { Success = true };

            // An empty number or a missing registrar URL gives a failed response, as callers read
            // .Success directly from the result.
            if (string.IsNullOrEmpty(pstnNumber))
            {
                objResponse.Success = false;
                objResponse.ErrorMessage = Transmitter_Resource.TransmissionRequestDetailsInsufficient_Error;
                objResponse.ErrorCode = ApplicationCodes.ORCA_TRANSMITTER_SEND_FAILURE_UNKNOWN.ToString();
                return objResponse;
            }

            try
            {
                string strRegistrarUrl = GetRegistrarUrl();
                // An empty URL returns the transmitter-configuration code, and
                // SentFaxDataToRecipient then skips the failure-count increment.
                if (string.IsNullOrEmpty(strRegistrarUrl))
                {
                    trace.Error(
                        "TransmissionManager.GetReceiverDetails: Registrar URL not available in the registry.");
                    objResponse.Success = false;
                    objResponse.ErrorMessage = "Registrar URL not available in the P2P configuration.";
                    objResponse.ErrorCode = REGISTRAR_TRANSMITTERCONFIGURATION_ERRORCODE;
                    return objResponse;
                }

                // Tries up to TrialsToRegistrar (3) times. The loop exits after the first call
                // that returns, even when the registrar's answer is a failure, so only exceptions
                // lead to another try. After three failed tries the last error is returned.
                for (int trial = 1; trial <= TrialsToRegistrar; trial++)
                {
                    RegistrarClient registrarClient = null;
                    try
                    {
                        try
                        {
                            strRegistrarUrl = strRegistrarUrl.ToLower().TrimEnd('/');
                            strRegistrarUrl = strRegistrarUrl.EndsWith("/registrar.svc")
                                                  ? strRegistrarUrl
                                                  : strRegistrarUrl + "/registrar.svc";

                            registrarClient = ObjectPool<RegistrarClient, ProxyObjectPoolSupport<RegistrarClient>>.CreateObject(strRegistrarUrl);

                            if (registrarClient != null)
                            {
                                // A pooled registrar proxy found in the Faulted state is aborted
                                // before the request is built.
                                if (registrarClient.State == CommunicationState.Faulted)
                                    registrarClient.Abort();

                                GetReceiverDetailsRequest receiverDetailsRequest = new GetReceiverDetailsRequest
                                {
                                    FaxNumber = pstnNumber
                                };
                                // _configurations is non-null here, since an empty URL has already
                                // returned. Its RICIdentity is sent as the sender activation code
                                // together with the fax size.
                                receiverDetailsRequest.FaxSizeInBytes = totalBytes;
                                receiverDetailsRequest.SenderActivationCode = _configurations.RICIdentity;
                                receiverDetailsRequest = ComponentAuthorization.Authorize(receiverDetailsRequest);

                                // The registrar's response replaces the local object entirely,
                                // including its Success flag and error fields.
                                objResponse = registrarClient.GetReceiverDetails(receiverDetailsRequest);
                                break;
                            }
                        }
                        catch (EndpointNotFoundException ex)
                        {
                            // Endpoint-not-found and protocol errors are retried at once without a
                            // pause, and both report the registrar-unreachable code.
                            trace.Error("TransmissionManager.GetReceiverDetails : " + ex.Message, ex);
                            objResponse.Success = false;
                            objResponse.ErrorMessage = ex.Message;
                            objResponse.ErrorCode = ApplicationCodes.ORCA_TRANSMITTER_SEND_FAILURE_REGISTRARSERVICE_UNREACHABLE.ToString();
                        }
                        catch (ProtocolException ex)
                        {
                            trace.Error("TransmissionManager.GetReceiverDetails : " + ex.Message, ex);
                            objResponse.Success = false;
                            objResponse.ErrorMessage = ex.Message;
                            objResponse.ErrorCode = ApplicationCodes.ORCA_TRANSMITTER_SEND_FAILURE_REGISTRARSERVICE_UNREACHABLE.ToString();
                        }
                        catch (Exception ex)
                        {
                            // Other errors are retried after a 100 ms pause with the
                            // unknown-failure code, and a faulted proxy is aborted.
                            trace.Error("TransmissionManager.GetReceiverDetails : Trial " + trial + " - " + ex.Message, ex);
                            Thread.Sleep(100);
                            objResponse.Success = false;
                            objResponse.ErrorMessage = ex.Message;
                            objResponse.ErrorCode = ApplicationCodes.ORCA_TRANSMITTER_SEND_FAILURE_UNKNOWN.ToString();
                            if (registrarClient != null && registrarClient.State == CommunicationState.Faulted)
                                registrarClient.Abort();
                        }
                    }
                    finally
                    {
                        // The proxy is handed back to the pool after every try, including when it
                        // is null.
                        ObjectPool<RegistrarClient, ProxyObjectPoolSupport<RegistrarClient>>.ReleaseObject(registrarClient);
                    }
                }
            }
            catch (EntityException entityEx)
            {
                // These outer catches cover errors while reading the configuration. Database
                // errors get the database code, which the caller also excludes from the failure
                // count.
                trace.Error("TransmissionManager.GetReceiverDetails : " + entityEx.Message, entityEx);
                objResponse.Success = false;
                objResponse.ErrorMessage = entityEx.Message;
                objResponse.ErrorCode = ApplicationCodes.ORCA_TRANSMITTER_SEND_FAILURE_DBERROR.ToString();
            }
            catch (DataAccessException daEx)
            {
                trace.Error("TransmissionManager.GetReceiverDetails : " + daEx.Message, daEx);
                objResponse.Success = false;
                objResponse.ErrorMessage = daEx.Message;
                objResponse.ErrorCode = ApplicationCodes.ORCA_TRANSMITTER_SEND_FAILURE_DBERROR.ToString();
            }
            catch (Exception ex)
            {
                trace.Error("TransmissionManager.GetReceiverDetails : " + ex.Message, ex);
                objResponse.Success = false;
                objResponse.ErrorMessage = ex.Message;
                objResponse.ErrorCode = ApplicationCodes.ORCA_TRANSMITTER_SEND_FAILURE_UNKNOWN.ToString();
            }

            trace.Verbose("Obtained Receiver Details from Registrar.");
            return objResponse;
        }

        /// <summary>
        /// Function to send end transmission request to receiver component
        /// </summary>
        /// <param name="receiverServiceClient">Receiver Service Client object</param>
        /// <param name="objInitiateTransmissionResponse">InitiateTransmissionResponse object returned by the receiver on initiation of the transmission</param>
        /// <param name="bIsTransmissionSuccess">The status of operation</param>
        /// <param name="strmessage">The error message if the transmission failed</param>
        /// <param name="strFileType">The type of file being transmitted</param>
        /// <returns></returns>
        private EndTransmissionResponse SendEndTransmissionRequest(
                                            ContentReceiverServiceClient receiverServiceClient,
                                            InitiateTransmissionResponse objInitiateTransmissionResponse,
                                            bool bIsTransmissionSuccess,
                                            string strmessage,
                                            string strFileType)
        {
            // Null is returned when any precondition below fails, and EndTransmission treats that
            // as no change.
            EndTransmissionResponse objEndTransmissionResponse = null;
            trace.Verbose("TransmissionManager.SendEndTransmissionRequest : Start End Transmission Request.");

            if (objInitiateTransmissionResponse != null && receiverServiceClient != null
                && strFileType != null)
            {
                try
                {
                    EndTransmissionRequest endTransmissionRequest = new EndTransmissionRequest()
                    {
                        DestinationTransactionID = objInitiateTransmissionResponse.DestinationTransactionID,
                        FileType = strFileType,
                        SentSuccess = bIsTransmissionSuccess
                    };

                    // Authorize runs before the token and parameters are added, so those values
                    // are set on the authorised object afterwards.
                    endTransmissionRequest = ComponentAuthorization.Authorize(endTransmissionRequest);
                    // A failure sends only the error message. A success sends the size, chunk
                    // count and file hash, for example "200000", "4" and the base64 hash.
                    if (!bIsTransmissionSuccess)
                    {
                        endTransmissionRequest.SentErrorMessage = strmessage;
                    }
                    else
                    {
                        endTransmissionRequest.Parameters.Add("TotalBytes", this._totalSize.ToString());
                        endTransmissionRequest.Parameters.Add("TotalChunks", this._chunksTransmitted.ToString());
                        // A successful transfer means TransmitDataInChunks returned true, and that
                        // run set _fileHash before this point.
                        endTransmissionRequest.Parameters.Add("FileHash", Convert.ToBase64String(this._fileHash));
                    }

                    endTransmissionRequest.Token = objInitiateTransmissionResponse.Token;
                    // The host name is sent as SenderIdentity for both outcomes.
                    endTransmissionRequest.Parameters.Add("SenderIdentity", Dns.GetHostName());

                    objEndTransmissionResponse = receiverServiceClient.EndTransmission(endTransmissionRequest);
                    objEndTransmissionResponse = ComponentAuthorization.Validate(
                                                      objEndTransmissionResponse);
                }
                catch (Exception ex)
                {
                    // The locally built failure response carries the exception's message but no
                    // error code.
                    trace.Error("TransmissionManager.SendEndTransmissionRequest : Exception occurred : ", ex);
                    objEndTransmissionResponse = new EndTransmissionResponse();
                    objEndTransmissionResponse.Success = false;
                    objEndTransmissionResponse.ErrorMessage = ex.Message;
                }
            }

            trace.Verbose("TransmissionManager.SendEndTransmissionRequest : End EndTransmission Request.");
            return objEndTransmissionResponse;
        }

        /// <summary>
        /// Function to get the reception status of the fax sent to the Target.
        /// </summary>
        /// <param name="strMessageId">String representing the message Id sent by the Receiver on queueing the fax for delivery to the Target</param>
        /// <param name="objp2PReceiver">GetReceiverDetailsResponse object received from registrar on getting the target details</param>
        /// <param name="iDestTransctionId">Destination transaction Id returned by the Receiver</param>
        /// <returns>GetReceptionStatusResponse object containing the reception status</returns>
        public GetReceptionStatusResponse GetReceptionStatus(string strMessageId, AlraVia.Orca.P2PDelivery.ClientDataAccess.Registrar.GetReceiverDetailsResponse objp2PReceiver, int iDestTransctionId)
        {
            // The interval is in minutes and is read once before polling. For example, 5 gives a
            // sleep of 300000 ms between polls.
            int receptionStatusCheckInterval = GetTransmitConfigurationData().ReceptionStatusCheckInterval;

            bool isFaxConsumed = false;

            trace.Verbose(
                                "TransmissionManager.SentFaxDataToRecipient : The EndTransmission is successful but the message is not comsumed from queue.");

            // The same authorised request object is reused for every poll. The destination id is
            // set after Authorize.
            GetReceptionStatusRequest receptionStatusRequest = new GetReceptionStatusRequest()
            {
                MessageId = strMessageId
            };
            receptionStatusRequest = ComponentAuthorization.Authorize(receptionStatusRequest);

            receptionStatusRequest.DestinationTransactionID = iDestTransctionId;

            GetReceptionStatusResponse receptionStatusResponse = null;


            // The loop runs until a response reports the fax consumed or comes back unsuccessful.
            // Exceptions from the proxy call propagate to SendFax's catches.
            while (!isFaxConsumed)
            {
                // The URL was already normalised by CreateReceiverServiceClient, and repeating the
                // normalisation leaves it unchanged.
                objp2PReceiver.ReceiverUrl = objp2PReceiver.ReceiverUrl.ToLower().TrimEnd('/');

                objp2PReceiver.ReceiverUrl = objp2PReceiver.ReceiverUrl.EndsWith("/receiver.svc")
                                                   ? objp2PReceiver.ReceiverUrl
                                                   : objp2PReceiver.ReceiverUrl + "/receiver.svc";

                // A fresh pooled proxy is taken on every poll, then released and the pool disposed
                // after the call. Because of this, no connection is held open during the sleep, which can
                // last minutes.
                ContentReceiverServiceClient receiverServiceClient = ObjectPool<ContentReceiverServiceClient, ProxyObjectPoolSupport<ContentReceiverServiceClient>>.CreateObject(objp2PReceiver.ReceiverUrl, objp2PReceiver.PublicKey);
                trace.Verbose(
                    $"Making a call to receiver to check the status of transmission for MessageId: {strMessageId}");

                receptionStatusResponse = receiverServiceClient.GetReceptionStatus(receptionStatusRequest);

                receptionStatusResponse = ComponentAuthorization.Validate(
                                                    receptionStatusResponse);

                isFaxConsumed = receptionStatusResponse.IsFaxConsumed;

                //Sending the receiver client object back to the pool
                ObjectPool<ContentReceiverServiceClient, ProxyObjectPoolSupport<ContentReceiverServiceClient>>.ReleaseObject(receiverServiceClient);
                ObjectPool<ContentReceiverServiceClient, ProxyObjectPoolSupport<ContentReceiverServiceClient>>.DisposeAll();

                // A successful response that is not yet consumed leads to another poll after the
                // sleep. An unsuccessful response ends the loop and is returned, and SendFax
                // records it as "Delivery Failed".
                if (receptionStatusResponse.Success && !receptionStatusResponse.IsFaxConsumed)
                {
                    trace.Verbose(
                        $"The message is not picked from the queue. Will wait for {receptionStatusCheckInterval} minute before making next call");
                    Thread.Sleep(receptionStatusCheckInterval * 60 * 1000);
                }
                else
                {
                    trace.Verbose(
                        "The message is successfully picked from the queue.");

                    // When delivery succeeds, SendFax replaces this with a tick count before
                    // writing the transaction log.
                    _transmissionEndDateTime = DateTime.UtcNow.ToString();
                    break;
                }
            }
            return receptionStatusResponse;
        }

        /// <summary>
        /// Function to update the Reception status of the data sent to the Target
        /// </summary>
        /// <param name="transactionId">Receiver transasction Id returned by the Receiver after successful processing of the data offered for transmission</param>
        /// <param name="status">Status string</param>
        /// <param name="remarks">The error message if any</param>
        /// <param name="receiverFaxNumber">Fax number of target</param>
        /// <returns></returns>
        public bool UpdateReceptionStatus(int transactionId, string status, string remarks, string receiverFaxNumber)
        {
            // The affected-row count is not checked. The method returns true or rethrows, and it
            // never returns false.
            try
            {
                trace.Verbose("Entered TransmissionManager.UpdateReceptionStatus");
                TransmissionDataAccess objTransmissionDa = GetTransmissionDataAccess();
                int ieffectedrows = objTransmissionDa.UpdateReceptionStatus(transactionId, status, remarks, receiverFaxNumber);
                trace.Verbose("Exiting TransmissionManager.UpdateReceptionStatus");
                return true;
            }
            catch (Exception generalEx)
            {
                trace.Error("Error in TransmissionManager.SendFax", generalEx);
                trace.Verbose("Exiting TransmissionManager.UpdateReceptionStatus");
                throw;
            }
        }

        /// <summary>
        /// Method to Write the Transaction Log to the Registrar 
        /// </summary>
        /// <param name="receiverFaxNumber">String containing the PSTN number of the target</param>
        /// <param name="status">Status of the Delivery transaction</param>
        /// <returns>Error Response</returns>
        private string WriteTransactionLog(string receiverFaxNumber, string status)
        {
            // An empty string means the upload was started or the status needed no log. Only an
            // exception produces an error code.
            string transactionLogResponse = string.Empty;
            try
            {
                trace.Verbose("Entered TransmissionManager.WriteTransactionLog");
                trace.Verbose("Transmission Status : " + status);
                string transationLog = string.Empty;
                // Only "Delivered" builds and posts a log. Any other status returns the empty
                // string without doing anything.
                if (status == "Delivered")
                {
                    // Reads state left by the current send: the configuration, the registrar's
                    // receiver response and the stored request.
                    string receiverIdentity = _configurations.RICIdentity;
                    int chargeFileId = _objp2PReceiver.SelectedLicense;
                    EncryptDecryptQueryString encryptDecryptQueryString = new EncryptDecryptQueryString();

                    // Seven fields separated by semicolons, in this order: job id, receiver
                    // number, RICIdentity, selected license, start ticks, end ticks and total size
                    // in bytes.
                    transationLog = transmisisonRequest.JobId + ";" + receiverFaxNumber + ";" + receiverIdentity + ";" + chargeFileId + ";" + _transmissionStartDateTime + ";" + _transmissionEndDateTime + ";" + _totalSize;
                    string registrarUrl = GetRegistrarUrl().ToLower().TrimEnd('/');
                    string strRegistrarTransactionLogUrl = registrarUrl.EndsWith("/registrar.svc")
                                                        ? registrarUrl.Replace("/registrar.svc", "/transactioncontentlogmanager.svc")
                                                        : registrarUrl + "/transactioncontentlogmanager.svc";
                    // The encrypted log line is URL-encoded and placed as the path segment after
                    // "/s/".
                    string strURL = strRegistrarTransactionLogUrl + "/s/" + HttpUtility.UrlEncode(encryptDecryptQueryString.Encrypt(transationLog, EncryptDecryptQueryString.EncryptionKey));
                    trace.Verbose("Transaction Log URL : " + strURL);
                    // DownloadDataAsync returns at once, so the result of the request never
                    // reaches this method. Only exceptions thrown while building the URL or
                    // starting the request produce the error code.
                    WebClient proxy = new WebClient();
                    proxy.DownloadDataCompleted += new DownloadDataCompletedEventHandler(proxy_DownloadDataCompleted);
                    proxy.DownloadDataAsync(new Uri(strURL));

                }
            }

            catch (Exception ex)
            {
                trace.Error(ex.Message, ex);
                transactionLogResponse = ApplicationCodes.ORCA_TRANSMITTER_SEND_FAILURE_TRANSCATION_LOG.ToString();
            }
            trace.Verbose("Exiting TransmissionManager.WriteTransactionLog");
            return transactionLogResponse;
        }

        /// <summary>
        /// Callback invoked once the transaction content log has been written to the Registrar.
        /// </summary> 
        /// <param name="sender"></param>
        /// <param name="e"></param> 
        private void proxy_DownloadDataCompleted(object sender, DownloadDataCompletedEventArgs e)
        {
            // Only a trace line is written, and the downloaded data in e is not read.
            trace.Verbose("Transmission Content Log is written");
        }

    }

}
