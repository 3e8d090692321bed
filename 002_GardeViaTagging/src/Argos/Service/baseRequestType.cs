namespace GardeVia.Tagging.Argos.Service {
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(kmlRequestType))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(xmlRequestType))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(csvRequestType))]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.6.79.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://service.dataxmldistribution.argos.cls.fr/types")]
    public partial class baseRequestType : object, System.ComponentModel.INotifyPropertyChanged {

        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

        protected void RaisePropertyChanged(string propertyName) {
            System.ComponentModel.PropertyChangedEventHandler propertyChanged = this.PropertyChanged;
            if ((propertyChanged != null)) {
                propertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
            }
        }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.6.79.0")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://service.dataxmldistribution.argos.cls.fr/types")]
    public enum argDistribType {

        /// <remarks/>
        all,

        /// <remarks/>
        best,
    }
}
