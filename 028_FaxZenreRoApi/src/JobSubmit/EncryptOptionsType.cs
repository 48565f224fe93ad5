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
        public class EncryptOptionsType : object, System.ComponentModel.INotifyPropertyChanged {
            
            private bool encryptDocField;
            
            private bool encryptDocFieldSpecified;
            
            private bool encryptReportDocField;
            
            private bool encryptReportDocFieldSpecified;
            
            private bool encryptRecipientListField;
            
            private bool encryptRecipientListFieldSpecified;
            
            [System.Xml.Serialization.XmlElementAttribute(Order=0)]
            public bool EncryptDoc {
                get {
                    return this.encryptDocField;
                }
                set {
                    this.encryptDocField = value;
                    this.RaisePropertyChanged("EncryptDoc");
                }
            }
            
            [System.Xml.Serialization.XmlIgnoreAttribute()]
            public bool EncryptDocSpecified {
                get {
                    return this.encryptDocFieldSpecified;
                }
                set {
                    this.encryptDocFieldSpecified = value;
                    this.RaisePropertyChanged("EncryptDocSpecified");
                }
            }
            
            [System.Xml.Serialization.XmlElementAttribute(Order=1)]
            public bool EncryptReportDoc {
                get {
                    return this.encryptReportDocField;
                }
                set {
                    this.encryptReportDocField = value;
                    this.RaisePropertyChanged("EncryptReportDoc");
                }
            }
            
            [System.Xml.Serialization.XmlIgnoreAttribute()]
            public bool EncryptReportDocSpecified {
                get {
                    return this.encryptReportDocFieldSpecified;
                }
                set {
                    this.encryptReportDocFieldSpecified = value;
                    this.RaisePropertyChanged("EncryptReportDocSpecified");
                }
            }
            
            [System.Xml.Serialization.XmlElementAttribute(Order=2)]
            public bool EncryptRecipientList {
                get {
                    return this.encryptRecipientListField;
                }
                set {
                    this.encryptRecipientListField = value;
                    this.RaisePropertyChanged("EncryptRecipientList");
                }
            }
            
            [System.Xml.Serialization.XmlIgnoreAttribute()]
            public bool EncryptRecipientListSpecified {
                get {
                    return this.encryptRecipientListFieldSpecified;
                }
                set {
                    this.encryptRecipientListFieldSpecified = value;
                    this.RaisePropertyChanged("EncryptRecipientListSpecified");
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
