namespace AlraVia.Orca.P2PDelivery.ClientDataAccess
{
    using System;
    using System.Data.EntityClient;
    using System.Data.Objects;
    using System.Data.Objects.DataClasses;
    using System.Xml.Serialization;


    #region Contexts

    /// <summary>
    /// No Metadata Documentation available.
    /// </summary>
    public class OrcaEntities : ObjectContext, IOrcaEntities
    {
        #region Constructors

        /// <summary>
        /// Initializes a new OrcaEntities object using the connection string found in the 'OrcaEntities' section of the application configuration file.
        /// </summary>
        public OrcaEntities() : base("name=OrcaEntities", "OrcaEntities")
        {
            ContextOptions.LazyLoadingEnabled = true;
        }

        /// <summary>
        /// Initialize a new OrcaEntities object.
        /// </summary>
        public OrcaEntities(string connectionString) : base(connectionString, "OrcaEntities")
        {
            ContextOptions.LazyLoadingEnabled = true;
        }

        /// <summary>
        /// Initialize a new OrcaEntities object.
        /// </summary>
        public OrcaEntities(EntityConnection connection) : base(connection, "OrcaEntities")
        {
            ContextOptions.LazyLoadingEnabled = true;
        }

        #endregion

        #region ObjectSet Properties

        private ObjectSet<P2P_ReceptionLog> _P2P_ReceptionLog;
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        public ObjectSet<P2P_ReceptionLog> P2P_ReceptionLog
        {
            get
            {
                if ((_P2P_ReceptionLog == null))
                {
                    _P2P_ReceptionLog = base.CreateObjectSet<P2P_ReceptionLog>("P2P_ReceptionLog");
                }
                return _P2P_ReceptionLog;
            }
        }

        private ObjectSet<P2P_TransmissionLog> _P2P_TransmissionLog;
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        public ObjectSet<P2P_TransmissionLog> P2P_TransmissionLog
        {
            get
            {
                if ((_P2P_TransmissionLog == null))
                {
                    _P2P_TransmissionLog = base.CreateObjectSet<P2P_TransmissionLog>("P2P_TransmissionLog");
                }
                return _P2P_TransmissionLog;
            }
        }

        private ObjectSet<P2P_Receivers> _P2P_Receivers;
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        public ObjectSet<P2P_Receivers> P2P_Receivers
        {
            get
            {
                if ((_P2P_Receivers == null))
                {
                    _P2P_Receivers = base.CreateObjectSet<P2P_Receivers>("P2P_Receivers");
                }
                return _P2P_Receivers;
            }
        }

        private ObjectSet<P2P_Configurations> _P2P_Configurations;
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        public ObjectSet<P2P_Configurations> P2P_Configurations
        {
            get
            {
                if ((_P2P_Configurations == null))
                {
                    _P2P_Configurations = base.CreateObjectSet<P2P_Configurations>("P2P_Configurations");
                }
                return _P2P_Configurations;
            }
        }

        #endregion

        #region AddTo Methods

        /// <summary>
        /// Deprecated Method for adding a new object to the P2P_ReceptionLog EntitySet. Consider using the .Add method of the associated ObjectSet&lt;T&gt; property instead.
        /// </summary>
        public void AddToP2P_ReceptionLog(P2P_ReceptionLog p2P_ReceptionLog)
        {
            base.AddObject("P2P_ReceptionLog", p2P_ReceptionLog);
        }
    
        /// <summary>
        /// Deprecated Method for adding a new object to the P2P_TransmissionLog EntitySet. Consider using the .Add method of the associated ObjectSet&lt;T&gt; property instead.
        /// </summary>
        public void AddToP2P_TransmissionLog(P2P_TransmissionLog p2P_TransmissionLog)
        {
            base.AddObject("P2P_TransmissionLog", p2P_TransmissionLog);
        }
    
        /// <summary>
        /// Deprecated Method for adding a new object to the P2P_Receivers EntitySet. Consider using the .Add method of the associated ObjectSet&lt;T&gt; property instead.
        /// </summary>
        public void AddToP2P_Receivers(P2P_Receivers p2P_Receivers)
        {
            base.AddObject("P2P_Receivers", p2P_Receivers);
        }
    
        /// <summary>
        /// Deprecated Method for adding a new object to the P2P_Configurations EntitySet. Consider using the .Add method of the associated ObjectSet&lt;T&gt; property instead.
        /// </summary>
        public void AddToP2P_Configurations(P2P_Configurations p2P_Configurations)
        {
            base.AddObject("P2P_Configurations", p2P_Configurations);
        }

        #endregion

        #region ObjectQuery<T> IOrcaEntities.CreateQuery<T>(String, params ObjectParameter[])

        ObjectQuery<T> IOrcaEntities.CreateQuery<T>(string queryString, params ObjectParameter[] parameters)
        {
            return base.CreateQuery<T>(queryString, parameters);
        }

        #endregion

