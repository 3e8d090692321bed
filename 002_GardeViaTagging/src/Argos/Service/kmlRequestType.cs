namespace GardeVia.Tagging.Argos.Service {
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.6.79.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://service.dataxmldistribution.argos.cls.fr/types")]
    public partial class kmlRequestType : baseRequestType {
        private bool displayDescriptionField;

        private bool displayDescriptionFieldSpecified;

        private bool displayDiagnosticField;

        private bool displayDiagnosticFieldSpecified;

        [System.Xml.Serialization.XmlElementAttribute(Order=0)]
        public bool displayDescription {
            get {
                return this.displayDescriptionField;
            }
            set {
                this.displayDescriptionField = value;
                this.RaisePropertyChanged("displayDescription");
            }
        }

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool displayDescriptionSpecified {
            get {
                return this.displayDescriptionFieldSpecified;
            }
            set {
                this.displayDescriptionFieldSpecified = value;
                this.RaisePropertyChanged("displayDescriptionSpecified");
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
    }
}
