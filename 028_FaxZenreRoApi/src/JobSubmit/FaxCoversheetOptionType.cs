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
        public class FaxCoversheetOptionType : object, System.ComponentModel.INotifyPropertyChanged {
            
            private YesNo useCoversheetField;
            
            private string coversheetNameField;
            
            private EncodableStringType coversheetToField;
            
            private EncodableStringType coversheetFromField;
            
            private EncodableStringType coversheetAttnField;
            
            public YesNo UseCoversheet {
                get {
                    return this.useCoversheetField;
                }
                set {
                    this.useCoversheetField = value;
                    this.RaisePropertyChanged("UseCoversheet");
                }
            }
            
            public string CoversheetName {
                get {
                    return this.coversheetNameField;
                }
                set {
                    this.coversheetNameField = value;
                    this.RaisePropertyChanged("CoversheetName");
                }
            }
            
            public EncodableStringType CoversheetTo {
                get {
                    return this.coversheetToField;
                }
                set {
                    this.coversheetToField = value;
                    this.RaisePropertyChanged("CoversheetTo");
                }
            }
            
            public EncodableStringType CoversheetFrom {
                get {
                    return this.coversheetFromField;
                }
                set {
                    this.coversheetFromField = value;
                    this.RaisePropertyChanged("CoversheetFrom");
                }
            }
            
            public EncodableStringType CoversheetAttn {
                get {
                    return this.coversheetAttnField;
                }
                set {
                    this.coversheetAttnField = value;
                    this.RaisePropertyChanged("CoversheetAttn");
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
