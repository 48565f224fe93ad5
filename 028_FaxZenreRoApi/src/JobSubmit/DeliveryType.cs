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
        public class DeliveryType : object, System.ComponentModel.INotifyPropertyChanged {
            
            private ScheduleType scheduleField;
            
            private bool scheduleFieldSpecified;
            
            private System.DateTime startTimeField;
            
            private bool startTimeFieldSpecified;
            
            private System.DateTime stopTimeField;
            
            private bool stopTimeFieldSpecified;
            
            public ScheduleType Schedule {
                get {
                    return this.scheduleField;
                }
                set {
                    this.scheduleField = value;
                    this.RaisePropertyChanged("Schedule");
                }
            }
            
            [System.Xml.Serialization.XmlIgnoreAttribute()]
            public bool ScheduleSpecified {
                get {
                    return this.scheduleFieldSpecified;
                }
                set {
                    this.scheduleFieldSpecified = value;
                    this.RaisePropertyChanged("ScheduleSpecified");
                }
            }
            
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
            
            public System.DateTime StopTime {
                get {
                    return this.stopTimeField;
                }
                set {
                    this.stopTimeField = value;
                    this.RaisePropertyChanged("StopTime");
                }
            }
            
            [System.Xml.Serialization.XmlIgnoreAttribute()]
            public bool StopTimeSpecified {
                get {
                    return this.stopTimeFieldSpecified;
                }
                set {
                    this.stopTimeFieldSpecified = value;
                    this.RaisePropertyChanged("StopTimeSpecified");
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
