namespace GardeVia.Tagging.Argos.Service {
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.ServiceContractAttribute(Namespace="http://service.dataxmldistribution.argos.cls.fr/types", ConfigurationName="GardeVia.Tagging.Argos.Service.DixServicePortType")]
    public interface DixServicePortType {
        
        [System.ServiceModel.OperationContractAttribute(Action="getCsv", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        getCsvResponse getCsv(getCsvRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="getCsv", ReplyAction="*")]
        System.Threading.Tasks.Task<getCsvResponse> getCsvAsync(getCsvRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="getStreamXml", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        getStreamXmlResponse getStreamXml(getStreamXmlRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="getStreamXml", ReplyAction="*")]
        System.Threading.Tasks.Task<getStreamXmlResponse> getStreamXmlAsync(getStreamXmlRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="getKml", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        getKmlResponse getKml(getKmlRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="getKml", ReplyAction="*")]
        System.Threading.Tasks.Task<getKmlResponse> getKmlAsync(getKmlRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="getXml", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        getXmlResponse getXml(getXmlRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="getXml", ReplyAction="*")]
        System.Threading.Tasks.Task<getXmlResponse> getXmlAsync(getXmlRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="getXsd", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        getXsdResponse getXsd(getXsdRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="getXsd", ReplyAction="*")]
        System.Threading.Tasks.Task<getXsdResponse> getXsdAsync(getXsdRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="getPlatformList", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        getPlatformListResponse getPlatformList(getPlatformListRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="getPlatformList", ReplyAction="*")]
        System.Threading.Tasks.Task<getPlatformListResponse> getPlatformListAsync(getPlatformListRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="getObsCsv", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        getObsCsvResponse getObsCsv(getObsCsvRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="getObsCsv", ReplyAction="*")]
        System.Threading.Tasks.Task<getObsCsvResponse> getObsCsvAsync(getObsCsvRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="getObsXml", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        getObsCsvResponse getObsXml(getObsCsvRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="getObsXml", ReplyAction="*")]
        System.Threading.Tasks.Task<getObsCsvResponse> getObsXmlAsync(getObsCsvRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="getAop", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        getAopResponse getAop(getAopRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="getAop", ReplyAction="*")]
        System.Threading.Tasks.Task<getAopResponse> getAopAsync(getAopRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="sendMessage", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        sendMessageResponse sendMessage(sendMessageRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="sendMessage", ReplyAction="*")]
        System.Threading.Tasks.Task<sendMessageResponse> sendMessageAsync(sendMessageRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="consultMessage", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        consultMessageResponse consultMessage(consultMessageRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="consultMessage", ReplyAction="*")]
        System.Threading.Tasks.Task<consultMessageResponse> consultMessageAsync(consultMessageRequest request);
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class getCsvRequest {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://service.dataxmldistribution.argos.cls.fr/types", Order=0)]
        public csvRequestType csvRequest;
        
        public getCsvRequest() {
        }
        
        public getCsvRequest(csvRequestType csvRequest) {
            this.csvRequest = csvRequest;
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class getCsvResponse {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://service.dataxmldistribution.argos.cls.fr/types", Order=0)]
        public string csvResponse;
        
        public getCsvResponse() {
        }
        
        public getCsvResponse(string csvResponse) {
            this.csvResponse = csvResponse;
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class getStreamXmlRequest {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://service.dataxmldistribution.argos.cls.fr/types", Order=0)]
        public xmlRequestType xmlRequest;
        
        public getStreamXmlRequest() {
        }
        
        public getStreamXmlRequest(xmlRequestType xmlRequest) {
            this.xmlRequest = xmlRequest;
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class getStreamXmlResponse {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://service.dataxmldistribution.argos.cls.fr/types", Order=0)]
        public string streamXmlResponse;
        
        public getStreamXmlResponse() {
        }
        
        public getStreamXmlResponse(string streamXmlResponse) {
            this.streamXmlResponse = streamXmlResponse;
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class getKmlRequest {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://service.dataxmldistribution.argos.cls.fr/types", Order=0)]
        public kmlRequestType kmlRequest;
        
        public getKmlRequest() {
        }
        
        public getKmlRequest(kmlRequestType kmlRequest) {
            this.kmlRequest = kmlRequest;
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class getKmlResponse {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://service.dataxmldistribution.argos.cls.fr/types", Order=0)]
        public string kmlResponse;
        
        public getKmlResponse() {
        }
        
        public getKmlResponse(string kmlResponse) {
            this.kmlResponse = kmlResponse;
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class getXmlRequest {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://service.dataxmldistribution.argos.cls.fr/types", Order=0)]
        public xmlRequestType xmlRequest;
        
        public getXmlRequest() {
        }
        
        public getXmlRequest(xmlRequestType xmlRequest) {
            this.xmlRequest = xmlRequest;
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class getXmlResponse {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://service.dataxmldistribution.argos.cls.fr/types", Order=0)]
        public string xmlResponse;
        
        public getXmlResponse() {
        }
        
        public getXmlResponse(string xmlResponse) {
            this.xmlResponse = xmlResponse;
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class getXsdRequest {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://service.dataxmldistribution.argos.cls.fr/types", Order=0)]
        public baseRequestType xsdRequest;
        
        public getXsdRequest() {
        }
        
        public getXsdRequest(baseRequestType xsdRequest) {
            this.xsdRequest = xsdRequest;
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class getXsdResponse {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://service.dataxmldistribution.argos.cls.fr/types", Order=0)]
        public string xsdResponse;
        
        public getXsdResponse() {
        }
        
        public getXsdResponse(string xsdResponse) {
            this.xsdResponse = xsdResponse;
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class getPlatformListRequest {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://service.dataxmldistribution.argos.cls.fr/types", Order=0)]
        public baseRequestType platformListRequest;
        
        public getPlatformListRequest() {
        }
        
        public getPlatformListRequest(baseRequestType platformListRequest) {
            this.platformListRequest = platformListRequest;
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class getPlatformListResponse {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://service.dataxmldistribution.argos.cls.fr/types", Order=0)]
        public string platformListResponse;
        
        public getPlatformListResponse() {
        }
        
        public getPlatformListResponse(string platformListResponse) {
            this.platformListResponse = platformListResponse;
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class getObsCsvRequest {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://service.dataxmldistribution.argos.cls.fr/types", Order=0)]
        public csvRequestType obsRequest;
        
        public getObsCsvRequest() {
        }
        
        public getObsCsvRequest(csvRequestType obsRequest) {
            this.obsRequest = obsRequest;
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class getObsCsvResponse {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://service.dataxmldistribution.argos.cls.fr/types", Order=0)]
        public string obsResponse;
        
        public getObsCsvResponse() {
        }
        
        public getObsCsvResponse(string obsResponse) {
            this.obsResponse = obsResponse;
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class getAopRequest {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://service.dataxmldistribution.argos.cls.fr/types", Order=0)]
        public baseRequestType aopRequest;
        
        public getAopRequest() {
        }
        
        public getAopRequest(baseRequestType aopRequest) {
            this.aopRequest = aopRequest;
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class getAopResponse {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://service.dataxmldistribution.argos.cls.fr/types", Order=0)]
        public string aopResponse;
        
        public getAopResponse() {
        }
        
        public getAopResponse(string aopResponse) {
            this.aopResponse = aopResponse;
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class sendMessageRequest {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://service.dataxmldistribution.argos.cls.fr/types", Order=0)]
        public string messageRequest;
        
        public sendMessageRequest() {
        }
        
        public sendMessageRequest(string messageRequest) {
            this.messageRequest = messageRequest;
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class sendMessageResponse {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://service.dataxmldistribution.argos.cls.fr/types", Order=0)]
        public string messageResponse;
        
        public sendMessageResponse() {
        }
        
        public sendMessageResponse(string messageResponse) {
            this.messageResponse = messageResponse;
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class consultMessageRequest {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://service.dataxmldistribution.argos.cls.fr/types", Order=0)]
        public baseRequestType consultRequest;
        
        public consultMessageRequest() {
        }
        
        public consultMessageRequest(baseRequestType consultRequest) {
            this.consultRequest = consultRequest;
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class consultMessageResponse {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://service.dataxmldistribution.argos.cls.fr/types", Order=0)]
        public string consultResponse;
        
        public consultMessageResponse() {
        }
        
        public consultMessageResponse(string consultResponse) {
            this.consultResponse = consultResponse;
        }
    }
}
