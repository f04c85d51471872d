#pragma warning disable 1591

namespace AlteNia.ServiceReference {
    
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.ServiceModel.MessageContractAttribute(WrapperName="TransQtherQZYCfgToServer", WrapperNamespace="http://tempuri.org/", IsWrapped=true)]
    public class TransQtherQZYCfgToServerRequest {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://tempuri.org/", Order=0)]
        public string userName;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://tempuri.org/", Order=1)]
        public string passWord;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://tempuri.org/", Order=2)]
        public string netName;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://tempuri.org/", Order=3)]
        [System.Xml.Serialization.XmlElementAttribute(DataType="base64Binary")]
        public byte[] fileByte;
        
        public TransQtherQZYCfgToServerRequest() {
        }
        
        public TransQtherQZYCfgToServerRequest(string userName, string passWord, string netName, byte[] fileByte) {
            this.userName = userName;
            this.passWord = passWord;
            this.netName = netName;
            this.fileByte = fileByte;
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.ServiceModel.MessageContractAttribute(WrapperName="TransQtherQZYCfgToServerResponse", WrapperNamespace="http://tempuri.org/", IsWrapped=true)]
    public class TransQtherQZYCfgToServerResponse {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://tempuri.org/", Order=0)]
        public string TransQtherQZYCfgToServerResult;
        
        public TransQtherQZYCfgToServerResponse() {
        }
        
        public TransQtherQZYCfgToServerResponse(string TransQtherQZYCfgToServerResult) {
            this.TransQtherQZYCfgToServerResult = TransQtherQZYCfgToServerResult;
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.ServiceContractAttribute(ConfigurationName="ServiceReference.TransQtherQZYDataSoap")]
    public interface TransQtherQZYDataSoap {
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/TransQtherQZYMonData", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        TransQtherQZYMonDataResponse TransQtherQZYMonData(TransQtherQZYMonDataRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/TransQtherQZYMonData", ReplyAction="*")]
        System.Threading.Tasks.Task<TransQtherQZYMonDataResponse> TransQtherQZYMonDataAsync(TransQtherQZYMonDataRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/TransQtherQZYCfgToServer", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        TransQtherQZYCfgToServerResponse TransQtherQZYCfgToServer(TransQtherQZYCfgToServerRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/TransQtherQZYCfgToServer", ReplyAction="*")]
        System.Threading.Tasks.Task<TransQtherQZYCfgToServerResponse> TransQtherQZYCfgToServerAsync(TransQtherQZYCfgToServerRequest request);
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    public class TransQtherQZYDataSoapClient : System.ServiceModel.ClientBase<TransQtherQZYDataSoap>, TransQtherQZYDataSoap {
        
        public TransQtherQZYDataSoapClient() {
        }
        
        public TransQtherQZYDataSoapClient(string endpointConfigurationName) : 
                base(endpointConfigurationName) {
        }
        
        public TransQtherQZYDataSoapClient(string endpointConfigurationName, string remoteAddress) : 
                base(endpointConfigurationName, remoteAddress) {
        }
        
        public TransQtherQZYDataSoapClient(string endpointConfigurationName, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(endpointConfigurationName, remoteAddress) {
        }
        
        public TransQtherQZYDataSoapClient(System.ServiceModel.Channels.Binding binding, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(binding, remoteAddress) {
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        TransQtherQZYMonDataResponse TransQtherQZYDataSoap.TransQtherQZYMonData(TransQtherQZYMonDataRequest request) {
            return base.Channel.TransQtherQZYMonData(request);
        }
        
        public string TransQtherQZYMonData(string userName, string passWord, byte[] fileByte) {
            TransQtherQZYMonDataRequest inValue = new TransQtherQZYMonDataRequest();
            inValue.userName = userName;
            inValue.passWord = passWord;
            inValue.fileByte = fileByte;
            TransQtherQZYMonDataResponse retVal = ((TransQtherQZYDataSoap)(this)).TransQtherQZYMonData(inValue);
            return retVal.TransQtherQZYMonDataResult;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.Threading.Tasks.Task<TransQtherQZYMonDataResponse> TransQtherQZYDataSoap.TransQtherQZYMonDataAsync(TransQtherQZYMonDataRequest request) {
            return base.Channel.TransQtherQZYMonDataAsync(request);
        }
        
        public System.Threading.Tasks.Task<TransQtherQZYMonDataResponse> TransQtherQZYMonDataAsync(string userName, string passWord, byte[] fileByte) {
            TransQtherQZYMonDataRequest inValue = new TransQtherQZYMonDataRequest();
            inValue.userName = userName;
            inValue.passWord = passWord;
            inValue.fileByte = fileByte;
            return ((TransQtherQZYDataSoap)(this)).TransQtherQZYMonDataAsync(inValue);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        TransQtherQZYCfgToServerResponse TransQtherQZYDataSoap.TransQtherQZYCfgToServer(TransQtherQZYCfgToServerRequest request) {
            return base.Channel.TransQtherQZYCfgToServer(request);
        }
        
        public string TransQtherQZYCfgToServer(string userName, string passWord, string netName, byte[] fileByte) {
            TransQtherQZYCfgToServerRequest inValue = new TransQtherQZYCfgToServerRequest();
            inValue.userName = userName;
            inValue.passWord = passWord;
            inValue.netName = netName;
            inValue.fileByte = fileByte;
            TransQtherQZYCfgToServerResponse retVal = ((TransQtherQZYDataSoap)(this)).TransQtherQZYCfgToServer(inValue);
            return retVal.TransQtherQZYCfgToServerResult;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.Threading.Tasks.Task<TransQtherQZYCfgToServerResponse> TransQtherQZYDataSoap.TransQtherQZYCfgToServerAsync(TransQtherQZYCfgToServerRequest request) {
            return base.Channel.TransQtherQZYCfgToServerAsync(request);
        }
        
        public System.Threading.Tasks.Task<TransQtherQZYCfgToServerResponse> TransQtherQZYCfgToServerAsync(string userName, string passWord, string netName, byte[] fileByte) {
            TransQtherQZYCfgToServerRequest inValue = new TransQtherQZYCfgToServerRequest();
            inValue.userName = userName;
            inValue.passWord = passWord;
            inValue.netName = netName;
            inValue.fileByte = fileByte;
            return ((TransQtherQZYDataSoap)(this)).TransQtherQZYCfgToServerAsync(inValue);
        }
    }
}
#pragma warning restore 1591
