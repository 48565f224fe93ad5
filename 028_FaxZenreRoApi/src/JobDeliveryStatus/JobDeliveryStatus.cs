#pragma warning disable 1591

namespace Fax.ZenreRoApi.JobDeliveryStatus {
    using System.Xml.Serialization;

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.0.30319.17929")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://ws.zenrero.com/JobDeliveryStatus/2011/01")]
    public partial class AttachmentInfoType : object, System.ComponentModel.INotifyPropertyChanged {
        
        private string fileNameField;
        
        private string sizeField;
        
        private AttachmentFlagsType[] attachmentFlagsField;
        
        private SecurityType securityField;

        private bool securityFieldSpecified;
        
        private string contentTypeField;
        
        private string totalPullsField;
        
        private string distinctPullsField;
        
        private int attachmentNumField;

        [System.Xml.Serialization.XmlElementAttribute(Order=0)]
        public string FileName {
            get {
                return this.fileNameField;
            }
            set {
                this.fileNameField = value;
                this.RaisePropertyChanged("FileName");
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(DataType="integer", Order=1)]
        public string Size {
            get {
                return this.sizeField;
            }
            set {
                this.sizeField = value;
                this.RaisePropertyChanged("Size");
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute("AttachmentFlags", Order=2)]
        public AttachmentFlagsType[] AttachmentFlags {
            get {
                return this.attachmentFlagsField;
            }
            set {
                this.attachmentFlagsField = value;
                this.RaisePropertyChanged("AttachmentFlags");
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=3)]
        public SecurityType Security {
            get {
                return this.securityField;
            }
            set {
                this.securityField = value;
                this.RaisePropertyChanged("Security");
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool SecuritySpecified {
            get {
                return this.securityFieldSpecified;
            }
            set {
                this.securityFieldSpecified = value;
                this.RaisePropertyChanged("SecuritySpecified");
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=4)]
        public string ContentType {
            get {
                return this.contentTypeField;
            }
            set {
                this.contentTypeField = value;
                this.RaisePropertyChanged("ContentType");
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(DataType="integer", Order=5)]
        public string TotalPulls {
            get {
                return this.totalPullsField;
            }
            set {
                this.totalPullsField = value;
                this.RaisePropertyChanged("TotalPulls");
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(DataType="integer", Order=6)]
        public string DistinctPulls {
            get {
                return this.distinctPullsField;
            }
            set {
                this.distinctPullsField = value;
                this.RaisePropertyChanged("DistinctPulls");
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public int attachmentNum {
            get {
                return this.attachmentNumField;
            }
            set {
                this.attachmentNumField = value;
                this.RaisePropertyChanged("attachmentNum");
            }
        }
        
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
        
        protected void RaisePropertyChanged(string propertyName) {
            System.ComponentModel.PropertyChangedEventHandler propertyChanged = this.PropertyChanged;
            if ((propertyChanged != null)) {
                propertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.0.30319.17929")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://ws.zenrero.com/JobDeliveryStatus/2011/01")]
    public partial class DeliveryGroupType : object, System.ComponentModel.INotifyPropertyChanged {
        
        private int deliveryGroupIdField;
        
        private EncodableStringType attField;
        
        private AttachmentInfoType[] attachmentInfoField;
        
        private DeliveryDetailType[] deliveryDetailField;
        
        private DGroupType typeField;

        [System.Xml.Serialization.XmlElementAttribute(Order=0)]
        public int DeliveryGroupId {
            get {
                return this.deliveryGroupIdField;
            }
            set {
                this.deliveryGroupIdField = value;
                this.RaisePropertyChanged("DeliveryGroupId");
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=1)]
        public EncodableStringType Att {
            get {
                return this.attField;
            }
            set {
                this.attField = value;
                this.RaisePropertyChanged("Att");
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute("AttachmentInfo", Order=2)]
        public AttachmentInfoType[] AttachmentInfo {
            get {
                return this.attachmentInfoField;
            }
            set {
                this.attachmentInfoField = value;
                this.RaisePropertyChanged("AttachmentInfo");
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute("DeliveryDetail", Order=3)]
        public DeliveryDetailType[] DeliveryDetail {
            get {
                return this.deliveryDetailField;
            }
            set {
                this.deliveryDetailField = value;
                this.RaisePropertyChanged("DeliveryDetail");
            }
        }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public DGroupType type {
            get {
                return this.typeField;
            }
            set {
                this.typeField = value;
                this.RaisePropertyChanged("type");
            }
        }
        
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
        
        protected void RaisePropertyChanged(string propertyName) {
            System.ComponentModel.PropertyChangedEventHandler propertyChanged = this.PropertyChanged;
            if ((propertyChanged != null)) {
                propertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.0.30319.17929")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://ws.zenrero.com/JobDeliveryStatus/2011/01")]
    public partial class TransferNumType : object, System.ComponentModel.INotifyPropertyChanged {
        
        private string transferKeyField;
        
        private string valueField;

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string transferKey {
            get {
                return this.transferKeyField;
            }
            set {
                this.transferKeyField = value;
                this.RaisePropertyChanged("transferKey");
            }
        }
        
        [System.Xml.Serialization.XmlTextAttribute()]
        public string Value {
            get {
                return this.valueField;
            }
            set {
                this.valueField = value;
                this.RaisePropertyChanged("Value");
            }
        }
        
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
        
        protected void RaisePropertyChanged(string propertyName) {
            System.ComponentModel.PropertyChangedEventHandler propertyChanged = this.PropertyChanged;
            if ((propertyChanged != null)) {
                propertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.0.30319.17929")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://ws.zenrero.com/JobDeliveryStatus/2011/01")]
    public partial class JobDataType : object, System.ComponentModel.INotifyPropertyChanged {
        
        private JobIdType jobIdField;
        
        private EncodableStringType billingCodeField;
        
        private EncodableStringType customerReferenceField;
        
        private string deliveryPriorityField;
        
        private System.DateTime startTimeField;

        private bool startTimeFieldSpecified;
        
        private System.DateTime entryTimeField;
        
        private System.DateTime expirationTimeField;

        private bool expirationTimeFieldSpecified;
        
        private EncodableStringType subjectField;
        
        private TransferNumType[] transferNumField;
        
        private ListIdType[] listsUsedField;
        
        private string userIdField;
        
        private System.DateTime postedTimeField;

        private bool postedTimeFieldSpecified;
        
        private System.DateTime completionTimeField;

        private bool completionTimeFieldSpecified;
        
        private string[] jobStateField;
        
        private string destinationCountField;
        
        private string serviceTypeField;
        
        private string fax2MailServiceField;
        
        private JobGroupStatusTypeType jobGroupStatusField;

        private bool jobGroupStatusFieldSpecified;
        
        private bool previewField;

        private bool previewFieldSpecified;
        
        private string previewResultField;
        
        private string complianceResultField;
        
        private string jobFlagsField;
        
        private string jobFlags2Field;
        
        private bool jobWasPausedField;

        private bool jobWasPausedFieldSpecified;
        
        private bool faxCoverSheetField;

        private bool faxCoverSheetFieldSpecified;
        
        private EncodableStringType attField;
        
        private EncodableStringType faxToField;
        
        private EncodableStringType emailFromField;
        
        private EncodableStringType filenameField;
        
        private FaxModeType faxModeField;

        private bool faxModeFieldSpecified;
        
        private string classField;
        
        private string groupNameField;
        
        private string characterSetField;
        
        private bool pacedField;

        private bool pacedFieldSpecified;
        
        private string deliveryPacesField;
        
        private string faxInFaxIDField;
        
        private string faxInDNISField;
        
        private int faxInConnectTimeField;

        private bool faxInConnectTimeFieldSpecified;
        
        private int faxInPageCountField;

        private bool faxInPageCountFieldSpecified;
        
        private string areaCodeRecipOmittedField;
        
        private string retryAlgorithmField;
        
        private EncodableStringType dropCopyFromField;
        
        private EncodableStringType dropCopyToField;
        
        private System.DateTime recipientLocaleStartTimeField;

        private bool recipientLocaleStartTimeFieldSpecified;
        
        private ExtDataTypeExtSegment[] extendedJobDataField;
        
        private DeliveryGroupType[] deliveryGroupField;

        [System.Xml.Serialization.XmlElementAttribute(Order=0)]
        public JobIdType JobId {
            get {
                return this.jobIdField;
            }
            set {
                this.jobIdField = value;
                this.RaisePropertyChanged("JobId");
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=1)]
        public EncodableStringType BillingCode {
            get {
                return this.billingCodeField;
            }
            set {
                this.billingCodeField = value;
                this.RaisePropertyChanged("BillingCode");
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=2)]
        public EncodableStringType CustomerReference {
            get {
                return this.customerReferenceField;
            }
            set {
                this.customerReferenceField = value;
                this.RaisePropertyChanged("CustomerReference");
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=3)]
        public string DeliveryPriority {
            get {
                return this.deliveryPriorityField;
            }
            set {
                this.deliveryPriorityField = value;
                this.RaisePropertyChanged("DeliveryPriority");
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=4)]
        public System.DateTime StartTime {
            get {
                return this.startTimeField;
            }
            set {
                this.startTimeField = value;
                this.RaisePropertyChanged("StartTime");
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool StartTimeSpecified {
            get {
                return this.startTimeFieldSpecified;
            }
            set {
                this.startTimeFieldSpecified = value;
                this.RaisePropertyChanged("StartTimeSpecified");
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=5)]
        public System.DateTime EntryTime {
            get {
                return this.entryTimeField;
            }
            set {
                this.entryTimeField = value;
                this.RaisePropertyChanged("EntryTime");
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=6)]
        public System.DateTime ExpirationTime {
            get {
                return this.expirationTimeField;
            }
            set {
                this.expirationTimeField = value;
                this.RaisePropertyChanged("ExpirationTime");
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool ExpirationTimeSpecified {
            get {
                return this.expirationTimeFieldSpecified;
            }
            set {
                this.expirationTimeFieldSpecified = value;
                this.RaisePropertyChanged("ExpirationTimeSpecified");
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=7)]
        public EncodableStringType Subject {
            get {
                return this.subjectField;
            }
            set {
                this.subjectField = value;
                this.RaisePropertyChanged("Subject");
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute("TransferNum", Order=8)]
        public TransferNumType[] TransferNum {
            get {
                return this.transferNumField;
            }
            set {
                this.transferNumField = value;
                this.RaisePropertyChanged("TransferNum");
            }
        }
        
        [System.Xml.Serialization.XmlArrayAttribute(Order=9)]
        [System.Xml.Serialization.XmlArrayItemAttribute("ListId", IsNullable=false)]
        public ListIdType[] ListsUsed {
            get {
                return this.listsUsedField;
            }
            set {
                this.listsUsedField = value;
                this.RaisePropertyChanged("ListsUsed");
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=10)]
        public string UserId {
            get {
                return this.userIdField;
            }
            set {
                this.userIdField = value;
                this.RaisePropertyChanged("UserId");
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=11)]
        public System.DateTime PostedTime {
            get {
                return this.postedTimeField;
            }
            set {
                this.postedTimeField = value;
                this.RaisePropertyChanged("PostedTime");
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool PostedTimeSpecified {
            get {
                return this.postedTimeFieldSpecified;
            }
            set {
                this.postedTimeFieldSpecified = value;
                this.RaisePropertyChanged("PostedTimeSpecified");
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=12)]
        public System.DateTime CompletionTime {
            get {
                return this.completionTimeField;
            }
            set {
                this.completionTimeField = value;
                this.RaisePropertyChanged("CompletionTime");
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool CompletionTimeSpecified {
            get {
                return this.completionTimeFieldSpecified;
            }
            set {
                this.completionTimeFieldSpecified = value;
                this.RaisePropertyChanged("CompletionTimeSpecified");
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute("JobState", Order=13)]
        public string[] JobState {
            get {
                return this.jobStateField;
            }
            set {
                this.jobStateField = value;
                this.RaisePropertyChanged("JobState");
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(DataType="integer", Order=14)]
        public string DestinationCount {
            get {
                return this.destinationCountField;
            }
            set {
                this.destinationCountField = value;
                this.RaisePropertyChanged("DestinationCount");
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=15)]
        public string ServiceType {
            get {
                return this.serviceTypeField;
            }
            set {
                this.serviceTypeField = value;
                this.RaisePropertyChanged("ServiceType");
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=16)]
        public string Fax2MailService {
            get {
                return this.fax2MailServiceField;
            }
            set {
                this.fax2MailServiceField = value;
                this.RaisePropertyChanged("Fax2MailService");
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=17)]
        public JobGroupStatusTypeType JobGroupStatus {
            get {
                return this.jobGroupStatusField;
            }
            set {
                this.jobGroupStatusField = value;
                this.RaisePropertyChanged("JobGroupStatus");
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool JobGroupStatusSpecified {
            get {
                return this.jobGroupStatusFieldSpecified;
            }
            set {
                this.jobGroupStatusFieldSpecified = value;
                this.RaisePropertyChanged("JobGroupStatusSpecified");
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=18)]
        public bool Preview {
            get {
                return this.previewField;
            }
            set {
                this.previewField = value;
                this.RaisePropertyChanged("Preview");
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool PreviewSpecified {
            get {
                return this.previewFieldSpecified;
            }
            set {
                this.previewFieldSpecified = value;
                this.RaisePropertyChanged("PreviewSpecified");
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=19)]
        public string PreviewResult {
            get {
                return this.previewResultField;
            }
            set {
                this.previewResultField = value;
                this.RaisePropertyChanged("PreviewResult");
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=20)]
        public string ComplianceResult {
            get {
                return this.complianceResultField;
            }
            set {
                this.complianceResultField = value;
                this.RaisePropertyChanged("ComplianceResult");
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(DataType="integer", Order=21)]
        public string JobFlags {
            get {
                return this.jobFlagsField;
            }
            set {
                this.jobFlagsField = value;
                this.RaisePropertyChanged("JobFlags");
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(DataType="integer", Order=22)]
        public string JobFlags2 {
            get {
                return this.jobFlags2Field;
            }
            set {
                this.jobFlags2Field = value;
                this.RaisePropertyChanged("JobFlags2");
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=23)]
        public bool JobWasPaused {
            get {
                return this.jobWasPausedField;
            }
            set {
                this.jobWasPausedField = value;
                this.RaisePropertyChanged("JobWasPaused");
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool JobWasPausedSpecified {
            get {
                return this.jobWasPausedFieldSpecified;
            }
            set {
                this.jobWasPausedFieldSpecified = value;
                this.RaisePropertyChanged("JobWasPausedSpecified");
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=24)]
        public bool FaxCoverSheet {
            get {
                return this.faxCoverSheetField;
            }
            set {
                this.faxCoverSheetField = value;
                this.RaisePropertyChanged("FaxCoverSheet");
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool FaxCoverSheetSpecified {
            get {
                return this.faxCoverSheetFieldSpecified;
            }
            set {
                this.faxCoverSheetFieldSpecified = value;
                this.RaisePropertyChanged("FaxCoverSheetSpecified");
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=25)]
        public EncodableStringType Att {
            get {
                return this.attField;
            }
            set {
                this.attField = value;
                this.RaisePropertyChanged("Att");
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=26)]
        public EncodableStringType FaxTo {
            get {
                return this.faxToField;
            }
            set {
                this.faxToField = value;
                this.RaisePropertyChanged("FaxTo");
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=27)]
        public EncodableStringType EmailFrom {
            get {
                return this.emailFromField;
            }
            set {
                this.emailFromField = value;
                this.RaisePropertyChanged("EmailFrom");
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=28)]
        public EncodableStringType Filename {
            get {
                return this.filenameField;
            }
            set {
                this.filenameField = value;
                this.RaisePropertyChanged("Filename");
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=29)]
        public FaxModeType FaxMode {
            get {
                return this.faxModeField;
            }
            set {
                this.faxModeField = value;
                this.RaisePropertyChanged("FaxMode");
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool FaxModeSpecified {
            get {
                return this.faxModeFieldSpecified;
            }
            set {
                this.faxModeFieldSpecified = value;
                this.RaisePropertyChanged("FaxModeSpecified");
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=30)]
        public string Class {
            get {
                return this.classField;
            }
            set {
                this.classField = value;
                this.RaisePropertyChanged("Class");
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=31)]
        public string GroupName {
            get {
                return this.groupNameField;
            }
            set {
                this.groupNameField = value;
                this.RaisePropertyChanged("GroupName");
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=32)]
        public string CharacterSet {
            get {
                return this.characterSetField;
            }
            set {
                this.characterSetField = value;
                this.RaisePropertyChanged("CharacterSet");
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=33)]
        public bool Paced {
            get {
                return this.pacedField;
            }
            set {
                this.pacedField = value;
                this.RaisePropertyChanged("Paced");
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool PacedSpecified {
            get {
                return this.pacedFieldSpecified;
            }
            set {
                this.pacedFieldSpecified = value;
                this.RaisePropertyChanged("PacedSpecified");
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=34)]
        public string DeliveryPaces {
            get {
                return this.deliveryPacesField;
            }
            set {
                this.deliveryPacesField = value;
                this.RaisePropertyChanged("DeliveryPaces");
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=35)]
        public string FaxInFaxID {
            get {
                return this.faxInFaxIDField;
            }
            set {
                this.faxInFaxIDField = value;
                this.RaisePropertyChanged("FaxInFaxID");
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=36)]
        public string FaxInDNIS {
            get {
                return this.faxInDNISField;
            }
            set {
                this.faxInDNISField = value;
                this.RaisePropertyChanged("FaxInDNIS");
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=37)]
        public int FaxInConnectTime {
            get {
                return this.faxInConnectTimeField;
            }
            set {
                this.faxInConnectTimeField = value;
                this.RaisePropertyChanged("FaxInConnectTime");
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool FaxInConnectTimeSpecified {
            get {
                return this.faxInConnectTimeFieldSpecified;
            }
            set {
                this.faxInConnectTimeFieldSpecified = value;
                this.RaisePropertyChanged("FaxInConnectTimeSpecified");
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=38)]
        public int FaxInPageCount {
            get {
                return this.faxInPageCountField;
            }
            set {
                this.faxInPageCountField = value;
                this.RaisePropertyChanged("FaxInPageCount");
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool FaxInPageCountSpecified {
            get {
                return this.faxInPageCountFieldSpecified;
            }
            set {
                this.faxInPageCountFieldSpecified = value;
                this.RaisePropertyChanged("FaxInPageCountSpecified");
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=39)]
        public string AreaCodeRecipOmitted {
            get {
                return this.areaCodeRecipOmittedField;
            }
            set {
                this.areaCodeRecipOmittedField = value;
                this.RaisePropertyChanged("AreaCodeRecipOmitted");
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=40)]
        public string RetryAlgorithm {
            get {
                return this.retryAlgorithmField;
            }
            set {
                this.retryAlgorithmField = value;
                this.RaisePropertyChanged("RetryAlgorithm");
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=41)]
        public EncodableStringType DropCopyFrom {
            get {
                return this.dropCopyFromField;
            }
            set {
                this.dropCopyFromField = value;
                this.RaisePropertyChanged("DropCopyFrom");
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=42)]
        public EncodableStringType DropCopyTo {
            get {
                return this.dropCopyToField;
            }
            set {
                this.dropCopyToField = value;
                this.RaisePropertyChanged("DropCopyTo");
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=43)]
        public System.DateTime RecipientLocaleStartTime {
            get {
                return this.recipientLocaleStartTimeField;
            }
            set {
                this.recipientLocaleStartTimeField = value;
                this.RaisePropertyChanged("RecipientLocaleStartTime");
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool RecipientLocaleStartTimeSpecified {
            get {
                return this.recipientLocaleStartTimeFieldSpecified;
            }
            set {
                this.recipientLocaleStartTimeFieldSpecified = value;
                this.RaisePropertyChanged("RecipientLocaleStartTimeSpecified");
            }
        }
        
        [System.Xml.Serialization.XmlArrayAttribute(Order=44)]
        [System.Xml.Serialization.XmlArrayItemAttribute("ExtSegment", IsNullable=false)]
        public ExtDataTypeExtSegment[] ExtendedJobData {
            get {
                return this.extendedJobDataField;
            }
            set {
                this.extendedJobDataField = value;
                this.RaisePropertyChanged("ExtendedJobData");
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute("DeliveryGroup", Order=45)]
        public DeliveryGroupType[] DeliveryGroup {
            get {
                return this.deliveryGroupField;
            }
            set {
                this.deliveryGroupField = value;
                this.RaisePropertyChanged("DeliveryGroup");
            }
        }
        
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
        
        protected void RaisePropertyChanged(string propertyName) {
            System.ComponentModel.PropertyChangedEventHandler propertyChanged = this.PropertyChanged;
            if ((propertyChanged != null)) {
                propertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.0.30319.17929")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://ws.zenrero.com/JobDeliveryStatus/2011/01")]
    public partial class JobIdType : object, System.ComponentModel.INotifyPropertyChanged {
        
        private string xDNField;
        
        private string mRNField;

        [System.Xml.Serialization.XmlElementAttribute(Order=0)]
        public string XDN {
            get {
                return this.xDNField;
            }
            set {
                this.xDNField = value;
                this.RaisePropertyChanged("XDN");
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(DataType="integer", Order=1)]
        public string MRN {
            get {
                return this.mRNField;
            }
            set {
                this.mRNField = value;
                this.RaisePropertyChanged("MRN");
            }
        }
        
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
        
        protected void RaisePropertyChanged(string propertyName) {
            System.ComponentModel.PropertyChangedEventHandler propertyChanged = this.PropertyChanged;
            if ((propertyChanged != null)) {
                propertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.0.30319.17929")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://ws.zenrero.com/JobDeliveryStatus/2011/01")]
    public partial class RecStatusType : object, System.ComponentModel.INotifyPropertyChanged {
        
        private int codeField;
        
        private string valueField;

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public int code {
            get {
                return this.codeField;
            }
            set {
                this.codeField = value;
                this.RaisePropertyChanged("code");
            }
        }
        
        [System.Xml.Serialization.XmlTextAttribute()]
        public string Value {
            get {
                return this.valueField;
            }
            set {
                this.valueField = value;
                this.RaisePropertyChanged("Value");
            }
        }
        
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
        
        protected void RaisePropertyChanged(string propertyName) {
            System.ComponentModel.PropertyChangedEventHandler propertyChanged = this.PropertyChanged;
            if ((propertyChanged != null)) {
                propertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.0.30319.17929")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://ws.zenrero.com/JobDeliveryStatus/2011/01")]
    public partial class JobDeliveryStatusType : object, System.ComponentModel.INotifyPropertyChanged {
        
        private JobIdType jobIdField;
        
        private RecStatusType recStatusField;
        
        private JobDataType[] jobDataField;

        [System.Xml.Serialization.XmlElementAttribute(Order=0)]
        public JobIdType JobId {
            get {
                return this.jobIdField;
            }
            set {
                this.jobIdField = value;
                this.RaisePropertyChanged("JobId");
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=1)]
        public RecStatusType RecStatus {
            get {
                return this.recStatusField;
            }
            set {
                this.recStatusField = value;
                this.RaisePropertyChanged("RecStatus");
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute("JobData", Order=2)]
        public JobDataType[] JobData {
            get {
                return this.jobDataField;
            }
            set {
                this.jobDataField = value;
                this.RaisePropertyChanged("JobData");
            }
        }
        
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
        
        protected void RaisePropertyChanged(string propertyName) {
            System.ComponentModel.PropertyChangedEventHandler propertyChanged = this.PropertyChanged;
            if ((propertyChanged != null)) {
                propertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.0.30319.17929")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://ws.zenrero.com/JobDeliveryStatus/2011/01")]
    public partial class StatusType : object, System.ComponentModel.INotifyPropertyChanged {
        
        private string statusCodeField;
        
        private string statusMessageField;
        
        private StatusTypeError[] errorListField;
        
        private System.DateTime submissionTimeField;
        
        private System.DateTime completionTimeField;

        [System.Xml.Serialization.XmlElementAttribute(DataType="integer", Order=0)]
        public string StatusCode {
            get {
                return this.statusCodeField;
            }
            set {
                this.statusCodeField = value;
                this.RaisePropertyChanged("StatusCode");
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=1)]
        public string StatusMessage {
            get {
                return this.statusMessageField;
            }
            set {
                this.statusMessageField = value;
                this.RaisePropertyChanged("StatusMessage");
            }
        }
        
        [System.Xml.Serialization.XmlArrayAttribute(Order=2)]
        [System.Xml.Serialization.XmlArrayItemAttribute("Error", IsNullable=false)]
        public StatusTypeError[] ErrorList {
            get {
                return this.errorListField;
            }
            set {
                this.errorListField = value;
                this.RaisePropertyChanged("ErrorList");
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=3)]
        public System.DateTime SubmissionTime {
            get {
                return this.submissionTimeField;
            }
            set {
                this.submissionTimeField = value;
                this.RaisePropertyChanged("SubmissionTime");
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=4)]
        public System.DateTime CompletionTime {
            get {
                return this.completionTimeField;
            }
            set {
                this.completionTimeField = value;
                this.RaisePropertyChanged("CompletionTime");
            }
        }
        
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
        
        protected void RaisePropertyChanged(string propertyName) {
            System.ComponentModel.PropertyChangedEventHandler propertyChanged = this.PropertyChanged;
            if ((propertyChanged != null)) {
                propertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
            }
        }
    }
}

#pragma warning restore 1591
