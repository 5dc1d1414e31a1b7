namespace VcLicenseServerModule.LicenseService2 {
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    public class ClientServiceClient : System.ServiceModel.ClientBase<IClientService>, IClientService {
        public ClientServiceClient() {
        }
        
        public ClientServiceClient(string endpointConfigurationName) : 
                base(endpointConfigurationName) {
        }
        
        public ClientServiceClient(string endpointConfigurationName, string remoteAddress) : 
                base(endpointConfigurationName, remoteAddress) {
        }
        
        public ClientServiceClient(string endpointConfigurationName, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(endpointConfigurationName, remoteAddress) {
        }
        
        public ClientServiceClient(System.ServiceModel.Channels.Binding binding, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(binding, remoteAddress) {
        }
        
        public ProductKeyInfo QueryProductKey(string computerId, string productKey) {
            return base.Channel.QueryProductKey(computerId, productKey);
        }
        
        public System.Threading.Tasks.Task<ProductKeyInfo> QueryProductKeyAsync(string computerId, string productKey) {
            return base.Channel.QueryProductKeyAsync(computerId, productKey);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        QueryProductKey2Response IClientService.QueryProductKey2(QueryProductKey2Request request) {
            return base.Channel.QueryProductKey2(request);
        }
        
        public OperationResult QueryProductKey2(string computerId, string productKey, out ProductKeyInfo productKeyInfo) {
            QueryProductKey2Request inValue = new QueryProductKey2Request();
            inValue.computerId = computerId;
            inValue.productKey = productKey;
            QueryProductKey2Response retVal = ((IClientService)(this)).QueryProductKey2(inValue);
            productKeyInfo = retVal.productKeyInfo;
            return retVal.QueryProductKey2Result;
        }
        
        public System.Threading.Tasks.Task<QueryProductKey2Response> QueryProductKey2Async(QueryProductKey2Request request) {
            return base.Channel.QueryProductKey2Async(request);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        QueryProductKey3Response IClientService.QueryProductKey3(QueryProductKey3Request request) {
            return base.Channel.QueryProductKey3(request);
        }
        
        public OperationResult QueryProductKey3(string computerId, string productKey, out ProductKeyInfo2 productKeyInfo) {
            QueryProductKey3Request inValue = new QueryProductKey3Request();
            inValue.computerId = computerId;
            inValue.productKey = productKey;
            QueryProductKey3Response retVal = ((IClientService)(this)).QueryProductKey3(inValue);
            productKeyInfo = retVal.productKeyInfo;
            return retVal.QueryProductKey3Result;
        }
        
        public System.Threading.Tasks.Task<QueryProductKey3Response> QueryProductKey3Async(QueryProductKey3Request request) {
            return base.Channel.QueryProductKey3Async(request);
        }
        
        public string PutRequest(string computerId, string requestId, char[] data) {
            return base.Channel.PutRequest(computerId, requestId, data);
        }
        
        public System.Threading.Tasks.Task<string> PutRequestAsync(string computerId, string requestId, char[] data) {
            return base.Channel.PutRequestAsync(computerId, requestId, data);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        PutRequest2Response IClientService.PutRequest2(PutRequest2Request request) {
            return base.Channel.PutRequest2(request);
        }
        
        public OperationResult PutRequest2(string computerId, string requestId, char[] data, out string newRequestId) {
            PutRequest2Request inValue = new PutRequest2Request();
            inValue.computerId = computerId;
            inValue.requestId = requestId;
            inValue.data = data;
            PutRequest2Response retVal = ((IClientService)(this)).PutRequest2(inValue);
            newRequestId = retVal.newRequestId;
            return retVal.PutRequest2Result;
        }
        
        public System.Threading.Tasks.Task<PutRequest2Response> PutRequest2Async(PutRequest2Request request) {
            return base.Channel.PutRequest2Async(request);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        PutRequest3Response IClientService.PutRequest3(PutRequest3Request request) {
            return base.Channel.PutRequest3(request);
        }
        
        public OperationResult PutRequest3(string computerId, string requestId, int startIndex, char[] data, out string newRequestId) {
            PutRequest3Request inValue = new PutRequest3Request();
            inValue.computerId = computerId;
            inValue.requestId = requestId;
            inValue.startIndex = startIndex;
            inValue.data = data;
            PutRequest3Response retVal = ((IClientService)(this)).PutRequest3(inValue);
            newRequestId = retVal.newRequestId;
            return retVal.PutRequest3Result;
        }
        
        public System.Threading.Tasks.Task<PutRequest3Response> PutRequest3Async(PutRequest3Request request) {
            return base.Channel.PutRequest3Async(request);
        }
        
        public RequestResult ProcessRequest(string computerId, string requestId) {
            return base.Channel.ProcessRequest(computerId, requestId);
        }
        
        public System.Threading.Tasks.Task<RequestResult> ProcessRequestAsync(string computerId, string requestId) {
            return base.Channel.ProcessRequestAsync(computerId, requestId);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        ProcessRequest2Response IClientService.ProcessRequest2(ProcessRequest2Request request) {
            return base.Channel.ProcessRequest2(request);
        }
        
        public OperationResult ProcessRequest2(string computerId, string requestId, out RequestResult requestResult) {
            ProcessRequest2Request inValue = new ProcessRequest2Request();
            inValue.computerId = computerId;
            inValue.requestId = requestId;
            ProcessRequest2Response retVal = ((IClientService)(this)).ProcessRequest2(inValue);
            requestResult = retVal.requestResult;
            return retVal.ProcessRequest2Result;
        }
        
        public System.Threading.Tasks.Task<ProcessRequest2Response> ProcessRequest2Async(ProcessRequest2Request request) {
            return base.Channel.ProcessRequest2Async(request);
        }
        
        public ResultData GetResult(string computerId, string requestId, int startIndex, int maxCount) {
            return base.Channel.GetResult(computerId, requestId, startIndex, maxCount);
        }
        
        public System.Threading.Tasks.Task<ResultData> GetResultAsync(string computerId, string requestId, int startIndex, int maxCount) {
            return base.Channel.GetResultAsync(computerId, requestId, startIndex, maxCount);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        GetResult2Response IClientService.GetResult2(GetResult2Request request) {
            return base.Channel.GetResult2(request);
        }
        
        public OperationResult GetResult2(string computerId, string requestId, int startIndex, int maxCount, out ResultData resultData) {
            GetResult2Request inValue = new GetResult2Request();
            inValue.computerId = computerId;
            inValue.requestId = requestId;
            inValue.startIndex = startIndex;
            inValue.maxCount = maxCount;
            GetResult2Response retVal = ((IClientService)(this)).GetResult2(inValue);
            resultData = retVal.resultData;
            return retVal.GetResult2Result;
        }
        
        public System.Threading.Tasks.Task<GetResult2Response> GetResult2Async(GetResult2Request request) {
            return base.Channel.GetResult2Async(request);
        }
        
        public RegistrationInfo GetRegistrationInfo(string computerId, string emailAddress, string password) {
            return base.Channel.GetRegistrationInfo(computerId, emailAddress, password);
        }
        
        public System.Threading.Tasks.Task<RegistrationInfo> GetRegistrationInfoAsync(string computerId, string emailAddress, string password) {
            return base.Channel.GetRegistrationInfoAsync(computerId, emailAddress, password);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        GetRegistrationInfo2Response IClientService.GetRegistrationInfo2(GetRegistrationInfo2Request request) {
            return base.Channel.GetRegistrationInfo2(request);
        }
        
        public OperationResult GetRegistrationInfo2(string computerId, string emailAddress, string password, out RegistrationInfo registrationInfo) {
            GetRegistrationInfo2Request inValue = new GetRegistrationInfo2Request();
            inValue.computerId = computerId;
            inValue.emailAddress = emailAddress;
            inValue.password = password;
            GetRegistrationInfo2Response retVal = ((IClientService)(this)).GetRegistrationInfo2(inValue);
            registrationInfo = retVal.registrationInfo;
            return retVal.GetRegistrationInfo2Result;
        }
        
        public System.Threading.Tasks.Task<GetRegistrationInfo2Response> GetRegistrationInfo2Async(GetRegistrationInfo2Request request) {
            return base.Channel.GetRegistrationInfo2Async(request);
        }
        
        public void RegisterUser(string computerId, string emailAddress, string password, RegistrationMode registrationMode, RegistrationInfo registrationInfo, string[] productKeys) {
            base.Channel.RegisterUser(computerId, emailAddress, password, registrationMode, registrationInfo, productKeys);
        }
        
        public System.Threading.Tasks.Task RegisterUserAsync(string computerId, string emailAddress, string password, RegistrationMode registrationMode, RegistrationInfo registrationInfo, string[] productKeys) {
            return base.Channel.RegisterUserAsync(computerId, emailAddress, password, registrationMode, registrationInfo, productKeys);
        }
        
        public OperationResult RegisterUser2(string computerId, string emailAddress, string password, RegistrationMode registrationMode, RegistrationInfo registrationInfo, string[] productKeys) {
            return base.Channel.RegisterUser2(computerId, emailAddress, password, registrationMode, registrationInfo, productKeys);
        }
        
        public System.Threading.Tasks.Task<OperationResult> RegisterUser2Async(string computerId, string emailAddress, string password, RegistrationMode registrationMode, RegistrationInfo registrationInfo, string[] productKeys) {
            return base.Channel.RegisterUser2Async(computerId, emailAddress, password, registrationMode, registrationInfo, productKeys);
        }
    }
}
