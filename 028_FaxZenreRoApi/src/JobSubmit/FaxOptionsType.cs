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
        public class FaxOptionsType : object, System.ComponentModel.INotifyPropertyChanged {
            
            private FaxCoversheetOptionType faxCoversheetField;
            
            private EncodableStringType subjectField;
            
            private FaxPilotlineOptionType pilotlineField;
            
            private FaxBannerFxOptionType bannerFXField;
            
            private FaxModeType faxModeField;
            
            private bool faxModeFieldSpecified;
            
            private string letterheadField;
            
            private PageOrientationType pageOrientationField;
            
            private bool pageOrientationFieldSpecified;
            
            private string deliveryRetryPatternField;
            
            private SegmentType[] faxJobExtensionsField;
            
            public FaxCoversheetOptionType FaxCoversheet {
                get {
                    return this.faxCoversheetField;
                }
                set {
                    this.faxCoversheetField = value;
                    this.RaisePropertyChanged("FaxCoversheet");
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
            
            public FaxPilotlineOptionType Pilotline {
                get {
                    return this.pilotlineField;
                }
                set {
                    this.pilotlineField = value;
                    this.RaisePropertyChanged("Pilotline");
                }
            }
            
            public FaxBannerFxOptionType BannerFX {
                get {
                    return this.bannerFXField;
                }
                set {
                    this.bannerFXField = value;
                    this.RaisePropertyChanged("BannerFX");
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
            
            public string Letterhead {
                get {
                    return this.letterheadField;
                }
                set {
                    this.letterheadField = value;
                    this.RaisePropertyChanged("Letterhead");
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
            public SegmentType[] FaxJobExtensions {
                get {
                    return this.faxJobExtensionsField;
                }
                set {
                    this.faxJobExtensionsField = value;
                    this.RaisePropertyChanged("FaxJobExtensions");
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
