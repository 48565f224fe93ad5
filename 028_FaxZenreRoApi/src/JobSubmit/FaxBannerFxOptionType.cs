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
        public class FaxBannerFxOptionType : object, System.ComponentModel.INotifyPropertyChanged {
            
            private YesNo useBannerFxField;
            
            private bool useBannerFxFieldSpecified;
            
            private string bannerFxNameField;
            
            private FaxBannerFxPlacementType bannerFxPlacementField;
            
            private bool bannerFxPlacementFieldSpecified;
            
            private YesNo bannerFxOnCoverField;
            
            private bool bannerFxOnCoverFieldSpecified;
            
            [System.Xml.Serialization.XmlElementAttribute(Order=0)]
            public YesNo UseBannerFx {
                get {
                    return this.useBannerFxField;
                }
                set {
                    this.useBannerFxField = value;
                    this.RaisePropertyChanged("UseBannerFx");
                }
            }
            
            [System.Xml.Serialization.XmlIgnoreAttribute()]
            public bool UseBannerFxSpecified {
                get {
                    return this.useBannerFxFieldSpecified;
                }
                set {
                    this.useBannerFxFieldSpecified = value;
                    this.RaisePropertyChanged("UseBannerFxSpecified");
                }
            }
            
            [System.Xml.Serialization.XmlElementAttribute(Order=1)]
            public string BannerFxName {
                get {
                    return this.bannerFxNameField;
                }
                set {
                    this.bannerFxNameField = value;
                    this.RaisePropertyChanged("BannerFxName");
                }
            }
            
            [System.Xml.Serialization.XmlElementAttribute(Order=2)]
            public FaxBannerFxPlacementType BannerFxPlacement {
                get {
                    return this.bannerFxPlacementField;
                }
                set {
                    this.bannerFxPlacementField = value;
                    this.RaisePropertyChanged("BannerFxPlacement");
                }
            }
            
            [System.Xml.Serialization.XmlIgnoreAttribute()]
            public bool BannerFxPlacementSpecified {
                get {
                    return this.bannerFxPlacementFieldSpecified;
                }
                set {
                    this.bannerFxPlacementFieldSpecified = value;
                    this.RaisePropertyChanged("BannerFxPlacementSpecified");
                }
            }
            
            [System.Xml.Serialization.XmlElementAttribute(Order=3)]
            public YesNo BannerFxOnCover {
                get {
                    return this.bannerFxOnCoverField;
                }
                set {
                    this.bannerFxOnCoverField = value;
                    this.RaisePropertyChanged("BannerFxOnCover");
                }
            }
            
            [System.Xml.Serialization.XmlIgnoreAttribute()]
            public bool BannerFxOnCoverSpecified {
                get {
                    return this.bannerFxOnCoverFieldSpecified;
                }
                set {
                    this.bannerFxOnCoverFieldSpecified = value;
                    this.RaisePropertyChanged("BannerFxOnCoverSpecified");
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
