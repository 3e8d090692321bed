namespace GardeVia.Tagging.Argos.Service {
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.6.79.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(csvRequestType))]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://service.dataxmldistribution.argos.cls.fr/types")]
    public partial class xmlRequestType : baseRequestType {
        private bool displayLocationField;

        private bool displayLocationFieldSpecified;

        private bool displayDiagnosticField;

        private bool displayDiagnosticFieldSpecified;

        private bool displayMessageField;

        private bool displayMessageFieldSpecified;

        private bool displayCollectField;

        private bool displayCollectFieldSpecified;

        private bool displayRawDataField;

        private bool displayRawDataFieldSpecified;

        private bool displaySensorField;

        private bool displaySensorFieldSpecified;

        private argDistribType argDistribField;

        private bool argDistribFieldSpecified;

        private bool displayImageLocationField;

        private bool displayImageLocationFieldSpecified;

        private bool displayHexIdField;

        private bool displayHexIdFieldSpecified;

        [System.Xml.Serialization.XmlElementAttribute(Order=0)]
        public bool displayLocation {
            get {
                return this.displayLocationField;
            }
            set {
                this.displayLocationField = value;
                this.RaisePropertyChanged("displayLocation");
            }
        }

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool displayLocationSpecified {
            get {
                return this.displayLocationFieldSpecified;
            }
            set {
                this.displayLocationFieldSpecified = value;
                this.RaisePropertyChanged("displayLocationSpecified");
            }
        }

        [System.Xml.Serialization.XmlElementAttribute(Order=1)]
        public bool displayDiagnostic {
            get {
                return this.displayDiagnosticField;
            }
            set {
                this.displayDiagnosticField = value;
                this.RaisePropertyChanged("displayDiagnostic");
            }
        }

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool displayDiagnosticSpecified {
            get {
                return this.displayDiagnosticFieldSpecified;
            }
            set {
                this.displayDiagnosticFieldSpecified = value;
                this.RaisePropertyChanged("displayDiagnosticSpecified");
            }
        }

        [System.Xml.Serialization.XmlElementAttribute(Order=2)]
        public bool displayMessage {
            get {
                return this.displayMessageField;
            }
            set {
                this.displayMessageField = value;
                this.RaisePropertyChanged("displayMessage");
            }
        }

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool displayMessageSpecified {
            get {
                return this.displayMessageFieldSpecified;
            }
            set {
                this.displayMessageFieldSpecified = value;
                this.RaisePropertyChanged("displayMessageSpecified");
            }
        }

        [System.Xml.Serialization.XmlElementAttribute(Order=3)]
        public bool displayCollect {
            get {
                return this.displayCollectField;
            }
            set {
                this.displayCollectField = value;
                this.RaisePropertyChanged("displayCollect");
            }
        }

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool displayCollectSpecified {
            get {
                return this.displayCollectFieldSpecified;
            }
            set {
                this.displayCollectFieldSpecified = value;
                this.RaisePropertyChanged("displayCollectSpecified");
            }
        }

        [System.Xml.Serialization.XmlElementAttribute(Order=4)]
        public bool displayRawData {
            get {
                return this.displayRawDataField;
            }
            set {
                this.displayRawDataField = value;
                this.RaisePropertyChanged("displayRawData");
            }
        }

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool displayRawDataSpecified {
            get {
                return this.displayRawDataFieldSpecified;
            }
            set {
                this.displayRawDataFieldSpecified = value;
                this.RaisePropertyChanged("displayRawDataSpecified");
            }
        }

        [System.Xml.Serialization.XmlElementAttribute(Order=5)]
        public bool displaySensor {
            get {
                return this.displaySensorField;
            }
            set {
                this.displaySensorField = value;
                this.RaisePropertyChanged("displaySensor");
            }
        }

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool displaySensorSpecified {
            get {
                return this.displaySensorFieldSpecified;
            }
            set {
                this.displaySensorFieldSpecified = value;
                this.RaisePropertyChanged("displaySensorSpecified");
            }
        }

        [System.Xml.Serialization.XmlElementAttribute(Order=6)]
        public argDistribType argDistrib {
            get {
                return this.argDistribField;
            }
            set {
                this.argDistribField = value;
                this.RaisePropertyChanged("argDistrib");
            }
        }

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool argDistribSpecified {
            get {
                return this.argDistribFieldSpecified;
            }
            set {
                this.argDistribFieldSpecified = value;
                this.RaisePropertyChanged("argDistribSpecified");
            }
        }

        [System.Xml.Serialization.XmlElementAttribute(Order=7)]
        public bool displayImageLocation {
            get {
                return this.displayImageLocationField;
            }
            set {
                this.displayImageLocationField = value;
                this.RaisePropertyChanged("displayImageLocation");
            }
        }

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool displayImageLocationSpecified {
            get {
                return this.displayImageLocationFieldSpecified;
            }
            set {
                this.displayImageLocationFieldSpecified = value;
                this.RaisePropertyChanged("displayImageLocationSpecified");
            }
        }

        [System.Xml.Serialization.XmlElementAttribute(Order=8)]
        public bool displayHexId {
            get {
                return this.displayHexIdField;
            }
            set {
                this.displayHexIdField = value;
                this.RaisePropertyChanged("displayHexId");
            }
        }

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool displayHexIdSpecified {
            get {
                return this.displayHexIdFieldSpecified;
            }
            set {
                this.displayHexIdFieldSpecified = value;
                this.RaisePropertyChanged("displayHexIdSpecified");
            }
        }
    }
}
