using System;
using System.ComponentModel;
using System.Xml.Serialization;

namespace Fax.ZenreRoApi.JobSubmit
{
        [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://ws.zenrero.com/JobSubmit/2011/01")]
        [System.Diagnostics.DebuggerStepThroughAttribute()]
        [System.ComponentModel.DesignerCategoryAttribute("code")]
        [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.0.30319.17929")]
        [System.SerializableAttribute()]
        public class EnhancedEmailOptionsType : object, System.ComponentModel.INotifyPropertyChanged {
            
            private decimal expirationDaysField;
            
            private bool expirationDaysFieldSpecified;
            
            private EncodableStringType subjectField;
            
            private YesNo autoSendFriendField;
            
            private bool autoSendFriendFieldSpecified;
            
            private string characterSetField;
            
            private string pullPasswordField;
            
            private string fromAddressField;
            
            private string fromDisplayNameField;
            
            private string replyToField;
            
            private HTMLOpenTrackingType hTMLOpenTrackingField;
            
            private bool hTMLOpenTrackingFieldSpecified;
            
            private string passwordLifetimeField;
            
            private string deliveryRetryPatternField;
            
            private SegmentType[] enhancedEmailJobExtensionsField;
            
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
            
            public EncodableStringType Subject {
                get {
                    return this.subjectField;
                }
                set {
                    this.subjectField = value;
                    this.RaisePropertyChanged("Subject");
                }
            }
            
            public YesNo AutoSendFriend {
                get {
                    return this.autoSendFriendField;
                }
                set {
                    this.autoSendFriendField = value;
                    this.RaisePropertyChanged("AutoSendFriend");
                }
            }
            
            [System.Xml.Serialization.XmlIgnoreAttribute()]
            public bool AutoSendFriendSpecified {
                get {
                    return this.autoSendFriendFieldSpecified;
                }
                set {
                    this.autoSendFriendFieldSpecified = value;
                    this.RaisePropertyChanged("AutoSendFriendSpecified");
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
            
            public string PullPassword {
                get {
                    return this.pullPasswordField;
                }
                set {
                    this.pullPasswordField = value;
                    this.RaisePropertyChanged("PullPassword");
                }
            }
            
            public string FromAddress {
                get {
                    return this.fromAddressField;
                }
                set {
                    this.fromAddressField = value;
                    this.RaisePropertyChanged("FromAddress");
                }
            }
            
            public string FromDisplayName {
                get {
                    return this.fromDisplayNameField;
                }
                set {
                    this.fromDisplayNameField = value;
                    this.RaisePropertyChanged("FromDisplayName");
                }
            }
            
            public string ReplyTo {
                get {
                    return this.replyToField;
                }
                set {
                    this.replyToField = value;
                    this.RaisePropertyChanged("ReplyTo");
                }
            }
            
            public HTMLOpenTrackingType HTMLOpenTracking {
                get {
                    return this.hTMLOpenTrackingField;
                }
                set {
                    this.hTMLOpenTrackingField = value;
                    this.RaisePropertyChanged("HTMLOpenTracking");
                }
            }
            
            [System.Xml.Serialization.XmlIgnoreAttribute()]
            public bool HTMLOpenTrackingSpecified {
                get {
                    return this.hTMLOpenTrackingFieldSpecified;
                }
                set {
                    this.hTMLOpenTrackingFieldSpecified = value;
                    this.RaisePropertyChanged("HTMLOpenTrackingSpecified");
                }
            }
            
            [System.Xml.Serialization.XmlElementAttribute(DataType="integer")]
            public string PasswordLifetime {
                get {
                    return this.passwordLifetimeField;
                }
                set {
                    this.passwordLifetimeField = value;
                    this.RaisePropertyChanged("PasswordLifetime");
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
            public SegmentType[] EnhancedEmailJobExtensions {
                get {
                    return this.enhancedEmailJobExtensionsField;
                }
                set {
                    this.enhancedEmailJobExtensionsField = value;
                    this.RaisePropertyChanged("EnhancedEmailJobExtensions");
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
