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
        public class WeekDayIntervalType : object, System.ComponentModel.INotifyPropertyChanged {
            
            private string intervalBeginField;
            
            private string intervalEndField;
            
            private WeekDayType weekDayField;
            
            private bool weekDayFieldSpecified;
            
            [System.Xml.Serialization.XmlElementAttribute(Order=0)]
            public string IntervalBegin {
                get {
                    return this.intervalBeginField;
                }
                set {
                    this.intervalBeginField = value;
                    this.RaisePropertyChanged("IntervalBegin");
                }
            }
            
            [System.Xml.Serialization.XmlElementAttribute(Order=1)]
            public string IntervalEnd {
                get {
                    return this.intervalEndField;
                }
                set {
                    this.intervalEndField = value;
                    this.RaisePropertyChanged("IntervalEnd");
                }
            }
            
            [System.Xml.Serialization.XmlAttributeAttribute()]
            public WeekDayType weekDay {
                get {
                    return this.weekDayField;
                }
                set {
                    this.weekDayField = value;
                    this.RaisePropertyChanged("weekDay");
                }
            }
            
            [System.Xml.Serialization.XmlIgnoreAttribute()]
            public bool weekDaySpecified {
                get {
                    return this.weekDayFieldSpecified;
                }
                set {
                    this.weekDayFieldSpecified = value;
                    this.RaisePropertyChanged("weekDaySpecified");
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
