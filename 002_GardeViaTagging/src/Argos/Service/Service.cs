namespace GardeVia.Tagging.Argos.Service {
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.6.79.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://service.dataxmldistribution.argos.cls.fr/types")]
    public class csvRequestType : xmlRequestType {
        
        private bool showHeaderField;
        
        private bool showHeaderFieldSpecified;
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order=0)]
        public bool showHeader {
            get {
                return this.showHeaderField;
            }
            set {
                this.showHeaderField = value;
                this.RaisePropertyChanged("showHeader");
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool showHeaderSpecified {
            get {
                return this.showHeaderFieldSpecified;
            }
            set {
                this.showHeaderFieldSpecified = value;
                this.RaisePropertyChanged("showHeaderSpecified");
            }
        }
    }
}


namespace GardeVia.Tagging.Argos.Service {
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    public class DixServicePortTypeClient : System.ServiceModel.ClientBase<DixServicePortType>, DixServicePortType {
        public DixServicePortTypeClient() {
        }
        
        public DixServicePortTypeClient(string endpointConfigurationName) : 
                base(endpointConfigurationName) {
        }
        
        public DixServicePortTypeClient(string endpointConfigurationName, string remoteAddress) : 
                base(endpointConfigurationName, remoteAddress) {
        }
        
        public DixServicePortTypeClient(string endpointConfigurationName, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(endpointConfigurationName, remoteAddress) {
        }
        
        public DixServicePortTypeClient(System.ServiceModel.Channels.Binding binding, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(binding, remoteAddress) {
        }
        
        public getCsvResponse getCsv(getCsvRequest request) {
            return base.Channel.getCsv(request);
        }
        
        public System.Threading.Tasks.Task<getCsvResponse> getCsvAsync(getCsvRequest request) {
            return base.Channel.getCsvAsync(request);
        }
        
        public getStreamXmlResponse getStreamXml(getStreamXmlRequest request) {
            return base.Channel.getStreamXml(request);
        }
        
        public System.Threading.Tasks.Task<getStreamXmlResponse> getStreamXmlAsync(getStreamXmlRequest request) {
            return base.Channel.getStreamXmlAsync(request);
        }
        
        public getKmlResponse getKml(getKmlRequest request) {
            return base.Channel.getKml(request);
        }
        
        public System.Threading.Tasks.Task<getKmlResponse> getKmlAsync(getKmlRequest request) {
            return base.Channel.getKmlAsync(request);
        }
        
        public getXmlResponse getXml(getXmlRequest request) {
            return base.Channel.getXml(request);
        }
        
        public System.Threading.Tasks.Task<getXmlResponse> getXmlAsync(getXmlRequest request) {
            return base.Channel.getXmlAsync(request);
        }
        
        public getXsdResponse getXsd(getXsdRequest request) {
            return base.Channel.getXsd(request);
        }
        
        public System.Threading.Tasks.Task<getXsdResponse> getXsdAsync(getXsdRequest request) {
            return base.Channel.getXsdAsync(request);
        }
        
        public getPlatformListResponse getPlatformList(getPlatformListRequest request) {
            return base.Channel.getPlatformList(request);
        }
        
        public System.Threading.Tasks.Task<getPlatformListResponse> getPlatformListAsync(getPlatformListRequest request) {
            return base.Channel.getPlatformListAsync(request);
        }
        
        public getObsCsvResponse getObsCsv(getObsCsvRequest request) {
            return base.Channel.getObsCsv(request);
        }
        
        public System.Threading.Tasks.Task<getObsCsvResponse> getObsCsvAsync(getObsCsvRequest request) {
            return base.Channel.getObsCsvAsync(request);
        }
        
        public getObsCsvResponse getObsXml(getObsCsvRequest request) {
            return base.Channel.getObsXml(request);
        }
        
        public System.Threading.Tasks.Task<getObsCsvResponse> getObsXmlAsync(getObsCsvRequest request) {
            return base.Channel.getObsXmlAsync(request);
        }
        
        public getAopResponse getAop(getAopRequest request) {
            return base.Channel.getAop(request);
        }
        
        public System.Threading.Tasks.Task<getAopResponse> getAopAsync(getAopRequest request) {
            return base.Channel.getAopAsync(request);
        }
        
        public sendMessageResponse sendMessage(sendMessageRequest request) {
            return base.Channel.sendMessage(request);
        }
        
        public System.Threading.Tasks.Task<sendMessageResponse> sendMessageAsync(sendMessageRequest request) {
            return base.Channel.sendMessageAsync(request);
        }
        
        public consultMessageResponse consultMessage(consultMessageRequest request) {
            return base.Channel.consultMessage(request);
        }
        
        public System.Threading.Tasks.Task<consultMessageResponse> consultMessageAsync(consultMessageRequest request) {
            return base.Channel.consultMessageAsync(request);
        }
    }
}
