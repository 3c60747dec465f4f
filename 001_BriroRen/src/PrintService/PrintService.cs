namespace BriroRen.PrintService {
    using System.Runtime.Serialization;
    using System.ServiceModel;
    
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.Runtime.Serialization.DataContractAttribute(Name="PrintWithDataRequestBody", Namespace="http://www.tempuri.org/")]
    public class PrintWithDataRequestBody {
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=0)]
        public string strAccess_Key;
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=1)]
        public string strPrinterIP;
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=2)]
        public string strTemplateName;
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=3)]
        public string strXmlOrJsonData;
        
        public PrintWithDataRequestBody() {
        }
        
        public PrintWithDataRequestBody(string strAccess_Key, string strPrinterIP, string strTemplateName, string strXmlOrJsonData) {
            this.strAccess_Key = strAccess_Key;
            this.strPrinterIP = strPrinterIP;
            this.strTemplateName = strTemplateName;
            this.strXmlOrJsonData = strXmlOrJsonData;
        }
    }

    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    public class ServiceSoapClient : System.ServiceModel.ClientBase<ServiceSoap>, ServiceSoap {
        
        public ServiceSoapClient() {
        }
        
        public ServiceSoapClient(string endpointConfigurationName) : 
                base(endpointConfigurationName) {
        }
        
        public ServiceSoapClient(string endpointConfigurationName, string remoteAddress) : 
                base(endpointConfigurationName, remoteAddress) {
        }
        
        public ServiceSoapClient(string endpointConfigurationName, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(endpointConfigurationName, remoteAddress) {
        }
        
        public ServiceSoapClient(System.ServiceModel.Channels.Binding binding, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(binding, remoteAddress) {
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        TestResponse ServiceSoap.Test(TestRequest request) {
            return base.Channel.Test(request);
        }
        
        public string Test(string strAccess_Key) {
            TestRequest inValue = new TestRequest();
            inValue.Body = new TestRequestBody();
            inValue.Body.strAccess_Key = strAccess_Key;
            TestResponse retVal = ((ServiceSoap)(this)).Test(inValue);
            return retVal.Body.TestResult;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.Threading.Tasks.Task<TestResponse> ServiceSoap.TestAsync(TestRequest request) {
            return base.Channel.TestAsync(request);
        }
        
        public System.Threading.Tasks.Task<TestResponse> TestAsync(string strAccess_Key) {
            TestRequest inValue = new TestRequest();
            inValue.Body = new TestRequestBody();
            inValue.Body.strAccess_Key = strAccess_Key;
            return ((ServiceSoap)(this)).TestAsync(inValue);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        PrintWithDataResponse ServiceSoap.PrintWithData(PrintWithDataRequest request) {
            return base.Channel.PrintWithData(request);
        }
        
        public string PrintWithData(string strAccess_Key, string strPrinterIP, string strTemplateName, string strXmlOrJsonData) {
            PrintWithDataRequest inValue = new PrintWithDataRequest();
            inValue.Body = new PrintWithDataRequestBody();
            inValue.Body.strAccess_Key = strAccess_Key;
            inValue.Body.strPrinterIP = strPrinterIP;
            inValue.Body.strTemplateName = strTemplateName;
            inValue.Body.strXmlOrJsonData = strXmlOrJsonData;
            PrintWithDataResponse retVal = ((ServiceSoap)(this)).PrintWithData(inValue);
            return retVal.Body.PrintWithDataResult;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.Threading.Tasks.Task<PrintWithDataResponse> ServiceSoap.PrintWithDataAsync(PrintWithDataRequest request) {
            return base.Channel.PrintWithDataAsync(request);
        }
        
        public System.Threading.Tasks.Task<PrintWithDataResponse> PrintWithDataAsync(string strAccess_Key, string strPrinterIP, string strTemplateName, string strXmlOrJsonData) {
            PrintWithDataRequest inValue = new PrintWithDataRequest();
            inValue.Body = new PrintWithDataRequestBody();
            inValue.Body.strAccess_Key = strAccess_Key;
            inValue.Body.strPrinterIP = strPrinterIP;
            inValue.Body.strTemplateName = strTemplateName;
            inValue.Body.strXmlOrJsonData = strXmlOrJsonData;
            return ((ServiceSoap)(this)).PrintWithDataAsync(inValue);
        }
    }
}
