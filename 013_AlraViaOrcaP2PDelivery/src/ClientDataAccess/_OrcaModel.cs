#pragma warning disable 1591

namespace AlraVia.Orca.P2PDelivery.ClientDataAccess
{
    /// <summary>
    /// No Metadata Documentation available.
    /// </summary>
    [global::System.Runtime.Serialization.DataContractAttribute(IsReference=true)]
    [global::System.Serializable()]
    [global::System.Data.Objects.DataClasses.EdmEntityTypeAttribute(NamespaceName="OrcaModel", Name="P2P_Configurations")]
    public partial class P2P_Configurations : global::System.Data.Objects.DataClasses.EntityObject
    {
        /// <summary>
        /// Create a new P2P_Configurations object.
        /// </summary>
        /// <param name="countryCode">Initial value of the CountryCode property.</param>
        /// <param name="areaCode">Initial value of the AreaCode property.</param>
        /// <param name="registrarUri">Initial value of the RegistrarUri property.</param>
        /// <param name="serverGuid">Initial value of the ServerGuid property.</param>
        public static P2P_Configurations CreateP2P_Configurations(global::System.String countryCode, global::System.String areaCode, global::System.String registrarUri, global::System.String serverGuid)
        {
            // Builds the object with its parameterless constructor and sends each argument through
            // the public setter, so each value gets that setter's null handling. A null
            // registrarUri or areaCode throws before the object is returned.
            // FailedTransDelayConfig, SimulationFaxPrefix, RICIdentity and WebUtilityUrl are not
            // set here and stay null.
            P2P_Configurations p2P_Configurations = new P2P_Configurations();
            // On a fresh object _CountryCode is null, so a null countryCode makes the key setter's
            // inequality test false. SetValidValue is then skipped, and null passes without an
            // error.
            p2P_Configurations.CountryCode = countryCode;
            p2P_Configurations.AreaCode = areaCode;
            p2P_Configurations.RegistrarUri = registrarUri;
            // Same as CountryCode: a null serverGuid leaves _ServerGuid null and nothing is
            // thrown, because the setter's guard sees no change.
            p2P_Configurations.ServerGuid = serverGuid;
            return p2P_Configurations;
        }
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        [global::System.Data.Objects.DataClasses.EdmScalarPropertyAttribute(EntityKeyProperty=true, IsNullable=false)]
        public global::System.String CountryCode
        {
            // Returns the backing field as it is; no loading or conversion happens on read.
            get
            {
                return _CountryCode;
            }
            set
            {
                // CountryCode is part of the entity key, and the change tracker does not allow key
                // members of an attached entity to change. This guard makes assigning the current
                // value a no-op, so no notification is raised for it.
                if (_CountryCode != value)
                {
                    this.ReportPropertyChanging("CountryCode");
                    // With false as the second argument, SetValidValue rejects null by throwing
                    // instead of storing it. This matches IsNullable=false in the attribute.
                    this._CountryCode = global::System.Data.Objects.DataClasses.StructuralObject.SetValidValue(value, false);
                    this.ReportPropertyChanged("CountryCode");
                }
            }
        }
        /// <summary>
        /// Backing field for CountryCode; together with _ServerGuid it forms the composite key. Two
        /// rows with the same country code but different server guids are therefore distinct
        /// entities.
        /// </summary>
        private global::System.String _CountryCode;
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        [global::System.Data.Objects.DataClasses.EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        public global::System.String AreaCode
        {
            // Plain read of _AreaCode; it is null until the factory or a caller sets it.
            get
            {
                return _AreaCode;
            }
            set
            {
                // AreaCode is not a key and has no equality guard. Assigning the same value still
                // raises both notifications, unlike the two key properties.
                this.ReportPropertyChanging("AreaCode");
                // A null value throws here because the column is non-nullable. An empty string is
                // accepted, since only null is checked.
                this._AreaCode = global::System.Data.Objects.DataClasses.StructuralObject.SetValidValue(value, false);
                this.ReportPropertyChanged("AreaCode");
            }
        }
        /// <summary>
        /// Backing field for the required AreaCode value.
        /// </summary>
        private global::System.String _AreaCode;
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        [global::System.Data.Objects.DataClasses.EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        public global::System.String RegistrarUri
        {
            // Returns _RegistrarUri without parsing it as a URI.
            get
            {
                return _RegistrarUri;
            }
            set
            {
                // Required like AreaCode, with the same changing-then-changed order around the
                // store. Reversing the calls would report the change before the tracker had
                // recorded the original value.
                this.ReportPropertyChanging("RegistrarUri");
                // Only null is checked; a string that is not a well-formed URI is stored without
                // complaint.
                this._RegistrarUri = global::System.Data.Objects.DataClasses.StructuralObject.SetValidValue(value, false);
                this.ReportPropertyChanged("RegistrarUri");
            }
        }
        private global::System.String _RegistrarUri;
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        [global::System.Data.Objects.DataClasses.EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=true)]
        public global::System.String FailedTransDelayConfig
        {
            get
            {
                return _FailedTransDelayConfig;
            }
            // Optional column; the factory never sets it.
            set
            {
                this.ReportPropertyChanging("FailedTransDelayConfig");
                // Passing true to SetValidValue allows null, so clearing this property stores null
                // instead of throwing. The text is kept as it is and is not interpreted in this
                // class.
                this._FailedTransDelayConfig = global::System.Data.Objects.DataClasses.StructuralObject.SetValidValue(value, true);
                this.ReportPropertyChanged("FailedTransDelayConfig");
            }
        }
        /// <summary>
        /// Backing field; null means no value has been assigned.
        /// </summary>
        private global::System.String _FailedTransDelayConfig;
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        [global::System.Data.Objects.DataClasses.EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=true)]
        public global::System.String SimulationFaxPrefix
        {
            get
            {
                return _SimulationFaxPrefix;
            }
            set
            {
                this.ReportPropertyChanging("SimulationFaxPrefix");
                // Nullable, like the other optional strings, so null and empty string are both
                // accepted and stored as given.
                this._SimulationFaxPrefix = global::System.Data.Objects.DataClasses.StructuralObject.SetValidValue(value, true);
                this.ReportPropertyChanged("SimulationFaxPrefix");
            }
        }
        private global::System.String _SimulationFaxPrefix;
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        [global::System.Data.Objects.DataClasses.EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=true)]
        public global::System.String RICIdentity
        {
            get
            {
                return _RICIdentity;
            }
            set
            {
                this.ReportPropertyChanging("RICIdentity");
                // Optional value; true lets it be cleared to null.
                this._RICIdentity = global::System.Data.Objects.DataClasses.StructuralObject.SetValidValue(value, true);
                this.ReportPropertyChanged("RICIdentity");
            }
        }
        private global::System.String _RICIdentity;
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        [global::System.Data.Objects.DataClasses.EdmScalarPropertyAttribute(EntityKeyProperty=true, IsNullable=false)]
        public global::System.String ServerGuid
        {
            // Returns the second half of the composite key.
            get
            {
                return _ServerGuid;
            }
            set
            {
                // Same key guard as CountryCode. Setting the current value does nothing, and any
                // real change raises notifications that the tracker rejects on an attached entity.
                if (_ServerGuid != value)
                {
                    this.ReportPropertyChanging("ServerGuid");
                    // The property is a string, not a Guid, so the only check is the null test
                    // from the false argument. Any text is stored, whatever its format.
                    this._ServerGuid = global::System.Data.Objects.DataClasses.StructuralObject.SetValidValue(value, false);
                    this.ReportPropertyChanged("ServerGuid");
                }
            }
        }
        /// <summary>
        /// Backing field for ServerGuid, part of the entity key.
        /// </summary>
        private global::System.String _ServerGuid;
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        [global::System.Data.Objects.DataClasses.EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=true)]
        public global::System.String WebUtilityUrl
        {
            get
            {
                return _WebUtilityUrl;
            }
            set
            {
                // Optional string; it is not checked as a URL before storing.
                this.ReportPropertyChanging("WebUtilityUrl");
                this._WebUtilityUrl = global::System.Data.Objects.DataClasses.StructuralObject.SetValidValue(value, true);
                this.ReportPropertyChanged("WebUtilityUrl");
            }
        }
        /// <summary>
        /// Backing field for WebUtilityUrl; null until set.
        /// </summary>
        private global::System.String _WebUtilityUrl;
    }
    
    /// <summary>
    /// No Metadata Documentation available.
    /// </summary>
    [global::System.Runtime.Serialization.DataContractAttribute(IsReference=true)]
    [global::System.Serializable()]
    [global::System.Data.Objects.DataClasses.EdmEntityTypeAttribute(NamespaceName="OrcaModel", Name="P2P_ReceptionLog")]
    public partial class P2P_ReceptionLog : global::System.Data.Objects.DataClasses.EntityObject
    {
        /// <summary>
        /// Create a new P2P_ReceptionLog object.
        /// </summary>
        /// <param name="transactionID">Initial value of the TransactionID property.</param>
        /// <param name="jobID">Initial value of the JobID property.</param>
        /// <param name="originatingContentID">Initial value of the OriginatingContentID property.</param>
        /// <param name="initiatedOn">Initial value of the InitiatedOn property.</param>
        /// <param name="totalBytesExpected">Initial value of the TotalBytesExpected property.</param>
        /// <param name="bytesReceived">Initial value of the BytesReceived property.</param>
        /// <param name="status">Initial value of the Status property.</param>
        public static P2P_ReceptionLog CreateP2P_ReceptionLog(global::System.Int32 transactionID, global::System.String jobID, global::System.Int32 originatingContentID, global::System.DateTime initiatedOn, global::System.Int64 totalBytesExpected, global::System.Int64 bytesReceived, global::System.String status)
        {
            // Fills the seven non-nullable properties in argument order. For example,
            // CreateP2P_ReceptionLog(5, "J1", 7, start, 1000, 0, s) yields TransactionID 5 and
            // BytesReceived 0, while CompletedOn, DocPath, NoOfPages and the other optional
            // members stay null. A null jobID or status throws at its setter.
            P2P_ReceptionLog p2P_ReceptionLog = new P2P_ReceptionLog();
            // A new object already holds 0 in _TransactionID, so passing 0 skips the guarded
            // block. No notification is raised, but the stored value is still 0.
            p2P_ReceptionLog.TransactionID = transactionID;
            p2P_ReceptionLog.JobID = jobID;
            p2P_ReceptionLog.OriginatingContentID = originatingContentID;
            p2P_ReceptionLog.InitiatedOn = initiatedOn;
            p2P_ReceptionLog.TotalBytesExpected = totalBytesExpected;
            p2P_ReceptionLog.BytesReceived = bytesReceived;
            p2P_ReceptionLog.Status = status;
            return p2P_ReceptionLog;
        }
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        [global::System.Data.Objects.DataClasses.EdmScalarPropertyAttribute(EntityKeyProperty=true, IsNullable=false)]
        public global::System.Int32 TransactionID
        {
            get
            {
                // Returns the key value; 0 both before assignment and after an explicit 0.
                return _TransactionID;
            }
            set
            {
                // TransactionID is the sole key of this entity, so this guard stops a same-value
                // assignment from being reported as a key change.
                if (_TransactionID != value)
                {
                    this.ReportPropertyChanging("TransactionID");
                    // The Int32 overload of SetValidValue has no null check and no range check, so
                    // negative values are stored as given.
                    this._TransactionID = global::System.Data.Objects.DataClasses.StructuralObject.SetValidValue(value);
                    this.ReportPropertyChanged("TransactionID");
                }
            }
        }
        private global::System.Int32 _TransactionID;
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        [global::System.Data.Objects.DataClasses.EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        public global::System.String JobID
        {
            get
            {
                return _JobID;
            }
            set
            {
                this.ReportPropertyChanging("JobID");
                // JobID is required: null throws here. No uniqueness check is made, so two
                // reception rows may share a JobID if their TransactionIDs differ.
                this._JobID = global::System.Data.Objects.DataClasses.StructuralObject.SetValidValue(value, false);
                this.ReportPropertyChanged("JobID");
            }
        }
        /// <summary>
        /// Backing field for the required JobID.
        /// </summary>
        private global::System.String _JobID;
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        [global::System.Data.Objects.DataClasses.EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        public global::System.Int32 OriginatingContentID
        {
            get
            {
                return _OriginatingContentID;
            }
            set
            {
                this.ReportPropertyChanging("OriginatingContentID");
                // Required integer, so it always holds a value; the default is 0 if never set
                // outside the factory.
                this._OriginatingContentID = global::System.Data.Objects.DataClasses.StructuralObject.SetValidValue(value);
                this.ReportPropertyChanged("OriginatingContentID");
            }
        }
        private global::System.Int32 _OriginatingContentID;
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        [global::System.Data.Objects.DataClasses.EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        public global::System.DateTime InitiatedOn
        {
            get
            {
                return _InitiatedOn;
            }
            set
            {
                this.ReportPropertyChanging("InitiatedOn");
                // Stored as given; no time zone or DateTimeKind adjustment happens in this setter.
                this._InitiatedOn = global::System.Data.Objects.DataClasses.StructuralObject.SetValidValue(value);
                this.ReportPropertyChanged("InitiatedOn");
            }
        }
        /// <summary>
        /// Backing field; DateTime.MinValue until assigned.
        /// </summary>
        private global::System.DateTime _InitiatedOn;
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        [global::System.Data.Objects.DataClasses.EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        public global::System.Int64 TotalBytesExpected
        {
            get
            {
                return _TotalBytesExpected;
            }
            set
            {
                this.ReportPropertyChanging("TotalBytesExpected");
                // A 64-bit count, so sizes beyond Int32.MaxValue bytes fit. Nothing here compares
                // it with BytesReceived.
                this._TotalBytesExpected = global::System.Data.Objects.DataClasses.StructuralObject.SetValidValue(value);
                this.ReportPropertyChanged("TotalBytesExpected");
            }
        }
        private global::System.Int64 _TotalBytesExpected;
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        [global::System.Data.Objects.DataClasses.EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        public global::System.Int64 BytesReceived
        {
            get
            {
                return _BytesReceived;
            }
            set
            {
                this.ReportPropertyChanging("BytesReceived");
                // No bound against TotalBytesExpected is applied. With TotalBytesExpected 1000, a
                // BytesReceived of 1200 is still stored.
                this._BytesReceived = global::System.Data.Objects.DataClasses.StructuralObject.SetValidValue(value);
                this.ReportPropertyChanged("BytesReceived");
            }
        }
        /// <summary>
        /// Backing field; starts at 0 on a new object.
        /// </summary>
        private global::System.Int64 _BytesReceived;
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        [global::System.Data.Objects.DataClasses.EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=true)]
        public global::System.Nullable<global::System.DateTime> CompletedOn
        {
            get
            {
                // Returns null until a completion time is assigned; the factory never sets it.
                return _CompletedOn;
            }
            set
            {
                this.ReportPropertyChanging("CompletedOn");
                // The Nullable<DateTime> overload accepts null, so the time can be cleared again
                // after it has been set.
                this._CompletedOn = global::System.Data.Objects.DataClasses.StructuralObject.SetValidValue(value);
                this.ReportPropertyChanged("CompletedOn");
            }
        }
        private global::System.Nullable<global::System.DateTime> _CompletedOn;
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        [global::System.Data.Objects.DataClasses.EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=true)]
        public global::System.String DocPath
        {
            get
            {
                return _DocPath;
            }
            set
            {
                this.ReportPropertyChanging("DocPath");
                // Optional here, with true allowing null. In the transmission log DocPath is
                // required instead.
                this._DocPath = global::System.Data.Objects.DataClasses.StructuralObject.SetValidValue(value, true);
                this.ReportPropertyChanged("DocPath");
            }
        }
        private global::System.String _DocPath;
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        [global::System.Data.Objects.DataClasses.EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        public global::System.String Status
        {
            get
            {
                return _Status;
            }
            set
            {
                this.ReportPropertyChanging("Status");
                // Required text; null throws. The value is free-form, and no set of allowed
                // statuses is checked in this class.
                this._Status = global::System.Data.Objects.DataClasses.StructuralObject.SetValidValue(value, false);
                this.ReportPropertyChanged("Status");
            }
        }
        /// <summary>
        /// Backing field for Status.
        /// </summary>
        private global::System.String _Status;
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        [global::System.Data.Objects.DataClasses.EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=true)]
        public global::System.String SenderFaxNumber
        {
            get
            {
                return _SenderFaxNumber;
            }
            set
            {
                this.ReportPropertyChanging("SenderFaxNumber");
                // Optional and free-form; digits and formatting are not checked.
                this._SenderFaxNumber = global::System.Data.Objects.DataClasses.StructuralObject.SetValidValue(value, true);
                this.ReportPropertyChanged("SenderFaxNumber");
            }
        }
        private global::System.String _SenderFaxNumber;
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        [global::System.Data.Objects.DataClasses.EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=true)]
        public global::System.String OriginatingPeerIp
        {
            get
            {
                return _OriginatingPeerIp;
            }
            set
            {
                this.ReportPropertyChanging("OriginatingPeerIp");
                // Stored as plain text; it is not parsed as an IP address.
                this._OriginatingPeerIp = global::System.Data.Objects.DataClasses.StructuralObject.SetValidValue(value, true);
                this.ReportPropertyChanged("OriginatingPeerIp");
            }
        }
        private global::System.String _OriginatingPeerIp;
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        [global::System.Data.Objects.DataClasses.EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=true)]
        public global::System.Nullable<global::System.Int32> OriginatingPeerId
        {
            get
            {
                // Nullable, unlike the required OriginatingContentID, so a row can exist without a
                // known peer.
                return _OriginatingPeerId;
            }
            set
            {
                this.ReportPropertyChanging("OriginatingPeerId");
                // Null and 0 are different stored states here: null means no peer id was assigned.
                this._OriginatingPeerId = global::System.Data.Objects.DataClasses.StructuralObject.SetValidValue(value);
                this.ReportPropertyChanged("OriginatingPeerId");
            }
        }
        private global::System.Nullable<global::System.Int32> _OriginatingPeerId;
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        [global::System.Data.Objects.DataClasses.EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=true)]
        public global::System.String Remarks
        {
            get
            {
                return _Remarks;
            }
            set
            {
                this.ReportPropertyChanging("Remarks");
                // Optional note field that can be cleared to null.
                this._Remarks = global::System.Data.Objects.DataClasses.StructuralObject.SetValidValue(value, true);
                this.ReportPropertyChanged("Remarks");
            }
        }
        private global::System.String _Remarks;
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        [global::System.Data.Objects.DataClasses.EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=true)]
        public global::System.String ReceiverFaxNumber
        {
            get
            {
                return _ReceiverFaxNumber;
            }
            set
            {
                this.ReportPropertyChanging("ReceiverFaxNumber");
                // Optional text with the same null handling as SenderFaxNumber.
                this._ReceiverFaxNumber = global::System.Data.Objects.DataClasses.StructuralObject.SetValidValue(value, true);
                this.ReportPropertyChanged("ReceiverFaxNumber");
            }
        }
        private global::System.String _ReceiverFaxNumber;
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        [global::System.Data.Objects.DataClasses.EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=true)]
        public global::System.Nullable<global::System.Int32> NoOfPages
        {
            get
            {
                // Null until a page count is set; 0 would be a real count, not absence.
                return _NoOfPages;
            }
            set
            {
                this.ReportPropertyChanging("NoOfPages");
                // No lower bound is applied, so negative counts are stored as given.
                this._NoOfPages = global::System.Data.Objects.DataClasses.StructuralObject.SetValidValue(value);
                this.ReportPropertyChanged("NoOfPages");
            }
        }
        private global::System.Nullable<global::System.Int32> _NoOfPages;
    }
    
    /// <summary>
    /// No Metadata Documentation available.
    /// </summary>
    [global::System.Runtime.Serialization.DataContractAttribute(IsReference=true)]
    [global::System.Serializable()]
    [global::System.Data.Objects.DataClasses.EdmEntityTypeAttribute(NamespaceName="OrcaModel", Name="P2P_TransmissionLog")]
    public partial class P2P_TransmissionLog : global::System.Data.Objects.DataClasses.EntityObject
    {
        /// <summary>
        /// Create a new P2P_TransmissionLog object.
        /// </summary>
        /// <param name="transactionID">Initial value of the TransactionID property.</param>
        /// <param name="jobID">Initial value of the JobID property.</param>
        /// <param name="destinationPeerID">Initial value of the DestinationPeerID property.</param>
        /// <param name="docPath">Initial value of the DocPath property.</param>
        /// <param name="initiatedOn">Initial value of the InitiatedOn property.</param>
        /// <param name="totalBytes">Initial value of the TotalBytes property.</param>
        /// <param name="bytesTransmitted">Initial value of the BytesTransmitted property.</param>
        /// <param name="status">Initial value of the Status property.</param>
        public static P2P_TransmissionLog CreateP2P_TransmissionLog(global::System.Int32 transactionID, global::System.String jobID, global::System.Int32 destinationPeerID, global::System.String docPath, global::System.DateTime initiatedOn, global::System.Int64 totalBytes, global::System.Int64 bytesTransmitted, global::System.String status)
        {
            // Fills eight required properties, including DocPath, which is optional in the
            // reception log. A null docPath throws at its setter after TransactionID, JobID and
            // DestinationPeerID have already been assigned, and the half-built object is never
            // returned.
            P2P_TransmissionLog p2P_TransmissionLog = new P2P_TransmissionLog();
            // With a value of 0 on a fresh object, the key guard skips notifications, and the
            // result is unchanged.
            p2P_TransmissionLog.TransactionID = transactionID;
            p2P_TransmissionLog.JobID = jobID;
            p2P_TransmissionLog.DestinationPeerID = destinationPeerID;
            p2P_TransmissionLog.DocPath = docPath;
            p2P_TransmissionLog.InitiatedOn = initiatedOn;
            p2P_TransmissionLog.TotalBytes = totalBytes;
            p2P_TransmissionLog.BytesTransmitted = bytesTransmitted;
            p2P_TransmissionLog.Status = status;
            return p2P_TransmissionLog;
        }
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        [global::System.Data.Objects.DataClasses.EdmScalarPropertyAttribute(EntityKeyProperty=true, IsNullable=false)]
        public global::System.Int32 TransactionID
        {
            get
            {
                return _TransactionID;
            }
            set
            {
                // Key guard, as in the reception log: the same value causes no notification and no
                // key-change error.
                if (_TransactionID != value)
                {
                    this.ReportPropertyChanging("TransactionID");
                    // No range check on the integer key; any Int32 is stored.
                    this._TransactionID = global::System.Data.Objects.DataClasses.StructuralObject.SetValidValue(value);
                    this.ReportPropertyChanged("TransactionID");
                }
            }
        }
        private global::System.Int32 _TransactionID;
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        [global::System.Data.Objects.DataClasses.EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        public global::System.String JobID
        {
            get
            {
                return _JobID;
            }
            set
            {
                this.ReportPropertyChanging("JobID");
                // Required; null throws.
                this._JobID = global::System.Data.Objects.DataClasses.StructuralObject.SetValidValue(value, false);
                this.ReportPropertyChanged("JobID");
            }
        }
        private global::System.String _JobID;
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        [global::System.Data.Objects.DataClasses.EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        public global::System.Int32 DestinationPeerID
        {
            get
            {
                return _DestinationPeerID;
            }
            set
            {
                this.ReportPropertyChanging("DestinationPeerID");
                // Required integer, unlike DestinationContentID, which may be null.
                this._DestinationPeerID = global::System.Data.Objects.DataClasses.StructuralObject.SetValidValue(value);
                this.ReportPropertyChanged("DestinationPeerID");
            }
        }
        private global::System.Int32 _DestinationPeerID;
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        [global::System.Data.Objects.DataClasses.EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=true)]
        public global::System.Nullable<global::System.Int32> DestinationContentID
        {
            get
            {
                return _DestinationContentID;
            }
            set
            {
                this.ReportPropertyChanging("DestinationContentID");
                // Nullable<int> overload; null clears the value.
                this._DestinationContentID = global::System.Data.Objects.DataClasses.StructuralObject.SetValidValue(value);
                this.ReportPropertyChanged("DestinationContentID");
            }
        }
        private global::System.Nullable<global::System.Int32> _DestinationContentID;
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        [global::System.Data.Objects.DataClasses.EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        public global::System.String DocPath
        {
            get
            {
                // Returns the document path; never null once set through the setter.
                return _DocPath;
            }
            set
            {
                this.ReportPropertyChanging("DocPath");
                // The false argument makes null throw here. The text is not checked against the
                // file system.
                this._DocPath = global::System.Data.Objects.DataClasses.StructuralObject.SetValidValue(value, false);
                this.ReportPropertyChanged("DocPath");
            }
        }
        private global::System.String _DocPath;
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        [global::System.Data.Objects.DataClasses.EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        public global::System.DateTime InitiatedOn
        {
            get
            {
                return _InitiatedOn;
            }
            set
            {
                this.ReportPropertyChanging("InitiatedOn");
                // Stored as given, with no conversion of DateTimeKind.
                this._InitiatedOn = global::System.Data.Objects.DataClasses.StructuralObject.SetValidValue(value);
                this.ReportPropertyChanged("InitiatedOn");
            }
        }
        private global::System.DateTime _InitiatedOn;
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        [global::System.Data.Objects.DataClasses.EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        public global::System.Int64 TotalBytes
        {
            get
            {
                return _TotalBytes;
            }
            set
            {
                this.ReportPropertyChanging("TotalBytes");
                // 64-bit byte total; no check against BytesTransmitted.
                this._TotalBytes = global::System.Data.Objects.DataClasses.StructuralObject.SetValidValue(value);
                this.ReportPropertyChanged("TotalBytes");
            }
        }
        private global::System.Int64 _TotalBytes;
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        [global::System.Data.Objects.DataClasses.EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        public global::System.Int64 BytesTransmitted
        {
            get
            {
                return _BytesTransmitted;
            }
            set
            {
                this.ReportPropertyChanging("BytesTransmitted");
                // Nothing caps this at TotalBytes, so values above the total are stored unchanged.
                this._BytesTransmitted = global::System.Data.Objects.DataClasses.StructuralObject.SetValidValue(value);
                this.ReportPropertyChanged("BytesTransmitted");
            }
        }
        private global::System.Int64 _BytesTransmitted;
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        [global::System.Data.Objects.DataClasses.EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=true)]
        public global::System.Nullable<global::System.DateTime> CompletedOn
        {
            get
            {
                // Null until completion is recorded; the factory leaves it unset.
                return _CompletedOn;
            }
            set
            {
                this.ReportPropertyChanging("CompletedOn");
                // Accepts null, so a recorded completion time can be cleared again.
                this._CompletedOn = global::System.Data.Objects.DataClasses.StructuralObject.SetValidValue(value);
                this.ReportPropertyChanged("CompletedOn");
            }
        }
        private global::System.Nullable<global::System.DateTime> _CompletedOn;
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        [global::System.Data.Objects.DataClasses.EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        public global::System.String Status
        {
            get
            {
                return _Status;
            }
            set
            {
                this.ReportPropertyChanging("Status");
                // Required status string; null throws, and any non-null text is accepted.
                this._Status = global::System.Data.Objects.DataClasses.StructuralObject.SetValidValue(value, false);
                this.ReportPropertyChanged("Status");
            }
        }
        private global::System.String _Status;
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        [global::System.Data.Objects.DataClasses.EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=true)]
        public global::System.String Remarks
        {
            get
            {
                return _Remarks;
            }
            set
            {
                this.ReportPropertyChanging("Remarks");
                // Optional remarks; true allows null.
                this._Remarks = global::System.Data.Objects.DataClasses.StructuralObject.SetValidValue(value, true);
                this.ReportPropertyChanged("Remarks");
            }
        }
        private global::System.String _Remarks;
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        [global::System.Data.Objects.DataClasses.EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=true)]
        public global::System.String ReceiverFaxNumber
        {
            get
            {
                return _ReceiverFaxNumber;
            }
            set
            {
                this.ReportPropertyChanging("ReceiverFaxNumber");
                // Optional; null and empty string are stored as given.
                this._ReceiverFaxNumber = global::System.Data.Objects.DataClasses.StructuralObject.SetValidValue(value, true);
                this.ReportPropertyChanged("ReceiverFaxNumber");
            }
        }
        private global::System.String _ReceiverFaxNumber;
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        [global::System.Data.Objects.DataClasses.EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=true)]
        public global::System.String SenderFaxNumber
        {
            get
            {
                return _SenderFaxNumber;
            }
            set
            {
                this.ReportPropertyChanging("SenderFaxNumber");
                // Optional sender number with the same handling as the reception log's field.
                this._SenderFaxNumber = global::System.Data.Objects.DataClasses.StructuralObject.SetValidValue(value, true);
                this.ReportPropertyChanged("SenderFaxNumber");
            }
        }
        private global::System.String _SenderFaxNumber;
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        [global::System.Data.Objects.DataClasses.EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=true)]
        public global::System.Nullable<global::System.Int32> NoOfPages
        {
            get
            {
                return _NoOfPages;
            }
            set
            {
                this.ReportPropertyChanging("NoOfPages");
                // Nullable page count with no bound; null means no count recorded.
                this._NoOfPages = global::System.Data.Objects.DataClasses.StructuralObject.SetValidValue(value);
                this.ReportPropertyChanged("NoOfPages");
            }
        }
        /// <summary>
        /// Backing field for NoOfPages; null on a new object.
        /// </summary>
        private global::System.Nullable<global::System.Int32> _NoOfPages;
    }
}

#pragma warning restore 1591
