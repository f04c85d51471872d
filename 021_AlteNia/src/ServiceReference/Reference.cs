namespace AlteNia.ServiceReference {
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.ServiceModel.MessageContract(WrapperName="TransQtherQZYMonData", WrapperNamespace="http://tempuri.org/", IsWrapped=true)]
    public partial class TransQtherQZYMonDataRequest {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://tempuri.org/", Order=0)]
        public string userName;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://tempuri.org/", Order=1)]
        public string passWord;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://tempuri.org/", Order=2)]
        [System.Xml.Serialization.XmlElementAttribute(DataType="base64Binary")]
        public byte[] fileByte;
        
        public TransQtherQZYMonDataRequest() {
        }
        
        public TransQtherQZYMonDataRequest(string userName, string passWord, byte[] fileByte) {
            this.userName = userName;
            this.passWord = passWord;
            this.fileByte = fileByte;
        }
    }
}


namespace AlteNia.ServiceReference {
    
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.ServiceModel.MessageContract(WrapperName="TransQtherQZYMonDataResponse", WrapperNamespace="http://tempuri.org/", IsWrapped=true)]
    public partial class TransQtherQZYMonDataResponse {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://tempuri.org/", Order=0)]
        public string TransQtherQZYMonDataResult;
        
        public TransQtherQZYMonDataResponse() {
        }
        
        public TransQtherQZYMonDataResponse(string TransQtherQZYMonDataResult) {
            this.TransQtherQZYMonDataResult = TransQtherQZYMonDataResult;
        }
    }
}