        #region Function Imports
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        /// <param name="jobID">No Metadata Documentation available.</param>
        /// <param name="senderFaxNumber">No Metadata Documentation available.</param>
        /// <param name="receiverFaxNumber">No Metadata Documentation available.</param>
        /// <param name="originatingPeerIp">No Metadata Documentation available.</param>
        /// <param name="originatingPeerId">No Metadata Documentation available.</param>
        /// <param name="noOfPages">No Metadata Documentation available.</param>
        /// <param name="originatingContentID">No Metadata Documentation available.</param>
        /// <param name="initiatedOn">No Metadata Documentation available.</param>
        /// <param name="totalBytesExpected">No Metadata Documentation available.</param>
        /// <param name="bytesReceived">No Metadata Documentation available.</param>
        /// <param name="completedOn">No Metadata Documentation available.</param>
        /// <param name="docPath">No Metadata Documentation available.</param>
        /// <param name="status">No Metadata Documentation available.</param>
        /// <param name="remarks">No Metadata Documentation available.</param>
        /// <param name="transactionID">No Metadata Documentation available.</param>
        /// <param name="outTransactionId">No Metadata Documentation available.</param>
        /// <param name="errorCode">No Metadata Documentation available.</param>
        /// <param name="errorMessage">No Metadata Documentation available.</param>
        public ObjectResult<P2P_ReceptionLog> SaveReceiptionLogDetails(string jobID, string senderFaxNumber, string receiverFaxNumber, string originatingPeerIp, Nullable<int> originatingPeerId, Nullable<int> noOfPages, Nullable<int> originatingContentID, Nullable<global::System.DateTime> initiatedOn, Nullable<decimal> totalBytesExpected, Nullable<decimal> bytesReceived, Nullable<global::System.DateTime> completedOn, string docPath, string status, string remarks, Nullable<int> transactionID, ObjectParameter outTransactionId, ObjectParameter errorCode, ObjectParameter errorMessage)
        {
            ObjectParameter jobIDParameter;
            if (jobID != null)
            {
                jobIDParameter = new ObjectParameter("JobID", jobID);
            }
            else
            {
                jobIDParameter = new ObjectParameter("JobID", typeof(string));
            }
    
            ObjectParameter senderFaxNumberParameter;
            if (senderFaxNumber != null)
            {
                senderFaxNumberParameter = new ObjectParameter("SenderFaxNumber", senderFaxNumber);
            }
            else
            {
                senderFaxNumberParameter = new ObjectParameter("SenderFaxNumber", typeof(string));
            }
    
            ObjectParameter receiverFaxNumberParameter;
            if (receiverFaxNumber != null)
            {
                receiverFaxNumberParameter = new ObjectParameter("ReceiverFaxNumber", receiverFaxNumber);
            }
            else
            {
                receiverFaxNumberParameter = new ObjectParameter("ReceiverFaxNumber", typeof(string));
            }
    
            ObjectParameter originatingPeerIpParameter;
            if (originatingPeerIp != null)
            {
                originatingPeerIpParameter = new ObjectParameter("OriginatingPeerIp", originatingPeerIp);
            }
            else
            {
                originatingPeerIpParameter = new ObjectParameter("OriginatingPeerIp", typeof(string));
            }
    
            ObjectParameter originatingPeerIdParameter;
            if (originatingPeerId.HasValue)
            {
                originatingPeerIdParameter = new ObjectParameter("OriginatingPeerId", originatingPeerId);
            }
            else
            {
                originatingPeerIdParameter = new ObjectParameter("OriginatingPeerId", typeof(int));
            }
    
            ObjectParameter noOfPagesParameter;
            if (noOfPages.HasValue)
            {
                noOfPagesParameter = new ObjectParameter("NoOfPages", noOfPages);
            }
            else
            {
                noOfPagesParameter = new ObjectParameter("NoOfPages", typeof(int));
            }
    
            ObjectParameter originatingContentIDParameter;
            if (originatingContentID.HasValue)
            {
                originatingContentIDParameter = new ObjectParameter("OriginatingContentID", originatingContentID);
            }
            else
            {
                originatingContentIDParameter = new ObjectParameter("OriginatingContentID", typeof(int));
            }
    
            ObjectParameter initiatedOnParameter;
            if (initiatedOn.HasValue)
            {
                initiatedOnParameter = new ObjectParameter("InitiatedOn", initiatedOn);
            }
            else
            {
                initiatedOnParameter = new ObjectParameter("InitiatedOn", typeof(global::System.DateTime));
            }
    
            ObjectParameter totalBytesExpectedParameter;
            if (totalBytesExpected.HasValue)
            {
                totalBytesExpectedParameter = new ObjectParameter("TotalBytesExpected", totalBytesExpected);
            }
            else
            {
                totalBytesExpectedParameter = new ObjectParameter("TotalBytesExpected", typeof(decimal));
            }
    
            ObjectParameter bytesReceivedParameter;
            if (bytesReceived.HasValue)
            {
                bytesReceivedParameter = new ObjectParameter("BytesReceived", bytesReceived);
            }
            else
            {
                bytesReceivedParameter = new ObjectParameter("BytesReceived", typeof(decimal));
            }
    
            ObjectParameter completedOnParameter;
            if (completedOn.HasValue)
            {
                completedOnParameter = new ObjectParameter("CompletedOn", completedOn);
            }
            else
            {
                completedOnParameter = new ObjectParameter("CompletedOn", typeof(global::System.DateTime));
            }
    
            ObjectParameter docPathParameter;
            if (docPath != null)
            {
                docPathParameter = new ObjectParameter("DocPath", docPath);
            }
            else
            {
                docPathParameter = new ObjectParameter("DocPath", typeof(string));
            }
    
            ObjectParameter statusParameter;
            if (status != null)
            {
                statusParameter = new ObjectParameter("Status", status);
            }
            else
            {
                statusParameter = new ObjectParameter("Status", typeof(string));
            }
    
            ObjectParameter remarksParameter;
            if (remarks != null)
            {
                remarksParameter = new ObjectParameter("Remarks", remarks);
            }
            else
            {
                remarksParameter = new ObjectParameter("Remarks", typeof(string));
            }
    
            ObjectParameter transactionIDParameter;
            if (transactionID.HasValue)
            {
                transactionIDParameter = new ObjectParameter("TransactionID", transactionID);
            }
            else
            {
                transactionIDParameter = new ObjectParameter("TransactionID", typeof(int));
            }
    
            return base.ExecuteFunction<P2P_ReceptionLog>("SaveReceiptionLogDetails", jobIDParameter, senderFaxNumberParameter, receiverFaxNumberParameter, originatingPeerIpParameter, originatingPeerIdParameter, noOfPagesParameter, originatingContentIDParameter, initiatedOnParameter, totalBytesExpectedParameter, bytesReceivedParameter, completedOnParameter, docPathParameter, statusParameter, remarksParameter, transactionIDParameter, outTransactionId, errorCode, errorMessage);
        }
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        /// <param name="jobID">No Metadata Documentation available.</param>
        /// <param name="senderFaxNumber">No Metadata Documentation available.</param>
        /// <param name="receiverFaxNumber">No Metadata Documentation available.</param>
        /// <param name="originatingPeerIp">No Metadata Documentation available.</param>
        /// <param name="originatingPeerId">No Metadata Documentation available.</param>
        /// <param name="noOfPages">No Metadata Documentation available.</param>
        /// <param name="originatingContentID">No Metadata Documentation available.</param>
        /// <param name="initiatedOn">No Metadata Documentation available.</param>
        /// <param name="totalBytesExpected">No Metadata Documentation available.</param>
        /// <param name="bytesReceived">No Metadata Documentation available.</param>
        /// <param name="completedOn">No Metadata Documentation available.</param>
        /// <param name="docPath">No Metadata Documentation available.</param>
        /// <param name="status">No Metadata Documentation available.</param>
        /// <param name="remarks">No Metadata Documentation available.</param>
        /// <param name="transactionID">No Metadata Documentation available.</param>
        /// <param name="outTransactionId">No Metadata Documentation available.</param>
        /// <param name="errorCode">No Metadata Documentation available.</param>
        /// <param name="errorMessage">No Metadata Documentation available.</param>
        /// <param name="mergeOption">No Metadata Documentation available.</param>
        public ObjectResult<P2P_ReceptionLog> SaveReceiptionLogDetails(string jobID, string senderFaxNumber, string receiverFaxNumber, string originatingPeerIp, Nullable<int> originatingPeerId, Nullable<int> noOfPages, Nullable<int> originatingContentID, Nullable<global::System.DateTime> initiatedOn, Nullable<decimal> totalBytesExpected, Nullable<decimal> bytesReceived, Nullable<global::System.DateTime> completedOn, string docPath, string status, string remarks, Nullable<int> transactionID, ObjectParameter outTransactionId, ObjectParameter errorCode, ObjectParameter errorMessage, MergeOption mergeOption)
        {
            ObjectParameter jobIDParameter;
            if (jobID != null)
            {
                jobIDParameter = new ObjectParameter("JobID", jobID);
            }
            else
            {
                jobIDParameter = new ObjectParameter("JobID", typeof(string));
            }
    
            ObjectParameter senderFaxNumberParameter;
            if (senderFaxNumber != null)
            {
                senderFaxNumberParameter = new ObjectParameter("SenderFaxNumber", senderFaxNumber);
            }
            else
            {
                senderFaxNumberParameter = new ObjectParameter("SenderFaxNumber", typeof(string));
            }
    
            ObjectParameter receiverFaxNumberParameter;
            if (receiverFaxNumber != null)
            {
                receiverFaxNumberParameter = new ObjectParameter("ReceiverFaxNumber", receiverFaxNumber);
            }
            else
            {
                receiverFaxNumberParameter = new ObjectParameter("ReceiverFaxNumber", typeof(string));
            }
    
            ObjectParameter originatingPeerIpParameter;
            if (originatingPeerIp != null)
            {
                originatingPeerIpParameter = new ObjectParameter("OriginatingPeerIp", originatingPeerIp);
            }
            else
            {
                originatingPeerIpParameter = new ObjectParameter("OriginatingPeerIp", typeof(string));
            }
    
            ObjectParameter originatingPeerIdParameter;
            if (originatingPeerId.HasValue)
            {
                originatingPeerIdParameter = new ObjectParameter("OriginatingPeerId", originatingPeerId);
            }
            else
            {
                originatingPeerIdParameter = new ObjectParameter("OriginatingPeerId", typeof(int));
            }
    
            ObjectParameter noOfPagesParameter;
            if (noOfPages.HasValue)
            {
                noOfPagesParameter = new ObjectParameter("NoOfPages", noOfPages);
            }
            else
            {
                noOfPagesParameter = new ObjectParameter("NoOfPages", typeof(int));
            }
    
            ObjectParameter originatingContentIDParameter;
            if (originatingContentID.HasValue)
            {
                originatingContentIDParameter = new ObjectParameter("OriginatingContentID", originatingContentID);
            }
            else
            {
                originatingContentIDParameter = new ObjectParameter("OriginatingContentID", typeof(int));
            }
    
            ObjectParameter initiatedOnParameter;
            if (initiatedOn.HasValue)
            {
                initiatedOnParameter = new ObjectParameter("InitiatedOn", initiatedOn);
            }
            else
            {
                initiatedOnParameter = new ObjectParameter("InitiatedOn", typeof(global::System.DateTime));
            }
    
            ObjectParameter totalBytesExpectedParameter;
            if (totalBytesExpected.HasValue)
            {
                totalBytesExpectedParameter = new ObjectParameter("TotalBytesExpected", totalBytesExpected);
            }
            else
            {
                totalBytesExpectedParameter = new ObjectParameter("TotalBytesExpected", typeof(decimal));
            }
    
            ObjectParameter bytesReceivedParameter;
            if (bytesReceived.HasValue)
            {
                bytesReceivedParameter = new ObjectParameter("BytesReceived", bytesReceived);
            }
            else
            {
                bytesReceivedParameter = new ObjectParameter("BytesReceived", typeof(decimal));
            }
    
            ObjectParameter completedOnParameter;
            if (completedOn.HasValue)
            {
                completedOnParameter = new ObjectParameter("CompletedOn", completedOn);
            }
            else
            {
                completedOnParameter = new ObjectParameter("CompletedOn", typeof(global::System.DateTime));
            }
    
            ObjectParameter docPathParameter;
            if (docPath != null)
            {
                docPathParameter = new ObjectParameter("DocPath", docPath);
            }
            else
            {
                docPathParameter = new ObjectParameter("DocPath", typeof(string));
            }
    
            ObjectParameter statusParameter;
            if (status != null)
            {
                statusParameter = new ObjectParameter("Status", status);
            }
            else
            {
                statusParameter = new ObjectParameter("Status", typeof(string));
            }
    
            ObjectParameter remarksParameter;
            if (remarks != null)
            {
                remarksParameter = new ObjectParameter("Remarks", remarks);
            }
            else
            {
                remarksParameter = new ObjectParameter("Remarks", typeof(string));
            }
    
            ObjectParameter transactionIDParameter;
            if (transactionID.HasValue)
            {
                transactionIDParameter = new ObjectParameter("TransactionID", transactionID);
            }
            else
            {
                transactionIDParameter = new ObjectParameter("TransactionID", typeof(int));
            }
    
            return base.ExecuteFunction<P2P_ReceptionLog>("SaveReceiptionLogDetails", mergeOption, jobIDParameter, senderFaxNumberParameter, receiverFaxNumberParameter, originatingPeerIpParameter, originatingPeerIdParameter, noOfPagesParameter, originatingContentIDParameter, initiatedOnParameter, totalBytesExpectedParameter, bytesReceivedParameter, completedOnParameter, docPathParameter, statusParameter, remarksParameter, transactionIDParameter, outTransactionId, errorCode, errorMessage);
        }
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        /// <param name="bytesReceived">No Metadata Documentation available.</param>
        /// <param name="completedOn">No Metadata Documentation available.</param>
        /// <param name="docPath">No Metadata Documentation available.</param>
        /// <param name="status">No Metadata Documentation available.</param>
        /// <param name="remarks">No Metadata Documentation available.</param>
        /// <param name="transactionID">No Metadata Documentation available.</param>
        /// <param name="errorCode">No Metadata Documentation available.</param>
        /// <param name="errorMessage">No Metadata Documentation available.</param>
        public int UpdateReceptionLog(Nullable<decimal> bytesReceived, Nullable<global::System.DateTime> completedOn, string docPath, string status, string remarks, Nullable<int> transactionID, ObjectParameter errorCode, ObjectParameter errorMessage)
        {
            ObjectParameter bytesReceivedParameter;
            if (bytesReceived.HasValue)
            {
                bytesReceivedParameter = new ObjectParameter("BytesReceived", bytesReceived);
            }
            else
            {
                bytesReceivedParameter = new ObjectParameter("BytesReceived", typeof(decimal));
            }
    
            ObjectParameter completedOnParameter;
            if (completedOn.HasValue)
            {
                completedOnParameter = new ObjectParameter("CompletedOn", completedOn);
            }
            else
            {
                completedOnParameter = new ObjectParameter("CompletedOn", typeof(global::System.DateTime));
            }
    
            ObjectParameter docPathParameter;
            if (docPath != null)
            {
                docPathParameter = new ObjectParameter("DocPath", docPath);
            }
            else
            {
                docPathParameter = new ObjectParameter("DocPath", typeof(string));
            }
    
            ObjectParameter statusParameter;
            if (status != null)
            {
                statusParameter = new ObjectParameter("Status", status);
            }
            else
            {
                statusParameter = new ObjectParameter("Status", typeof(string));
            }
    
            ObjectParameter remarksParameter;
            if (remarks != null)
            {
                remarksParameter = new ObjectParameter("Remarks", remarks);
            }
            else
            {
                remarksParameter = new ObjectParameter("Remarks", typeof(string));
            }
    
            ObjectParameter transactionIDParameter;
            if (transactionID.HasValue)
            {
                transactionIDParameter = new ObjectParameter("TransactionID", transactionID);
            }
            else
            {
                transactionIDParameter = new ObjectParameter("TransactionID", typeof(int));
            }
    
            return base.ExecuteFunction("UpdateReceptionLog", bytesReceivedParameter, completedOnParameter, docPathParameter, statusParameter, remarksParameter, transactionIDParameter, errorCode, errorMessage);
        }
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        /// <param name="jobId">No Metadata Documentation available.</param>
        /// <param name="destinationPeerId">No Metadata Documentation available.</param>
        /// <param name="destinationContentID">No Metadata Documentation available.</param>
        /// <param name="docPath">No Metadata Documentation available.</param>
        /// <param name="initiatedOn">No Metadata Documentation available.</param>
        /// <param name="totalBytes">No Metadata Documentation available.</param>
        /// <param name="bytesTransmitted">No Metadata Documentation available.</param>
        /// <param name="completedOn">No Metadata Documentation available.</param>
        /// <param name="status">No Metadata Documentation available.</param>
        /// <param name="remarks">No Metadata Documentation available.</param>
        /// <param name="receiverFaxNumber">No Metadata Documentation available.</param>
        /// <param name="senderFaxNumber">No Metadata Documentation available.</param>
        /// <param name="noOfPages">No Metadata Documentation available.</param>
        /// <param name="errorCode">No Metadata Documentation available.</param>
        /// <param name="errorMessage">No Metadata Documentation available.</param>
        public ObjectResult<P2P_TransmissionLog> InsertTransmissionLog(string jobId, Nullable<int> destinationPeerId, Nullable<int> destinationContentID, string docPath, Nullable<global::System.DateTime> initiatedOn, Nullable<long> totalBytes, Nullable<long> bytesTransmitted, Nullable<global::System.DateTime> completedOn, string status, string remarks, string receiverFaxNumber, string senderFaxNumber, Nullable<int> noOfPages, ObjectParameter errorCode, ObjectParameter errorMessage)
        {
            ObjectParameter jobIdParameter;
            if (jobId != null)
            {
                jobIdParameter = new ObjectParameter("jobId", jobId);
            }
            else
            {
                jobIdParameter = new ObjectParameter("jobId", typeof(string));
            }
    
            ObjectParameter destinationPeerIdParameter;
            if (destinationPeerId.HasValue)
            {
                destinationPeerIdParameter = new ObjectParameter("destinationPeerId", destinationPeerId);
            }
            else
            {
                destinationPeerIdParameter = new ObjectParameter("destinationPeerId", typeof(int));
            }
    
            ObjectParameter destinationContentIDParameter;
            if (destinationContentID.HasValue)
            {
                destinationContentIDParameter = new ObjectParameter("destinationContentID", destinationContentID);
            }
            else
            {
                destinationContentIDParameter = new ObjectParameter("destinationContentID", typeof(int));
            }
    
            ObjectParameter docPathParameter;
            if (docPath != null)
            {
                docPathParameter = new ObjectParameter("docPath", docPath);
            }
            else
            {
                docPathParameter = new ObjectParameter("docPath", typeof(string));
            }
    
            ObjectParameter initiatedOnParameter;
            if (initiatedOn.HasValue)
            {
                initiatedOnParameter = new ObjectParameter("initiatedOn", initiatedOn);
            }
            else
            {
                initiatedOnParameter = new ObjectParameter("initiatedOn", typeof(global::System.DateTime));
            }
    
            ObjectParameter totalBytesParameter;
            if (totalBytes.HasValue)
            {
                totalBytesParameter = new ObjectParameter("totalBytes", totalBytes);
            }
            else
            {
                totalBytesParameter = new ObjectParameter("totalBytes", typeof(long));
            }
    
            ObjectParameter bytesTransmittedParameter;
            if (bytesTransmitted.HasValue)
            {
                bytesTransmittedParameter = new ObjectParameter("bytesTransmitted", bytesTransmitted);
            }
            else
            {
                bytesTransmittedParameter = new ObjectParameter("bytesTransmitted", typeof(long));
            }
    
            ObjectParameter completedOnParameter;
            if (completedOn.HasValue)
            {
                completedOnParameter = new ObjectParameter("completedOn", completedOn);
            }
            else
            {
                completedOnParameter = new ObjectParameter("completedOn", typeof(global::System.DateTime));
            }
    
            ObjectParameter statusParameter;
            if (status != null)
            {
                statusParameter = new ObjectParameter("status", status);
            }
            else
            {
                statusParameter = new ObjectParameter("status", typeof(string));
            }
    
            ObjectParameter remarksParameter;
            if (remarks != null)
            {
                remarksParameter = new ObjectParameter("remarks", remarks);
            }
            else
            {
                remarksParameter = new ObjectParameter("remarks", typeof(string));
            }
    
            ObjectParameter receiverFaxNumberParameter;
            if (receiverFaxNumber != null)
            {
                receiverFaxNumberParameter = new ObjectParameter("receiverFaxNumber", receiverFaxNumber);
            }
            else
            {
                receiverFaxNumberParameter = new ObjectParameter("receiverFaxNumber", typeof(string));
            }
    
            ObjectParameter senderFaxNumberParameter;
            if (senderFaxNumber != null)
            {
                senderFaxNumberParameter = new ObjectParameter("SenderFaxNumber", senderFaxNumber);
            }
            else
            {
                senderFaxNumberParameter = new ObjectParameter("SenderFaxNumber", typeof(string));
            }
    
            ObjectParameter noOfPagesParameter;
            if (noOfPages.HasValue)
            {
                noOfPagesParameter = new ObjectParameter("NoOfPages", noOfPages);
            }
            else
            {
                noOfPagesParameter = new ObjectParameter("NoOfPages", typeof(int));
            }
    
            return base.ExecuteFunction<P2P_TransmissionLog>("InsertTransmissionLog", jobIdParameter, destinationPeerIdParameter, destinationContentIDParameter, docPathParameter, initiatedOnParameter, totalBytesParameter, bytesTransmittedParameter, completedOnParameter, statusParameter, remarksParameter, receiverFaxNumberParameter, senderFaxNumberParameter, noOfPagesParameter, errorCode, errorMessage);
        }
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        /// <param name="jobId">No Metadata Documentation available.</param>
        /// <param name="destinationPeerId">No Metadata Documentation available.</param>
        /// <param name="destinationContentID">No Metadata Documentation available.</param>
        /// <param name="docPath">No Metadata Documentation available.</param>
        /// <param name="initiatedOn">No Metadata Documentation available.</param>
        /// <param name="totalBytes">No Metadata Documentation available.</param>
        /// <param name="bytesTransmitted">No Metadata Documentation available.</param>
        /// <param name="completedOn">No Metadata Documentation available.</param>
        /// <param name="status">No Metadata Documentation available.</param>
        /// <param name="remarks">No Metadata Documentation available.</param>
        /// <param name="receiverFaxNumber">No Metadata Documentation available.</param>
        /// <param name="senderFaxNumber">No Metadata Documentation available.</param>
        /// <param name="noOfPages">No Metadata Documentation available.</param>
        /// <param name="errorCode">No Metadata Documentation available.</param>
        /// <param name="errorMessage">No Metadata Documentation available.</param>
        /// <param name="mergeOption">No Metadata Documentation available.</param>
        public ObjectResult<P2P_TransmissionLog> InsertTransmissionLog(string jobId, Nullable<int> destinationPeerId, Nullable<int> destinationContentID, string docPath, Nullable<global::System.DateTime> initiatedOn, Nullable<long> totalBytes, Nullable<long> bytesTransmitted, Nullable<global::System.DateTime> completedOn, string status, string remarks, string receiverFaxNumber, string senderFaxNumber, Nullable<int> noOfPages, ObjectParameter errorCode, ObjectParameter errorMessage, MergeOption mergeOption)
        {
            ObjectParameter jobIdParameter;
            if (jobId != null)
            {
                jobIdParameter = new ObjectParameter("jobId", jobId);
            }
            else
            {
                jobIdParameter = new ObjectParameter("jobId", typeof(string));
            }
    
            ObjectParameter destinationPeerIdParameter;
            if (destinationPeerId.HasValue)
            {
                destinationPeerIdParameter = new ObjectParameter("destinationPeerId", destinationPeerId);
            }
            else
            {
                destinationPeerIdParameter = new ObjectParameter("destinationPeerId", typeof(int));
            }
    
            ObjectParameter destinationContentIDParameter;
            if (destinationContentID.HasValue)
            {
                destinationContentIDParameter = new ObjectParameter("destinationContentID", destinationContentID);
            }
            else
            {
                destinationContentIDParameter = new ObjectParameter("destinationContentID", typeof(int));
            }
    
            ObjectParameter docPathParameter;
            if (docPath != null)
            {
                docPathParameter = new ObjectParameter("docPath", docPath);
            }
            else
            {
                docPathParameter = new ObjectParameter("docPath", typeof(string));
            }
    
            ObjectParameter initiatedOnParameter;
            if (initiatedOn.HasValue)
            {
                initiatedOnParameter = new ObjectParameter("initiatedOn", initiatedOn);
            }
            else
            {
                initiatedOnParameter = new ObjectParameter("initiatedOn", typeof(global::System.DateTime));
            }
    
            ObjectParameter totalBytesParameter;
            if (totalBytes.HasValue)
            {
                totalBytesParameter = new ObjectParameter("totalBytes", totalBytes);
            }
            else
            {
                totalBytesParameter = new ObjectParameter("totalBytes", typeof(long));
            }
    
            ObjectParameter bytesTransmittedParameter;
            if (bytesTransmitted.HasValue)
            {
                bytesTransmittedParameter = new ObjectParameter("bytesTransmitted", bytesTransmitted);
            }
            else
            {
                bytesTransmittedParameter = new ObjectParameter("bytesTransmitted", typeof(long));
            }
    
            ObjectParameter completedOnParameter;
            if (completedOn.HasValue)
            {
                completedOnParameter = new ObjectParameter("completedOn", completedOn);
            }
            else
            {
                completedOnParameter = new ObjectParameter("completedOn", typeof(global::System.DateTime));
            }
    
            ObjectParameter statusParameter;
            if (status != null)
            {
                statusParameter = new ObjectParameter("status", status);
            }
            else
            {
                statusParameter = new ObjectParameter("status", typeof(string));
            }
    
            ObjectParameter remarksParameter;
            if (remarks != null)
            {
                remarksParameter = new ObjectParameter("remarks", remarks);
            }
            else
            {
                remarksParameter = new ObjectParameter("remarks", typeof(string));
            }
    
            ObjectParameter receiverFaxNumberParameter;
            if (receiverFaxNumber != null)
            {
                receiverFaxNumberParameter = new ObjectParameter("receiverFaxNumber", receiverFaxNumber);
            }
            else
            {
                receiverFaxNumberParameter = new ObjectParameter("receiverFaxNumber", typeof(string));
            }
    
            ObjectParameter senderFaxNumberParameter;
            if (senderFaxNumber != null)
            {
                senderFaxNumberParameter = new ObjectParameter("SenderFaxNumber", senderFaxNumber);
            }
            else
            {
                senderFaxNumberParameter = new ObjectParameter("SenderFaxNumber", typeof(string));
            }
    
            ObjectParameter noOfPagesParameter;
            if (noOfPages.HasValue)
            {
                noOfPagesParameter = new ObjectParameter("NoOfPages", noOfPages);
            }
            else
            {
                noOfPagesParameter = new ObjectParameter("NoOfPages", typeof(int));
            }
    
            return base.ExecuteFunction<P2P_TransmissionLog>("InsertTransmissionLog", mergeOption, jobIdParameter, destinationPeerIdParameter, destinationContentIDParameter, docPathParameter, initiatedOnParameter, totalBytesParameter, bytesTransmittedParameter, completedOnParameter, statusParameter, remarksParameter, receiverFaxNumberParameter, senderFaxNumberParameter, noOfPagesParameter, errorCode, errorMessage);
        }
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        /// <param name="transactionId">No Metadata Documentation available.</param>
        /// <param name="jobId">No Metadata Documentation available.</param>
        /// <param name="destinationPeerId">No Metadata Documentation available.</param>
        /// <param name="destinationContentID">No Metadata Documentation available.</param>
        /// <param name="docPath">No Metadata Documentation available.</param>
        /// <param name="initiatedOn">No Metadata Documentation available.</param>
        /// <param name="totalBytes">No Metadata Documentation available.</param>
        /// <param name="bytesTransmitted">No Metadata Documentation available.</param>
        /// <param name="completedOn">No Metadata Documentation available.</param>
        /// <param name="status">No Metadata Documentation available.</param>
        /// <param name="remarks">No Metadata Documentation available.</param>
        /// <param name="receiverFaxNumber">No Metadata Documentation available.</param>
        /// <param name="senderFaxNumber">No Metadata Documentation available.</param>
        /// <param name="noOfPages">No Metadata Documentation available.</param>
        /// <param name="errorCode">No Metadata Documentation available.</param>
        /// <param name="errorMessage">No Metadata Documentation available.</param>
        public ObjectResult<P2P_TransmissionLog> UpdateTransmissionLog(Nullable<int> transactionId, string jobId, Nullable<int> destinationPeerId, Nullable<int> destinationContentID, string docPath, Nullable<global::System.DateTime> initiatedOn, Nullable<long> totalBytes, Nullable<long> bytesTransmitted, Nullable<global::System.DateTime> completedOn, string status, string remarks, string receiverFaxNumber, string senderFaxNumber, Nullable<int> noOfPages, ObjectParameter errorCode, ObjectParameter errorMessage)
        {
            ObjectParameter transactionIdParameter;
            if (transactionId.HasValue)
            {
                transactionIdParameter = new ObjectParameter("transactionId", transactionId);
            }
            else
            {
                transactionIdParameter = new ObjectParameter("transactionId", typeof(int));
            }
    
            ObjectParameter jobIdParameter;
            if (jobId != null)
            {
                jobIdParameter = new ObjectParameter("jobId", jobId);
            }
            else
            {
                jobIdParameter = new ObjectParameter("jobId", typeof(string));
            }
    
            ObjectParameter destinationPeerIdParameter;
            if (destinationPeerId.HasValue)
            {
                destinationPeerIdParameter = new ObjectParameter("destinationPeerId", destinationPeerId);
            }
            else
            {
                destinationPeerIdParameter = new ObjectParameter("destinationPeerId", typeof(int));
            }
    
            ObjectParameter destinationContentIDParameter;
            if (destinationContentID.HasValue)
            {
                destinationContentIDParameter = new ObjectParameter("destinationContentID", destinationContentID);
            }
            else
            {
                destinationContentIDParameter = new ObjectParameter("destinationContentID", typeof(int));
            }
    
            ObjectParameter docPathParameter;
            if (docPath != null)
            {
                docPathParameter = new ObjectParameter("docPath", docPath);
            }
            else
            {
                docPathParameter = new ObjectParameter("docPath", typeof(string));
            }
    
            ObjectParameter initiatedOnParameter;
            if (initiatedOn.HasValue)
            {
                initiatedOnParameter = new ObjectParameter("initiatedOn", initiatedOn);
            }
            else
            {
                initiatedOnParameter = new ObjectParameter("initiatedOn", typeof(global::System.DateTime));
            }
    
            ObjectParameter totalBytesParameter;
            if (totalBytes.HasValue)
            {
                totalBytesParameter = new ObjectParameter("totalBytes", totalBytes);
            }
            else
            {
                totalBytesParameter = new ObjectParameter("totalBytes", typeof(long));
            }
    
            ObjectParameter bytesTransmittedParameter;
            if (bytesTransmitted.HasValue)
            {
                bytesTransmittedParameter = new ObjectParameter("bytesTransmitted", bytesTransmitted);
            }
            else
            {
                bytesTransmittedParameter = new ObjectParameter("bytesTransmitted", typeof(long));
            }
    
            ObjectParameter completedOnParameter;
            if (completedOn.HasValue)
            {
                completedOnParameter = new ObjectParameter("completedOn", completedOn);
            }
            else
            {
                completedOnParameter = new ObjectParameter("completedOn", typeof(global::System.DateTime));
            }
    
            ObjectParameter statusParameter;
            if (status != null)
            {
                statusParameter = new ObjectParameter("status", status);
            }
            else
            {
                statusParameter = new ObjectParameter("status", typeof(string));
            }
    
            ObjectParameter remarksParameter;
            if (remarks != null)
            {
                remarksParameter = new ObjectParameter("remarks", remarks);
            }
            else
            {
                remarksParameter = new ObjectParameter("remarks", typeof(string));
            }
    
            ObjectParameter receiverFaxNumberParameter;
            if (receiverFaxNumber != null)
            {
                receiverFaxNumberParameter = new ObjectParameter("receiverFaxNumber", receiverFaxNumber);
            }
            else
            {
                receiverFaxNumberParameter = new ObjectParameter("receiverFaxNumber", typeof(string));
            }
    
            ObjectParameter senderFaxNumberParameter;
            if (senderFaxNumber != null)
            {
                senderFaxNumberParameter = new ObjectParameter("SenderFaxNumber", senderFaxNumber);
            }
            else
            {
                senderFaxNumberParameter = new ObjectParameter("SenderFaxNumber", typeof(string));
            }
    
            ObjectParameter noOfPagesParameter;
            if (noOfPages.HasValue)
            {
                noOfPagesParameter = new ObjectParameter("NoOfPages", noOfPages);
            }
            else
            {
                noOfPagesParameter = new ObjectParameter("NoOfPages", typeof(int));
            }
    
            return base.ExecuteFunction<P2P_TransmissionLog>("UpdateTransmissionLog", transactionIdParameter, jobIdParameter, destinationPeerIdParameter, destinationContentIDParameter, docPathParameter, initiatedOnParameter, totalBytesParameter, bytesTransmittedParameter, completedOnParameter, statusParameter, remarksParameter, receiverFaxNumberParameter, senderFaxNumberParameter, noOfPagesParameter, errorCode, errorMessage);
        }
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        /// <param name="transactionId">No Metadata Documentation available.</param>
        /// <param name="jobId">No Metadata Documentation available.</param>
        /// <param name="destinationPeerId">No Metadata Documentation available.</param>
        /// <param name="destinationContentID">No Metadata Documentation available.</param>
        /// <param name="docPath">No Metadata Documentation available.</param>
        /// <param name="initiatedOn">No Metadata Documentation available.</param>
        /// <param name="totalBytes">No Metadata Documentation available.</param>
        /// <param name="bytesTransmitted">No Metadata Documentation available.</param>
        /// <param name="completedOn">No Metadata Documentation available.</param>
        /// <param name="status">No Metadata Documentation available.</param>
        /// <param name="remarks">No Metadata Documentation available.</param>
        /// <param name="receiverFaxNumber">No Metadata Documentation available.</param>
        /// <param name="senderFaxNumber">No Metadata Documentation available.</param>
        /// <param name="noOfPages">No Metadata Documentation available.</param>
        /// <param name="errorCode">No Metadata Documentation available.</param>
        /// <param name="errorMessage">No Metadata Documentation available.</param>
        /// <param name="mergeOption">No Metadata Documentation available.</param>
        public ObjectResult<P2P_TransmissionLog> UpdateTransmissionLog(Nullable<int> transactionId, string jobId, Nullable<int> destinationPeerId, Nullable<int> destinationContentID, string docPath, Nullable<global::System.DateTime> initiatedOn, Nullable<long> totalBytes, Nullable<long> bytesTransmitted, Nullable<global::System.DateTime> completedOn, string status, string remarks, string receiverFaxNumber, string senderFaxNumber, Nullable<int> noOfPages, ObjectParameter errorCode, ObjectParameter errorMessage, MergeOption mergeOption)
        {
            ObjectParameter transactionIdParameter;
            if (transactionId.HasValue)
            {
                transactionIdParameter = new ObjectParameter("transactionId", transactionId);
            }
            else
            {
                transactionIdParameter = new ObjectParameter("transactionId", typeof(int));
            }
    
            ObjectParameter jobIdParameter;
            if (jobId != null)
            {
                jobIdParameter = new ObjectParameter("jobId", jobId);
            }
            else
            {
                jobIdParameter = new ObjectParameter("jobId", typeof(string));
            }
    
            ObjectParameter destinationPeerIdParameter;
            if (destinationPeerId.HasValue)
            {
                destinationPeerIdParameter = new ObjectParameter("destinationPeerId", destinationPeerId);
            }
            else
            {
                destinationPeerIdParameter = new ObjectParameter("destinationPeerId", typeof(int));
            }
    
            ObjectParameter destinationContentIDParameter;
            if (destinationContentID.HasValue)
            {
                destinationContentIDParameter = new ObjectParameter("destinationContentID", destinationContentID);
            }
            else
            {
                destinationContentIDParameter = new ObjectParameter("destinationContentID", typeof(int));
            }
    
            ObjectParameter docPathParameter;
            if (docPath != null)
            {
                docPathParameter = new ObjectParameter("docPath", docPath);
            }
            else
            {
                docPathParameter = new ObjectParameter("docPath", typeof(string));
            }
    
            ObjectParameter initiatedOnParameter;
            if (initiatedOn.HasValue)
            {
                initiatedOnParameter = new ObjectParameter("initiatedOn", initiatedOn);
            }
            else
            {
                initiatedOnParameter = new ObjectParameter("initiatedOn", typeof(global::System.DateTime));
            }
    
            ObjectParameter totalBytesParameter;
            if (totalBytes.HasValue)
            {
                totalBytesParameter = new ObjectParameter("totalBytes", totalBytes);
            }
            else
            {
                totalBytesParameter = new ObjectParameter("totalBytes", typeof(long));
            }
    
            ObjectParameter bytesTransmittedParameter;
            if (bytesTransmitted.HasValue)
            {
                bytesTransmittedParameter = new ObjectParameter("bytesTransmitted", bytesTransmitted);
            }
            else
            {
                bytesTransmittedParameter = new ObjectParameter("bytesTransmitted", typeof(long));
            }
    
            ObjectParameter completedOnParameter;
            if (completedOn.HasValue)
            {
                completedOnParameter = new ObjectParameter("completedOn", completedOn);
            }
            else
            {
                completedOnParameter = new ObjectParameter("completedOn", typeof(global::System.DateTime));
            }
    
            ObjectParameter statusParameter;
            if (status != null)
            {
                statusParameter = new ObjectParameter("status", status);
            }
            else
            {
                statusParameter = new ObjectParameter("status", typeof(string));
            }
    
            ObjectParameter remarksParameter;
            if (remarks != null)
            {
                remarksParameter = new ObjectParameter("remarks", remarks);
            }
            else
            {
                remarksParameter = new ObjectParameter("remarks", typeof(string));
            }
    
            ObjectParameter receiverFaxNumberParameter;
            if (receiverFaxNumber != null)
            {
                receiverFaxNumberParameter = new ObjectParameter("receiverFaxNumber", receiverFaxNumber);
            }
            else
            {
                receiverFaxNumberParameter = new ObjectParameter("receiverFaxNumber", typeof(string));
            }
    
            ObjectParameter senderFaxNumberParameter;
            if (senderFaxNumber != null)
            {
                senderFaxNumberParameter = new ObjectParameter("SenderFaxNumber", senderFaxNumber);
            }
            else
            {
                senderFaxNumberParameter = new ObjectParameter("SenderFaxNumber", typeof(string));
            }
    
            ObjectParameter noOfPagesParameter;
            if (noOfPages.HasValue)
            {
                noOfPagesParameter = new ObjectParameter("NoOfPages", noOfPages);
            }
            else
            {
                noOfPagesParameter = new ObjectParameter("NoOfPages", typeof(int));
            }
    
            return base.ExecuteFunction<P2P_TransmissionLog>("UpdateTransmissionLog", mergeOption, transactionIdParameter, jobIdParameter, destinationPeerIdParameter, destinationContentIDParameter, docPathParameter, initiatedOnParameter, totalBytesParameter, bytesTransmittedParameter, completedOnParameter, statusParameter, remarksParameter, receiverFaxNumberParameter, senderFaxNumberParameter, noOfPagesParameter, errorCode, errorMessage);
        }
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        /// <param name="userid">No Metadata Documentation available.</param>
        /// <param name="applicationname">No Metadata Documentation available.</param>
        public int SetContextInfo(string userid, string applicationname)
        {
            ObjectParameter useridParameter;
            if (userid != null)
            {
                useridParameter = new ObjectParameter("userid", userid);
            }
            else
            {
                useridParameter = new ObjectParameter("userid", typeof(string));
            }
    
            ObjectParameter applicationnameParameter;
            if (applicationname != null)
            {
                applicationnameParameter = new ObjectParameter("applicationname", applicationname);
            }
            else
            {
                applicationnameParameter = new ObjectParameter("applicationname", typeof(string));
            }
    
            return base.ExecuteFunction("SetContextInfo", useridParameter, applicationnameParameter);
        }
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        /// <param name="faxNumbers">No Metadata Documentation available.</param>
        /// <param name="action">No Metadata Documentation available.</param>
        /// <param name="errorCode">No Metadata Documentation available.</param>
        /// <param name="errorMessage">No Metadata Documentation available.</param>
        public int SyncReceivers(string faxNumbers, Nullable<int> action, ObjectParameter errorCode, ObjectParameter errorMessage)
        {
            ObjectParameter faxNumbersParameter;
            if (faxNumbers != null)
            {
                faxNumbersParameter = new ObjectParameter("FaxNumbers", faxNumbers);
            }
            else
            {
                faxNumbersParameter = new ObjectParameter("FaxNumbers", typeof(string));
            }
    
            ObjectParameter actionParameter;
            if (action.HasValue)
            {
                actionParameter = new ObjectParameter("Action", action);
            }
            else
            {
                actionParameter = new ObjectParameter("Action", typeof(int));
            }
    
            return base.ExecuteFunction("SyncReceivers", faxNumbersParameter, actionParameter, errorCode, errorMessage);
        }
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        /// <param name="receiverFaxNumber">No Metadata Documentation available.</param>
        /// <param name="failureTransCount">No Metadata Documentation available.</param>
        /// <param name="errorCode">No Metadata Documentation available.</param>
        /// <param name="errorMessage">No Metadata Documentation available.</param>
        public int UpdateFailedTransactionForReceiverFaxNumber(string receiverFaxNumber, ObjectParameter failureTransCount, ObjectParameter errorCode, ObjectParameter errorMessage)
        {
            ObjectParameter receiverFaxNumberParameter;
            if (receiverFaxNumber != null)
            {
                receiverFaxNumberParameter = new ObjectParameter("receiverFaxNumber", receiverFaxNumber);
            }
            else
            {
                receiverFaxNumberParameter = new ObjectParameter("receiverFaxNumber", typeof(string));
            }
    
            return base.ExecuteFunction("UpdateFailedTransactionForReceiverFaxNumber", receiverFaxNumberParameter, failureTransCount, errorCode, errorMessage);
        }
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        /// <param name="welleTecServerName">No Metadata Documentation available.</param>
        public ObjectResult<P2P_Configurations> GetP2PConfigurations(string welleTecServerName)
        {
            ObjectParameter welleTecServerNameParameter;
            if (welleTecServerName != null)
            {
                welleTecServerNameParameter = new ObjectParameter("WelleTecServerName", welleTecServerName);
            }
            else
            {
                welleTecServerNameParameter = new ObjectParameter("WelleTecServerName", typeof(string));
            }
    
            return base.ExecuteFunction<P2P_Configurations>("GetP2PConfigurations", welleTecServerNameParameter);
        }
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        /// <param name="welleTecServerName">No Metadata Documentation available.</param>
        /// <param name="mergeOption">No Metadata Documentation available.</param>
        public ObjectResult<P2P_Configurations> GetP2PConfigurations(string welleTecServerName, MergeOption mergeOption)
        {
            ObjectParameter welleTecServerNameParameter;
            if (welleTecServerName != null)
            {
                welleTecServerNameParameter = new ObjectParameter("WelleTecServerName", welleTecServerName);
            }
            else
            {
                welleTecServerNameParameter = new ObjectParameter("WelleTecServerName", typeof(string));
            }
    
            return base.ExecuteFunction<P2P_Configurations>("GetP2PConfigurations", mergeOption, welleTecServerNameParameter);
        }
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        /// <param name="transactionId">No Metadata Documentation available.</param>
        /// <param name="status">No Metadata Documentation available.</param>
        /// <param name="remarks">No Metadata Documentation available.</param>
        /// <param name="receiverFaxNumber">No Metadata Documentation available.</param>
        /// <param name="errorCode">No Metadata Documentation available.</param>
        /// <param name="errorMessage">No Metadata Documentation available.</param>
        public int UpdateReceptionStatus(Nullable<int> transactionId, string status, string remarks, string receiverFaxNumber, ObjectParameter errorCode, ObjectParameter errorMessage)
        {
            ObjectParameter transactionIdParameter;
            if (transactionId.HasValue)
            {
                transactionIdParameter = new ObjectParameter("transactionId", transactionId);
            }
            else
            {
                transactionIdParameter = new ObjectParameter("transactionId", typeof(int));
            }
    
            ObjectParameter statusParameter;
            if (status != null)
            {
                statusParameter = new ObjectParameter("status", status);
            }
            else
            {
                statusParameter = new ObjectParameter("status", typeof(string));
            }
    
            ObjectParameter remarksParameter;
            if (remarks != null)
            {
                remarksParameter = new ObjectParameter("remarks", remarks);
            }
            else
            {
                remarksParameter = new ObjectParameter("remarks", typeof(string));
            }
    
            ObjectParameter receiverFaxNumberParameter;
            if (receiverFaxNumber != null)
            {
                receiverFaxNumberParameter = new ObjectParameter("receiverFaxNumber", receiverFaxNumber);
            }
            else
            {
                receiverFaxNumberParameter = new ObjectParameter("receiverFaxNumber", typeof(string));
            }
    
            return base.ExecuteFunction("UpdateReceptionStatus", transactionIdParameter, statusParameter, remarksParameter, receiverFaxNumberParameter, errorCode, errorMessage);
        }
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        /// <param name="welleTecServerName">No Metadata Documentation available.</param>
        /// <param name="countryCode">No Metadata Documentation available.</param>
        /// <param name="areaCode">No Metadata Documentation available.</param>
        /// <param name="registrarUri">No Metadata Documentation available.</param>
        /// <param name="failedTransDelayConfig">No Metadata Documentation available.</param>
        /// <param name="simulationFaxPrefix">No Metadata Documentation available.</param>
        /// <param name="rICIdentity">No Metadata Documentation available.</param>
        /// <param name="webUtilityUrl">No Metadata Documentation available.</param>
        /// <param name="errorCode">No Metadata Documentation available.</param>
        /// <param name="errorMessage">No Metadata Documentation available.</param>
        public int SaveP2PConfiguration(string welleTecServerName, string countryCode, string areaCode, string registrarUri, string failedTransDelayConfig, string simulationFaxPrefix, string rICIdentity, string webUtilityUrl, ObjectParameter errorCode, ObjectParameter errorMessage)
        {
            ObjectParameter welleTecServerNameParameter;
            if (welleTecServerName != null)
            {
                welleTecServerNameParameter = new ObjectParameter("WelleTecServerName", welleTecServerName);
            }
            else
            {
                welleTecServerNameParameter = new ObjectParameter("WelleTecServerName", typeof(string));
            }
    
            ObjectParameter countryCodeParameter;
            if (countryCode != null)
            {
                countryCodeParameter = new ObjectParameter("CountryCode", countryCode);
            }
            else
            {
                countryCodeParameter = new ObjectParameter("CountryCode", typeof(string));
            }
    
            ObjectParameter areaCodeParameter;
            if (areaCode != null)
            {
                areaCodeParameter = new ObjectParameter("AreaCode", areaCode);
            }
            else
            {
                areaCodeParameter = new ObjectParameter("AreaCode", typeof(string));
            }
    
            ObjectParameter registrarUriParameter;
            if (registrarUri != null)
            {
                registrarUriParameter = new ObjectParameter("RegistrarUri", registrarUri);
            }
            else
            {
                registrarUriParameter = new ObjectParameter("RegistrarUri", typeof(string));
            }
    
            ObjectParameter failedTransDelayConfigParameter;
            if (failedTransDelayConfig != null)
            {
                failedTransDelayConfigParameter = new ObjectParameter("FailedTransDelayConfig", failedTransDelayConfig);
            }
            else
            {
                failedTransDelayConfigParameter = new ObjectParameter("FailedTransDelayConfig", typeof(string));
            }
    
            ObjectParameter simulationFaxPrefixParameter;
            if (simulationFaxPrefix != null)
            {
                simulationFaxPrefixParameter = new ObjectParameter("SimulationFaxPrefix", simulationFaxPrefix);
            }
            else
            {
                simulationFaxPrefixParameter = new ObjectParameter("SimulationFaxPrefix", typeof(string));
            }
    
            ObjectParameter rICIdentityParameter;
            if (rICIdentity != null)
            {
                rICIdentityParameter = new ObjectParameter("RICIdentity", rICIdentity);
            }
            else
            {
                rICIdentityParameter = new ObjectParameter("RICIdentity", typeof(string));
            }
    
            ObjectParameter webUtilityUrlParameter;
            if (webUtilityUrl != null)
            {
                webUtilityUrlParameter = new ObjectParameter("WebUtilityUrl", webUtilityUrl);
            }
            else
            {
                webUtilityUrlParameter = new ObjectParameter("WebUtilityUrl", typeof(string));
            }
    
            return base.ExecuteFunction("SaveP2PConfiguration", welleTecServerNameParameter, countryCodeParameter, areaCodeParameter, registrarUriParameter, failedTransDelayConfigParameter, simulationFaxPrefixParameter, rICIdentityParameter, webUtilityUrlParameter, errorCode, errorMessage);
        }

        #endregion
    }

    #endregion
    
}
