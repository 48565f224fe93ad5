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
        public class DatafeedOptionsType : object, System.ComponentModel.INotifyPropertyChanged {
            
            private DDSProcessType itemField;
            
            [System.Xml.Serialization.XmlElementAttribute("DDSProcess", Order=0)]
            public DDSProcessType Item {
                get {
                    return this.itemField;
                }
                set {
                    this.itemField = value;
                    this.RaisePropertyChanged("Item");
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
