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
        public class DeDuplicateType : object, System.ComponentModel.INotifyPropertyChanged {
            
            private DeDuplicateFieldType[] deDuplicateFieldField;
            
            private DeDupOptionType deDupOptionField;
            
            private bool deDupOptionFieldSpecified;
            
            [System.Xml.Serialization.XmlElementAttribute("DeDuplicateField", Order=0)]
            public DeDuplicateFieldType[] DeDuplicateField {
                get {
                    return this.deDuplicateFieldField;
                }
                set {
                    this.deDuplicateFieldField = value;
                    this.RaisePropertyChanged("DeDuplicateField");
                }
            }
            
            [System.Xml.Serialization.XmlAttributeAttribute()]
            public DeDupOptionType deDupOption {
                get {
                    return this.deDupOptionField;
                }
                set {
                    this.deDupOptionField = value;
                    this.RaisePropertyChanged("deDupOption");
                }
            }
            
            [System.Xml.Serialization.XmlIgnoreAttribute()]
            public bool deDupOptionSpecified {
                get {
                    return this.deDupOptionFieldSpecified;
                }
                set {
                    this.deDupOptionFieldSpecified = value;
                    this.RaisePropertyChanged("deDupOptionSpecified");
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
