using System.Xml.Serialization;

namespace Fax.ZenreRoApi.JobSubmit {

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.0.30319.17929")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://ws.zenrero.com/JobSubmit/2011/01")]
    public class ReportOptionsTypeFriendReport : object, System.ComponentModel.INotifyPropertyChanged {
        
        private FriendReportTypeEnum friendReportTypeField;
        
        private object[] reportAddressField;
        
        private string friendReportTemplateField;

        [System.Xml.Serialization.XmlElementAttribute(Order=0)]
        public FriendReportTypeEnum FriendReportType {
            get {
                return this.friendReportTypeField;
            }
            set {
                this.friendReportTypeField = value;
                this.RaisePropertyChanged("FriendReportType");
            }
        }
        
        [System.Xml.Serialization.XmlArrayAttribute(Order=1)]
        [System.Xml.Serialization.XmlArrayItemAttribute("DeliveryItemGeneric", typeof(DeliveryItemGenericType), IsNullable=false)]
        [System.Xml.Serialization.XmlArrayItemAttribute("Fax", typeof(FaxType), IsNullable=false)]
        [System.Xml.Serialization.XmlArrayItemAttribute("Fod", typeof(FodType), IsNullable=false)]
        [System.Xml.Serialization.XmlArrayItemAttribute("Internet", typeof(InternetType), IsNullable=false)]
        [System.Xml.Serialization.XmlArrayItemAttribute("List", typeof(ListType), IsNullable=false)]
        [System.Xml.Serialization.XmlArrayItemAttribute("Mbox", typeof(MboxType), IsNullable=false)]
        [System.Xml.Serialization.XmlArrayItemAttribute("SmQuery", typeof(SmQueryType), IsNullable=false)]
        [System.Xml.Serialization.XmlArrayItemAttribute("Sms", typeof(SmsType), IsNullable=false)]
        [System.Xml.Serialization.XmlArrayItemAttribute("Table", typeof(TableType), IsNullable=false)]
        [System.Xml.Serialization.XmlArrayItemAttribute("Telex", typeof(TelexType), IsNullable=false)]
        [System.Xml.Serialization.XmlArrayItemAttribute("Voice", typeof(VoiceType), IsNullable=false)]
        public object[] ReportAddress {
            get {
                return this.reportAddressField;
            }
            set {
                this.reportAddressField = value;
                this.RaisePropertyChanged("ReportAddress");
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=2)]
        public string FriendReportTemplate {
            get {
                return this.friendReportTemplateField;
            }
            set {
                this.friendReportTemplateField = value;
                this.RaisePropertyChanged("FriendReportTemplate");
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
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://ws.zenrero.com/JobSubmit/2011/01")]
    public class ReportOptionsTypeFinalReport : object, System.ComponentModel.INotifyPropertyChanged {
        
        private AllReportTypeEnum reportTypeField;
        
        private object[] reportAddressField;
        
        private string reportTemplateField;

        [System.Xml.Serialization.XmlElementAttribute(Order=0)]
        public AllReportTypeEnum ReportType {
            get {
                return this.reportTypeField;
            }
            set {
                this.reportTypeField = value;
                this.RaisePropertyChanged("ReportType");
            }
        }
        
        [System.Xml.Serialization.XmlArrayAttribute(Order=1)]
        [System.Xml.Serialization.XmlArrayItemAttribute("DeliveryItemGeneric", typeof(DeliveryItemGenericType), IsNullable=false)]
        [System.Xml.Serialization.XmlArrayItemAttribute("Fax", typeof(FaxType), IsNullable=false)]
        [System.Xml.Serialization.XmlArrayItemAttribute("Fod", typeof(FodType), IsNullable=false)]
        [System.Xml.Serialization.XmlArrayItemAttribute("Internet", typeof(InternetType), IsNullable=false)]
        [System.Xml.Serialization.XmlArrayItemAttribute("List", typeof(ListType), IsNullable=false)]
        [System.Xml.Serialization.XmlArrayItemAttribute("Mbox", typeof(MboxType), IsNullable=false)]
        [System.Xml.Serialization.XmlArrayItemAttribute("SmQuery", typeof(SmQueryType), IsNullable=false)]
        [System.Xml.Serialization.XmlArrayItemAttribute("Sms", typeof(SmsType), IsNullable=false)]
        [System.Xml.Serialization.XmlArrayItemAttribute("Table", typeof(TableType), IsNullable=false)]
        [System.Xml.Serialization.XmlArrayItemAttribute("Telex", typeof(TelexType), IsNullable=false)]
        [System.Xml.Serialization.XmlArrayItemAttribute("Voice", typeof(VoiceType), IsNullable=false)]
        public object[] ReportAddress {
            get {
                return this.reportAddressField;
            }
            set {
                this.reportAddressField = value;
                this.RaisePropertyChanged("ReportAddress");
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=2)]
        public string ReportTemplate {
            get {
                return this.reportTemplateField;
            }
            set {
                this.reportTemplateField = value;
                this.RaisePropertyChanged("ReportTemplate");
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
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://ws.zenrero.com/JobSubmit/2011/01")]
    public class ReportOptionsTypeProgressReport : object, System.ComponentModel.INotifyPropertyChanged {
        
        private AllReportTypeEnum progressReportTypeField;
        
        private object[] reportAddressField;
        
        private string progressReportTemplateField;
        
        private string progressReportIntervalsField;
        
        private System.DateTime progressReportBaseField;
        
        private bool progressReportBaseFieldSpecified;

        [System.Xml.Serialization.XmlElementAttribute(Order=0)]
        public AllReportTypeEnum ProgressReportType {
            get {
                return this.progressReportTypeField;
            }
            set {
                this.progressReportTypeField = value;
                this.RaisePropertyChanged("ProgressReportType");
            }
        }
        
        [System.Xml.Serialization.XmlArrayAttribute(Order=1)]
        [System.Xml.Serialization.XmlArrayItemAttribute("DeliveryItemGeneric", typeof(DeliveryItemGenericType), IsNullable=false)]
        [System.Xml.Serialization.XmlArrayItemAttribute("Fax", typeof(FaxType), IsNullable=false)]
        [System.Xml.Serialization.XmlArrayItemAttribute("Fod", typeof(FodType), IsNullable=false)]
        [System.Xml.Serialization.XmlArrayItemAttribute("Internet", typeof(InternetType), IsNullable=false)]
        [System.Xml.Serialization.XmlArrayItemAttribute("List", typeof(ListType), IsNullable=false)]
        [System.Xml.Serialization.XmlArrayItemAttribute("Mbox", typeof(MboxType), IsNullable=false)]
        [System.Xml.Serialization.XmlArrayItemAttribute("SmQuery", typeof(SmQueryType), IsNullable=false)]
        [System.Xml.Serialization.XmlArrayItemAttribute("Sms", typeof(SmsType), IsNullable=false)]
        [System.Xml.Serialization.XmlArrayItemAttribute("Table", typeof(TableType), IsNullable=false)]
        [System.Xml.Serialization.XmlArrayItemAttribute("Telex", typeof(TelexType), IsNullable=false)]
        [System.Xml.Serialization.XmlArrayItemAttribute("Voice", typeof(VoiceType), IsNullable=false)]
        public object[] ReportAddress {
            get {
                return this.reportAddressField;
            }
            set {
                this.reportAddressField = value;
                this.RaisePropertyChanged("ReportAddress");
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=2)]
        public string ProgressReportTemplate {
            get {
                return this.progressReportTemplateField;
            }
            set {
                this.progressReportTemplateField = value;
                this.RaisePropertyChanged("ProgressReportTemplate");
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=3)]
        public string ProgressReportIntervals {
            get {
                return this.progressReportIntervalsField;
            }
            set {
                this.progressReportIntervalsField = value;
                this.RaisePropertyChanged("ProgressReportIntervals");
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=4)]
        public System.DateTime ProgressReportBase {
            get {
                return this.progressReportBaseField;
            }
            set {
                this.progressReportBaseField = value;
                this.RaisePropertyChanged("ProgressReportBase");
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool ProgressReportBaseSpecified {
            get {
                return this.progressReportBaseFieldSpecified;
            }
            set {
                this.progressReportBaseFieldSpecified = value;
                this.RaisePropertyChanged("ProgressReportBaseSpecified");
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
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://ws.zenrero.com/JobSubmit/2011/01")]
    public class EmailOptionsType : object, System.ComponentModel.INotifyPropertyChanged {
        
        private EncodableStringType subjectField;
        
        private string deliveryRetryPatternField;
        
        private SegmentType[] emailJobExtensionsField;

        public EncodableStringType Subject {
            get {
                return this.subjectField;
            }
            set {
                this.subjectField = value;
                this.RaisePropertyChanged("Subject");
            }
        }
        
        public string DeliveryRetryPattern {
            get {
                return this.deliveryRetryPatternField;
            }
            set {
                this.deliveryRetryPatternField = value;
                this.RaisePropertyChanged("DeliveryRetryPattern");
            }
        }
        
        [System.Xml.Serialization.XmlArrayItemAttribute("Segment", IsNullable=false)]
        public SegmentType[] EmailJobExtensions {
            get {
                return this.emailJobExtensionsField;
            }
            set {
                this.emailJobExtensionsField = value;
                this.RaisePropertyChanged("EmailJobExtensions");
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
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://ws.zenrero.com/JobSubmit/2011/01")]
    public class MailMergeFaxOptionsType : object, System.ComponentModel.INotifyPropertyChanged {
        
        private EncodableStringType subjectField;
        
        private FaxPilotlineOptionType pilotlineField;
        
        private FaxModeType faxModeField;
        
        private bool faxModeFieldSpecified;
        
        private PageOrientationType pageOrientationField;
        
        private bool pageOrientationFieldSpecified;
        
        private FieldMappingTypeMap[] fieldMappingField;
        
        private string deliveryRetryPatternField;
        
        private SegmentType[] mailMergeFaxJobExtensionsField;

        public EncodableStringType Subject {
            get {
                return this.subjectField;
            }
            set {
                this.subjectField = value;
                this.RaisePropertyChanged("Subject");
            }
        }
        
        public FaxPilotlineOptionType Pilotline {
            get {
                return this.pilotlineField;
            }
            set {
                this.pilotlineField = value;
                this.RaisePropertyChanged("Pilotline");
            }
        }
        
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
        
        public PageOrientationType PageOrientation {
            get {
                return this.pageOrientationField;
            }
            set {
                this.pageOrientationField = value;
                this.RaisePropertyChanged("PageOrientation");
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool PageOrientationSpecified {
            get {
                return this.pageOrientationFieldSpecified;
            }
            set {
                this.pageOrientationFieldSpecified = value;
                this.RaisePropertyChanged("PageOrientationSpecified");
            }
        }
        
        [System.Xml.Serialization.XmlArrayItemAttribute("Map", IsNullable=false)]
        public FieldMappingTypeMap[] FieldMapping {
            get {
                return this.fieldMappingField;
            }
            set {
                this.fieldMappingField = value;
                this.RaisePropertyChanged("FieldMapping");
            }
        }
        
        public string DeliveryRetryPattern {
            get {
                return this.deliveryRetryPatternField;
            }
            set {
                this.deliveryRetryPatternField = value;
                this.RaisePropertyChanged("DeliveryRetryPattern");
            }
        }
        
        [System.Xml.Serialization.XmlArrayItemAttribute("Segment", IsNullable=false)]
        public SegmentType[] MailMergeFaxJobExtensions {
            get {
                return this.mailMergeFaxJobExtensionsField;
            }
            set {
                this.mailMergeFaxJobExtensionsField = value;
                this.RaisePropertyChanged("MailMergeFaxJobExtensions");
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
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://ws.zenrero.com/JobSubmit/2011/01")]
    public class FaxPilotlineOptionType : object, System.ComponentModel.INotifyPropertyChanged {
        
        private PilotlineStyleType pilotlineStyleField;
        
        private bool pilotlineStyleFieldSpecified;
        
        private string pilotlineTextField;

        [System.Xml.Serialization.XmlElementAttribute(Order=0)]
        public PilotlineStyleType PilotlineStyle {
            get {
                return this.pilotlineStyleField;
            }
            set {
                this.pilotlineStyleField = value;
                this.RaisePropertyChanged("PilotlineStyle");
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool PilotlineStyleSpecified {
            get {
                return this.pilotlineStyleFieldSpecified;
            }
            set {
                this.pilotlineStyleFieldSpecified = value;
                this.RaisePropertyChanged("PilotlineStyleSpecified");
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=1)]
        public string PilotlineText {
            get {
                return this.pilotlineTextField;
            }
            set {
                this.pilotlineTextField = value;
                this.RaisePropertyChanged("PilotlineText");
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
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://ws.zenrero.com/JobSubmit/2011/01")]
    public class SmsOptionsType : object, System.ComponentModel.INotifyPropertyChanged {
        
        private decimal expirationDaysField;
        
        private bool expirationDaysFieldSpecified;
        
        private string characterSetField;
        
        private string deliveryRetryPatternField;
        
        private SegmentType[] smsJobExtensionsField;

        public decimal ExpirationDays {
            get {
                return this.expirationDaysField;
            }
            set {
                this.expirationDaysField = value;
                this.RaisePropertyChanged("ExpirationDays");
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool ExpirationDaysSpecified {
            get {
                return this.expirationDaysFieldSpecified;
            }
            set {
                this.expirationDaysFieldSpecified = value;
                this.RaisePropertyChanged("ExpirationDaysSpecified");
            }
        }
        
        public string CharacterSet {
            get {
                return this.characterSetField;
            }
            set {
                this.characterSetField = value;
                this.RaisePropertyChanged("CharacterSet");
            }
        }
        
        public string DeliveryRetryPattern {
            get {
                return this.deliveryRetryPatternField;
            }
            set {
                this.deliveryRetryPatternField = value;
                this.RaisePropertyChanged("DeliveryRetryPattern");
            }
        }
        
        [System.Xml.Serialization.XmlArrayItemAttribute("Segment", IsNullable=false)]
        public SegmentType[] SmsJobExtensions {
            get {
                return this.smsJobExtensionsField;
            }
            set {
                this.smsJobExtensionsField = value;
                this.RaisePropertyChanged("SmsJobExtensions");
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
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://ws.zenrero.com/JobSubmit/2011/01")]
    public class CallControlType : object, System.ComponentModel.INotifyPropertyChanged {
        
        private string controlKeyActionField;
        
        private DTMFKey controlKeyField;
        
        private string controlKeyInfoField;

        [System.Xml.Serialization.XmlElementAttribute(Order=0)]
        public string ControlKeyAction {
            get {
                return this.controlKeyActionField;
            }
            set {
                this.controlKeyActionField = value;
                this.RaisePropertyChanged("ControlKeyAction");
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=1)]
        public DTMFKey ControlKey {
            get {
                return this.controlKeyField;
            }
            set {
                this.controlKeyField = value;
                this.RaisePropertyChanged("ControlKey");
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=2)]
        public string ControlKeyInfo {
            get {
                return this.controlKeyInfoField;
            }
            set {
                this.controlKeyInfoField = value;
                this.RaisePropertyChanged("ControlKeyInfo");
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
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://ws.zenrero.com/JobSubmit/2011/01")]
    public class CallControlOptionsType : object, System.ComponentModel.INotifyPropertyChanged {
        
        private bool useCallControlField;
        
        private bool useCallControlFieldSpecified;
        
        private string callControlMenuPositionField;
        
        private YesNo optOutConfirmationField;
        
        private bool optOutConfirmationFieldSpecified;
        
        private string optOutLevelField;
        
        private int pauseTimeoutField;
        
        private bool pauseTimeoutFieldSpecified;
        
        private int replayLimitField;
        
        private bool replayLimitFieldSpecified;
        
        private int rewindLimitField;
        
        private bool rewindLimitFieldSpecified;
        
        private int transferSilenceField;
        
        private bool transferSilenceFieldSpecified;
        
        private CallControlType[] callControlField;

        [System.Xml.Serialization.XmlElementAttribute(Order=0)]
        public bool UseCallControl {
            get {
                return this.useCallControlField;
            }
            set {
                this.useCallControlField = value;
                this.RaisePropertyChanged("UseCallControl");
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool UseCallControlSpecified {
            get {
                return this.useCallControlFieldSpecified;
            }
            set {
                this.useCallControlFieldSpecified = value;
                this.RaisePropertyChanged("UseCallControlSpecified");
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=1)]
        public string CallControlMenuPosition {
            get {
                return this.callControlMenuPositionField;
            }
            set {
                this.callControlMenuPositionField = value;
                this.RaisePropertyChanged("CallControlMenuPosition");
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=2)]
        public YesNo OptOutConfirmation {
            get {
                return this.optOutConfirmationField;
            }
            set {
                this.optOutConfirmationField = value;
                this.RaisePropertyChanged("OptOutConfirmation");
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool OptOutConfirmationSpecified {
            get {
                return this.optOutConfirmationFieldSpecified;
            }
            set {
                this.optOutConfirmationFieldSpecified = value;
                this.RaisePropertyChanged("OptOutConfirmationSpecified");
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=3)]
        public string OptOutLevel {
            get {
                return this.optOutLevelField;
            }
            set {
                this.optOutLevelField = value;
                this.RaisePropertyChanged("OptOutLevel");
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=4)]
        public int PauseTimeout {
            get {
                return this.pauseTimeoutField;
            }
            set {
                this.pauseTimeoutField = value;
                this.RaisePropertyChanged("PauseTimeout");
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool PauseTimeoutSpecified {
            get {
                return this.pauseTimeoutFieldSpecified;
            }
            set {
                this.pauseTimeoutFieldSpecified = value;
                this.RaisePropertyChanged("PauseTimeoutSpecified");
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=5)]
        public int ReplayLimit {
            get {
                return this.replayLimitField;
            }
            set {
                this.replayLimitField = value;
                this.RaisePropertyChanged("ReplayLimit");
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool ReplayLimitSpecified {
            get {
                return this.replayLimitFieldSpecified;
            }
            set {
                this.replayLimitFieldSpecified = value;
                this.RaisePropertyChanged("ReplayLimitSpecified");
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=6)]
        public int RewindLimit {
            get {
                return this.rewindLimitField;
            }
            set {
                this.rewindLimitField = value;
                this.RaisePropertyChanged("RewindLimit");
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool RewindLimitSpecified {
            get {
                return this.rewindLimitFieldSpecified;
            }
            set {
                this.rewindLimitFieldSpecified = value;
                this.RaisePropertyChanged("RewindLimitSpecified");
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=7)]
        public int TransferSilence {
            get {
                return this.transferSilenceField;
            }
            set {
                this.transferSilenceField = value;
                this.RaisePropertyChanged("TransferSilence");
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool TransferSilenceSpecified {
            get {
                return this.transferSilenceFieldSpecified;
            }
            set {
                this.transferSilenceFieldSpecified = value;
                this.RaisePropertyChanged("TransferSilenceSpecified");
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute("CallControl", Order=8)]
        public CallControlType[] CallControl {
            get {
                return this.callControlField;
            }
            set {
                this.callControlField = value;
                this.RaisePropertyChanged("CallControl");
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
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://ws.zenrero.com/JobSubmit/2011/01")]
    public class VoiceOptionsType : object, System.ComponentModel.INotifyPropertyChanged {
        
        private VoiceDeliveryMethodType voiceDeliveryMethodField;
        
        private bool voiceDeliveryMethodFieldSpecified;
        
        private YesNo recipientTimezoneOptionField;
        
        private bool recipientTimezoneOptionFieldSpecified;
        
        private string aNIField;
        
        private int forcePlayTimerField;
        
        private bool forcePlayTimerFieldSpecified;
        
        private CallControlOptionsType callControlOptionsField;
        
        private string deliveryRetryPatternField;
        
        private SegmentType[] voiceJobExtensionsField;

        public VoiceDeliveryMethodType VoiceDeliveryMethod {
            get {
                return this.voiceDeliveryMethodField;
            }
            set {
                this.voiceDeliveryMethodField = value;
                this.RaisePropertyChanged("VoiceDeliveryMethod");
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool VoiceDeliveryMethodSpecified {
            get {
                return this.voiceDeliveryMethodFieldSpecified;
            }
            set {
                this.voiceDeliveryMethodFieldSpecified = value;
                this.RaisePropertyChanged("VoiceDeliveryMethodSpecified");
            }
        }
        
        public YesNo RecipientTimezoneOption {
            get {
                return this.recipientTimezoneOptionField;
            }
            set {
                this.recipientTimezoneOptionField = value;
                this.RaisePropertyChanged("RecipientTimezoneOption");
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool RecipientTimezoneOptionSpecified {
            get {
                return this.recipientTimezoneOptionFieldSpecified;
            }
            set {
                this.recipientTimezoneOptionFieldSpecified = value;
                this.RaisePropertyChanged("RecipientTimezoneOptionSpecified");
            }
        }
        
        public string ANI {
            get {
                return this.aNIField;
            }
            set {
                this.aNIField = value;
                this.RaisePropertyChanged("ANI");
            }
        }
        
        public int ForcePlayTimer {
            get {
                return this.forcePlayTimerField;
            }
            set {
                this.forcePlayTimerField = value;
                this.RaisePropertyChanged("ForcePlayTimer");
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool ForcePlayTimerSpecified {
            get {
                return this.forcePlayTimerFieldSpecified;
            }
            set {
                this.forcePlayTimerFieldSpecified = value;
                this.RaisePropertyChanged("ForcePlayTimerSpecified");
            }
        }
        
        public CallControlOptionsType CallControlOptions {
            get {
                return this.callControlOptionsField;
            }
            set {
                this.callControlOptionsField = value;
                this.RaisePropertyChanged("CallControlOptions");
            }
        }
        
        public string DeliveryRetryPattern {
            get {
                return this.deliveryRetryPatternField;
            }
            set {
                this.deliveryRetryPatternField = value;
                this.RaisePropertyChanged("DeliveryRetryPattern");
            }
        }
        
        [System.Xml.Serialization.XmlArrayItemAttribute("Segment", IsNullable=false)]
        public SegmentType[] VoiceJobExtensions {
            get {
                return this.voiceJobExtensionsField;
            }
            set {
                this.voiceJobExtensionsField = value;
                this.RaisePropertyChanged("VoiceJobExtensions");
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
