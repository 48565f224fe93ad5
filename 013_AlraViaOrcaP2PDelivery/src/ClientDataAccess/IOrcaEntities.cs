/*
 * Abstracts an Entity Framework object context for the P2P delivery data. It exposes one entity
 * set, a generic Entity SQL query, AddTo methods that stage new log and receiver entities, and
 * function-style calls that insert, update and read reception logs, transmission logs,
 * configuration and receiver state. Many calls report results through ObjectParameter arguments:
 * the caller creates each one, passes it in, and reads its Value after the call returns. The
 * interface itself has no save method.
 */
using System;
using System.Data.Objects;

namespace AlraVia.Orca.P2PDelivery.ClientDataAccess
{
    public interface IOrcaEntities
    {
        /// <summary>
        /// Builds a deferred ObjectQuery from an Entity SQL string; nothing runs against the store
        /// until the query is enumerated, and each ObjectParameter is bound by name.
        /// </summary>
        ObjectQuery<T> CreateQuery<T>(string queryString, params ObjectParameter[] parameters);
        ObjectSet<P2P_Configurations> P2P_Configurations{ get; }

        /// <summary>
        /// Takes every fax number in one string plus a nullable action code; errorCode and
        /// errorMessage are output parameters to read after the call.
        /// </summary>
        int SyncReceivers(string faxNumbers, Int32? action, ObjectParameter errorCode, ObjectParameter errorMessage);
        void AddToP2P_ReceptionLog(P2P_ReceptionLog p2P_ReceptionLog);
        void AddToP2P_TransmissionLog(P2P_TransmissionLog p2P_TransmissionLog);
        void AddToP2P_Receivers(P2P_Receivers p2P_Receivers);
        /// <summary>
        /// The returned ObjectResult can be enumerated only once; transactionID goes in as an
        /// input, while outTransactionId carries an id back as an output parameter.
        /// </summary>
        ObjectResult<P2P_ReceptionLog> SaveReceiptionLogDetails(string jobID, string senderFaxNumber, string receiverFaxNumber, string originatingPeerIp, Nullable<int> originatingPeerId, Nullable<int> noOfPages, Nullable<int> originatingContentID, Nullable<System.DateTime> initiatedOn, Nullable<decimal> totalBytesExpected, Nullable<decimal> bytesReceived, Nullable<System.DateTime> completedOn, string docPath, string status, string remarks, Nullable<int> transactionID, ObjectParameter outTransactionId, ObjectParameter errorCode, ObjectParameter errorMessage);
        /// <summary>
        /// Same call with a MergeOption, as in the other overloads here, that decides how returned
        /// rows meet entities already tracked: AppendOnly keeps tracked copies, OverwriteChanges
        /// replaces them, NoTracking returns detached objects.
        /// </summary>
        ObjectResult<P2P_ReceptionLog> SaveReceiptionLogDetails(string jobID, string senderFaxNumber, string receiverFaxNumber, string originatingPeerIp, Nullable<int> originatingPeerId, Nullable<int> noOfPages, Nullable<int> originatingContentID, Nullable<System.DateTime> initiatedOn, Nullable<decimal> totalBytesExpected, Nullable<decimal> bytesReceived, Nullable<System.DateTime> completedOn, string docPath, string status, string remarks, Nullable<int> transactionID, ObjectParameter outTransactionId, ObjectParameter errorCode, ObjectParameter errorMessage, MergeOption mergeOption);
        int UpdateReceptionLog(Nullable<decimal> bytesReceived, Nullable<System.DateTime> completedOn, string docPath, string status, string remarks, Nullable<int> transactionID, ObjectParameter errorCode, ObjectParameter errorMessage);
        /// <summary>
        /// Byte counts here are Int64, whereas reception logs use decimal, so values moving between
        /// the two need conversion.
        /// </summary>
        ObjectResult<P2P_TransmissionLog> InsertTransmissionLog(string jobId, Nullable<int> destinationPeerId, Nullable<int> destinationContentID, string docPath, Nullable<System.DateTime> initiatedOn, Nullable<long> totalBytes, Nullable<long> bytesTransmitted, Nullable<System.DateTime> completedOn, string status, string remarks, string receiverFaxNumber, string senderFaxNumber, Nullable<int> noOfPages, ObjectParameter errorCode, ObjectParameter errorMessage);
        ObjectResult<P2P_TransmissionLog> InsertTransmissionLog(string jobId, Nullable<int> destinationPeerId, Nullable<int> destinationContentID, string docPath, Nullable<System.DateTime> initiatedOn, Nullable<long> totalBytes, Nullable<long> bytesTransmitted, Nullable<System.DateTime> completedOn, string status, string remarks, string receiverFaxNumber, string senderFaxNumber, Nullable<int> noOfPages, ObjectParameter errorCode, ObjectParameter errorMessage, MergeOption mergeOption);
        ObjectResult<P2P_Configurations> GetP2PConfigurations(string welleTecServerName, MergeOption mergeOption);
        ObjectResult<P2P_Configurations> GetP2PConfigurations(string welleTecServerName);
        /// <summary>
        /// Each configuration value is passed as a separate string; failures are reported through
        /// errorCode and errorMessage.
        /// </summary>
        int SaveP2PConfiguration(string welleTecServerName, string countryCode, string areaCode, string registrarUri, string failedTransDelayConfig, string simulationFaxPrefix, string rICIdentity, string webUtilityUrl, ObjectParameter errorCode, ObjectParameter errorMessage);
        ObjectResult<P2P_TransmissionLog> UpdateTransmissionLog(Nullable<int> transactionId, string jobId, Nullable<int> destinationPeerId, Nullable<int> destinationContentID, string docPath, Nullable<System.DateTime> initiatedOn, Nullable<long> totalBytes, Nullable<long> bytesTransmitted, Nullable<System.DateTime> completedOn, string status, string remarks, string receiverFaxNumber, string senderFaxNumber, Nullable<int> noOfPages, ObjectParameter errorCode, ObjectParameter errorMessage);
        ObjectResult<P2P_TransmissionLog> UpdateTransmissionLog(Nullable<int> transactionId, string jobId, Nullable<int> destinationPeerId, Nullable<int> destinationContentID, string docPath, Nullable<System.DateTime> initiatedOn, Nullable<long> totalBytes, Nullable<long> bytesTransmitted, Nullable<System.DateTime> completedOn, string status, string remarks, string receiverFaxNumber, string senderFaxNumber, Nullable<int> noOfPages, ObjectParameter errorCode, ObjectParameter errorMessage, MergeOption mergeOption);
        /// <summary>
        /// Unlike the other function calls here it has no error output parameters, so its int
        /// return is its only result.
        /// </summary>
        int SetContextInfo(string userid, string applicationname);
        /// <summary>
        /// failureTransCount is an output parameter whose count is read back after the call,
        /// alongside the usual error outputs.
        /// </summary>
        int UpdateFailedTransactionForReceiverFaxNumber(string receiverFaxNumber, ObjectParameter failureTransCount, ObjectParameter errorCode, ObjectParameter errorMessage);
        int UpdateReceptionStatus(Nullable<int> transactionId, string status, string remarks, string receiverFaxNumber, ObjectParameter errorCode, ObjectParameter errorMessage);

    }
}
