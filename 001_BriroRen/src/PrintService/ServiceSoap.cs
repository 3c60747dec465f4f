namespace BriroRen.PrintService {
    
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.ServiceContractAttribute(Namespace="http://www.tempuri.org/", ConfigurationName="PrintService.ServiceSoap")]
    public interface ServiceSoap {
        
        // CODEGEN: Generating message contract since the operation Test is neither RPC nor document wrapped.
        [System.ServiceModel.OperationContractAttribute(Action="http://www.tempuri.org/Test", ReplyAction="*")]
        BriroRen.PrintService.TestResponse Test(BriroRen.PrintService.TestRequest request);
        
        // CODEGEN: Generating message contract since the operation Test is neither RPC nor document wrapped.
        [System.ServiceModel.OperationContractAttribute(Action="http://www.tempuri.org/Test", ReplyAction="*")]
        System.Threading.Tasks.Task<BriroRen.PrintService.TestResponse> TestAsync(BriroRen.PrintService.TestRequest request);
        
        // CODEGEN: Generating message contract since the operation PrintWithData is neither RPC
        // nor document wrapped.
        [System.ServiceModel.OperationContractAttribute(Action="http://www.tempuri.org/PrintWithData", ReplyAction="*")]
        BriroRen.PrintService.PrintWithDataResponse PrintWithData(BriroRen.PrintService.PrintWithDataRequest request);
        
        // CODEGEN: Generating message contract since the operation PrintWithData is neither RPC
        // nor document wrapped.
        [System.ServiceModel.OperationContractAttribute(Action="http://www.tempuri.org/PrintWithData", ReplyAction="*")]
        System.Threading.Tasks.Task<BriroRen.PrintService.PrintWithDataResponse> PrintWithDataAsync(BriroRen.PrintService.PrintWithDataRequest request);
    }
}
