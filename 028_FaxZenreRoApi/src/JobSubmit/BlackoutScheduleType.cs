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
        public class BlackoutScheduleType : object, System.ComponentModel.INotifyPropertyChanged {
            
            private WeekDayIntervalType[] weekDayIntervalField;
            
            private BlackoutAddressType addrTypeField;
            
            private bool addrTypeFieldSpecified;
            
            [System.Xml.Serialization.XmlElementAttribute("WeekDayInterval", Order=0)]
            public WeekDayIntervalType[] WeekDayInterval {
                get {
                    return this.weekDayIntervalField;
                }
                set {
                    this.weekDayIntervalField = value;
                    this.RaisePropertyChanged("WeekDayInterval");
                }
            }
            
            [System.Xml.Serialization.XmlAttributeAttribute()]
            public BlackoutAddressType addrType {
                get {
                    return this.addrTypeField;
                }
                set {
                    this.addrTypeField = value;
                    this.RaisePropertyChanged("addrType");
                }
            }
            
            [System.Xml.Serialization.XmlIgnoreAttribute()]
            public bool addrTypeSpecified {
                get {
                    return this.addrTypeFieldSpecified;
                }
                set {
                    this.addrTypeFieldSpecified = value;
                    this.RaisePropertyChanged("addrTypeSpecified");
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
