namespace VcLicenseServerModule.LicenseService2 {
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Name="OperationResult", Namespace="http://telvevo.com/licensor/clientservice/")]
    [System.SerializableAttribute()]
    public partial class OperationResult : object, System.Runtime.Serialization.IExtensibleDataObject, System.ComponentModel.INotifyPropertyChanged {
        
        [System.NonSerializedAttribute()]
        private System.Runtime.Serialization.ExtensionDataObject extensionDataField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string MessageField;
        
        private VcLicenseServerModule.Enum.OperationResultType TypeField;
        
        [System.ComponentModel.BrowsableAttribute(false)]
        public System.Runtime.Serialization.ExtensionDataObject ExtensionData {
            get {
                return this.extensionDataField;
            }
            set {
                this.extensionDataField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string Message {
            get {
                return this.MessageField;
            }
            set {
                if ((object.ReferenceEquals(this.MessageField, value) != true)) {
                    this.MessageField = value;
                    this.RaisePropertyChanged("Message");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public VcLicenseServerModule.Enum.OperationResultType Type {
            get {
                return this.TypeField;
            }
            set {
                if ((this.TypeField.Equals(value) != true)) {
                    this.TypeField = value;
                    this.RaisePropertyChanged("Type");
                }
            }
        }
        
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
        
        protected void RaisePropertyChanged(string propertyName) {
            System.ComponentModel.PropertyChangedEventHandler propertyChanged = this.PropertyChanged;
            if ((propertyChanged != null)) {
                propertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
            }
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Name="ProductKeyInfo", Namespace="http://telvevo.com/licensor/clientservice/")]
    [System.SerializableAttribute()]
    public partial class ProductKeyInfo : object, System.Runtime.Serialization.IExtensibleDataObject, System.ComponentModel.INotifyPropertyChanged {
        
        [System.NonSerializedAttribute()]
        private System.Runtime.Serialization.ExtensionDataObject extensionDataField;
        
        private System.Nullable<System.DateTime> ExpirationDateField;
        
        private int LicenseCountField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string ProductNameField;
        
        [System.ComponentModel.BrowsableAttribute(false)]
        public System.Runtime.Serialization.ExtensionDataObject ExtensionData {
            get {
                return this.extensionDataField;
            }
            set {
                this.extensionDataField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public System.Nullable<System.DateTime> ExpirationDate {
            get {
                return this.ExpirationDateField;
            }
            set {
                if ((this.ExpirationDateField.Equals(value) != true)) {
                    this.ExpirationDateField = value;
                    this.RaisePropertyChanged("ExpirationDate");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public int LicenseCount {
            get {
                return this.LicenseCountField;
            }
            set {
                if ((this.LicenseCountField.Equals(value) != true)) {
                    this.LicenseCountField = value;
                    this.RaisePropertyChanged("LicenseCount");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string ProductName {
            get {
                return this.ProductNameField;
            }
            set {
                if ((object.ReferenceEquals(this.ProductNameField, value) != true)) {
                    this.ProductNameField = value;
                    this.RaisePropertyChanged("ProductName");
                }
            }
        }
        
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
        
        protected void RaisePropertyChanged(string propertyName) {
            System.ComponentModel.PropertyChangedEventHandler propertyChanged = this.PropertyChanged;
            if ((propertyChanged != null)) {
                propertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
            }
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Name="ProductKeyInfo2", Namespace="http://telvevo.com/licensor/clientservice/")]
    [System.SerializableAttribute()]
    public partial class ProductKeyInfo2 : object, System.Runtime.Serialization.IExtensibleDataObject, System.ComponentModel.INotifyPropertyChanged {
        
        [System.NonSerializedAttribute()]
        private System.Runtime.Serialization.ExtensionDataObject extensionDataField;
        
        private System.Nullable<int> ActivationPeriodField;
        
        private System.Nullable<System.DateTime> ExpirationDateField;
        
        private int LicenseCountField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string ProductNameField;
        
        [System.ComponentModel.BrowsableAttribute(false)]
        public System.Runtime.Serialization.ExtensionDataObject ExtensionData {
            get {
                return this.extensionDataField;
            }
            set {
                this.extensionDataField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public System.Nullable<int> ActivationPeriod {
            get {
                return this.ActivationPeriodField;
            }
            set {
                if ((this.ActivationPeriodField.Equals(value) != true)) {
                    this.ActivationPeriodField = value;
                    this.RaisePropertyChanged("ActivationPeriod");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public System.Nullable<System.DateTime> ExpirationDate {
            get {
                return this.ExpirationDateField;
            }
            set {
                if ((this.ExpirationDateField.Equals(value) != true)) {
                    this.ExpirationDateField = value;
                    this.RaisePropertyChanged("ExpirationDate");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public int LicenseCount {
            get {
                return this.LicenseCountField;
            }
            set {
                if ((this.LicenseCountField.Equals(value) != true)) {
                    this.LicenseCountField = value;
                    this.RaisePropertyChanged("LicenseCount");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string ProductName {
            get {
                return this.ProductNameField;
            }
            set {
                if ((object.ReferenceEquals(this.ProductNameField, value) != true)) {
                    this.ProductNameField = value;
                    this.RaisePropertyChanged("ProductName");
                }
            }
        }
        
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
        
        protected void RaisePropertyChanged(string propertyName) {
            System.ComponentModel.PropertyChangedEventHandler propertyChanged = this.PropertyChanged;
            if ((propertyChanged != null)) {
                propertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
            }
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Name="RequestResult", Namespace="http://telvevo.com/licensor/clientservice/")]
    [System.SerializableAttribute()]
    public partial class RequestResult : object, System.Runtime.Serialization.IExtensibleDataObject, System.ComponentModel.INotifyPropertyChanged {
        
        [System.NonSerializedAttribute()]
        private System.Runtime.Serialization.ExtensionDataObject extensionDataField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string ResultField;
        
        private ResultType TypeField;
        
        [System.ComponentModel.BrowsableAttribute(false)]
        public System.Runtime.Serialization.ExtensionDataObject ExtensionData {
            get {
                return this.extensionDataField;
            }
            set {
                this.extensionDataField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string Result {
            get {
                return this.ResultField;
            }
            set {
                if ((object.ReferenceEquals(this.ResultField, value) != true)) {
                    this.ResultField = value;
                    this.RaisePropertyChanged("Result");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public ResultType Type {
            get {
                return this.TypeField;
            }
            set {
                if ((this.TypeField.Equals(value) != true)) {
                    this.TypeField = value;
                    this.RaisePropertyChanged("Type");
                }
            }
        }
        
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
        
        protected void RaisePropertyChanged(string propertyName) {
            System.ComponentModel.PropertyChangedEventHandler propertyChanged = this.PropertyChanged;
            if ((propertyChanged != null)) {
                propertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Name="ResultType", Namespace="http://telvevo.com/licensor/clientservice/")]
    public enum ResultType : int {
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Yes,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        What,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        DontKnow,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        NoWay,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        NotNow,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        NotAnymore,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Argh,
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Name="ResultData", Namespace="http://telvevo.com/licensor/clientservice/")]
    [System.SerializableAttribute()]
    public partial class ResultData : object, System.Runtime.Serialization.IExtensibleDataObject, System.ComponentModel.INotifyPropertyChanged {
        
        [System.NonSerializedAttribute()]
        private System.Runtime.Serialization.ExtensionDataObject extensionDataField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private char[] DataField;
        
        private int TotalLengthField;
        
        [System.ComponentModel.BrowsableAttribute(false)]
        public System.Runtime.Serialization.ExtensionDataObject ExtensionData {
            get {
                return this.extensionDataField;
            }
            set {
                this.extensionDataField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public char[] Data {
            get {
                return this.DataField;
            }
            set {
                if ((object.ReferenceEquals(this.DataField, value) != true)) {
                    this.DataField = value;
                    this.RaisePropertyChanged("Data");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public int TotalLength {
            get {
                return this.TotalLengthField;
            }
            set {
                if ((this.TotalLengthField.Equals(value) != true)) {
                    this.TotalLengthField = value;
                    this.RaisePropertyChanged("TotalLength");
                }
            }
        }
        
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
        
        protected void RaisePropertyChanged(string propertyName) {
            System.ComponentModel.PropertyChangedEventHandler propertyChanged = this.PropertyChanged;
            if ((propertyChanged != null)) {
                propertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
            }
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Name="RegistrationInfo", Namespace="http://telvevo.com/licensor/clientservice/")]
    [System.SerializableAttribute()]
    public partial class RegistrationInfo : object, System.Runtime.Serialization.IExtensibleDataObject, System.ComponentModel.INotifyPropertyChanged {
        
        [System.NonSerializedAttribute()]
        private System.Runtime.Serialization.ExtensionDataObject extensionDataField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string CompanyField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string FirstNameField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string LastNameField;
        
        [System.ComponentModel.BrowsableAttribute(false)]
        public System.Runtime.Serialization.ExtensionDataObject ExtensionData {
            get {
                return this.extensionDataField;
            }
            set {
                this.extensionDataField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string Company {
            get {
                return this.CompanyField;
            }
            set {
                if ((object.ReferenceEquals(this.CompanyField, value) != true)) {
                    this.CompanyField = value;
                    this.RaisePropertyChanged("Company");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string FirstName {
            get {
                return this.FirstNameField;
            }
            set {
                if ((object.ReferenceEquals(this.FirstNameField, value) != true)) {
                    this.FirstNameField = value;
                    this.RaisePropertyChanged("FirstName");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string LastName {
            get {
                return this.LastNameField;
            }
            set {
                if ((object.ReferenceEquals(this.LastNameField, value) != true)) {
                    this.LastNameField = value;
                    this.RaisePropertyChanged("LastName");
                }
            }
        }
        
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
        
        protected void RaisePropertyChanged(string propertyName) {
            System.ComponentModel.PropertyChangedEventHandler propertyChanged = this.PropertyChanged;
            if ((propertyChanged != null)) {
                propertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Name="RegistrationMode", Namespace="http://telvevo.com/licensor/clientservice/")]
    public enum RegistrationMode : int {
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        NewUser,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        ExistingUser,
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.ServiceContractAttribute(Namespace="http://telvevo.com/licensor/clientservice/", ConfigurationName="LicenseService2.IClientService")]
    public interface IClientService {
        
        [System.ServiceModel.OperationContractAttribute(Action="http://telvevo.com/licensor/clientservice/IClientService/QueryProductKey", ReplyAction="http://telvevo.com/licensor/clientservice/IClientService/QueryProductKeyResponse")]
        ProductKeyInfo QueryProductKey(string computerId, string productKey);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://telvevo.com/licensor/clientservice/IClientService/QueryProductKey", ReplyAction="http://telvevo.com/licensor/clientservice/IClientService/QueryProductKeyResponse")]
        System.Threading.Tasks.Task<ProductKeyInfo> QueryProductKeyAsync(string computerId, string productKey);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://telvevo.com/licensor/clientservice/IClientService/QueryProductKey2", ReplyAction="http://telvevo.com/licensor/clientservice/IClientService/QueryProductKey2Response")]
        QueryProductKey2Response QueryProductKey2(QueryProductKey2Request request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://telvevo.com/licensor/clientservice/IClientService/QueryProductKey2", ReplyAction="http://telvevo.com/licensor/clientservice/IClientService/QueryProductKey2Response")]
        System.Threading.Tasks.Task<QueryProductKey2Response> QueryProductKey2Async(QueryProductKey2Request request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://telvevo.com/licensor/clientservice/IClientService/QueryProductKey3", ReplyAction="http://telvevo.com/licensor/clientservice/IClientService/QueryProductKey3Response")]
        QueryProductKey3Response QueryProductKey3(QueryProductKey3Request request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://telvevo.com/licensor/clientservice/IClientService/QueryProductKey3", ReplyAction="http://telvevo.com/licensor/clientservice/IClientService/QueryProductKey3Response")]
        System.Threading.Tasks.Task<QueryProductKey3Response> QueryProductKey3Async(QueryProductKey3Request request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://telvevo.com/licensor/clientservice/IClientService/PutRequest", ReplyAction="http://telvevo.com/licensor/clientservice/IClientService/PutRequestResponse")]
        string PutRequest(string computerId, string requestId, char[] data);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://telvevo.com/licensor/clientservice/IClientService/PutRequest", ReplyAction="http://telvevo.com/licensor/clientservice/IClientService/PutRequestResponse")]
        System.Threading.Tasks.Task<string> PutRequestAsync(string computerId, string requestId, char[] data);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://telvevo.com/licensor/clientservice/IClientService/PutRequest2", ReplyAction="http://telvevo.com/licensor/clientservice/IClientService/PutRequest2Response")]
        PutRequest2Response PutRequest2(PutRequest2Request request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://telvevo.com/licensor/clientservice/IClientService/PutRequest2", ReplyAction="http://telvevo.com/licensor/clientservice/IClientService/PutRequest2Response")]
        System.Threading.Tasks.Task<PutRequest2Response> PutRequest2Async(PutRequest2Request request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://telvevo.com/licensor/clientservice/IClientService/PutRequest3", ReplyAction="http://telvevo.com/licensor/clientservice/IClientService/PutRequest3Response")]
        PutRequest3Response PutRequest3(PutRequest3Request request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://telvevo.com/licensor/clientservice/IClientService/PutRequest3", ReplyAction="http://telvevo.com/licensor/clientservice/IClientService/PutRequest3Response")]
        System.Threading.Tasks.Task<PutRequest3Response> PutRequest3Async(PutRequest3Request request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://telvevo.com/licensor/clientservice/IClientService/ProcessRequest", ReplyAction="http://telvevo.com/licensor/clientservice/IClientService/ProcessRequestResponse")]
        RequestResult ProcessRequest(string computerId, string requestId);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://telvevo.com/licensor/clientservice/IClientService/ProcessRequest", ReplyAction="http://telvevo.com/licensor/clientservice/IClientService/ProcessRequestResponse")]
        System.Threading.Tasks.Task<RequestResult> ProcessRequestAsync(string computerId, string requestId);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://telvevo.com/licensor/clientservice/IClientService/ProcessRequest2", ReplyAction="http://telvevo.com/licensor/clientservice/IClientService/ProcessRequest2Response")]
        ProcessRequest2Response ProcessRequest2(ProcessRequest2Request request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://telvevo.com/licensor/clientservice/IClientService/ProcessRequest2", ReplyAction="http://telvevo.com/licensor/clientservice/IClientService/ProcessRequest2Response")]
        System.Threading.Tasks.Task<ProcessRequest2Response> ProcessRequest2Async(ProcessRequest2Request request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://telvevo.com/licensor/clientservice/IClientService/GetResult", ReplyAction="http://telvevo.com/licensor/clientservice/IClientService/GetResultResponse")]
        ResultData GetResult(string computerId, string requestId, int startIndex, int maxCount);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://telvevo.com/licensor/clientservice/IClientService/GetResult", ReplyAction="http://telvevo.com/licensor/clientservice/IClientService/GetResultResponse")]
        System.Threading.Tasks.Task<ResultData> GetResultAsync(string computerId, string requestId, int startIndex, int maxCount);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://telvevo.com/licensor/clientservice/IClientService/GetResult2", ReplyAction="http://telvevo.com/licensor/clientservice/IClientService/GetResult2Response")]
        GetResult2Response GetResult2(GetResult2Request request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://telvevo.com/licensor/clientservice/IClientService/GetResult2", ReplyAction="http://telvevo.com/licensor/clientservice/IClientService/GetResult2Response")]
        System.Threading.Tasks.Task<GetResult2Response> GetResult2Async(GetResult2Request request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://telvevo.com/licensor/clientservice/IClientService/GetRegistrationInfo", ReplyAction="http://telvevo.com/licensor/clientservice/IClientService/GetRegistrationInfoResponse")]
        RegistrationInfo GetRegistrationInfo(string computerId, string emailAddress, string password);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://telvevo.com/licensor/clientservice/IClientService/GetRegistrationInfo", ReplyAction="http://telvevo.com/licensor/clientservice/IClientService/GetRegistrationInfoResponse")]
        System.Threading.Tasks.Task<RegistrationInfo> GetRegistrationInfoAsync(string computerId, string emailAddress, string password);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://telvevo.com/licensor/clientservice/IClientService/GetRegistrationInfo2", ReplyAction="http://telvevo.com/licensor/clientservice/IClientService/GetRegistrationInfo2Response")]
        GetRegistrationInfo2Response GetRegistrationInfo2(GetRegistrationInfo2Request request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://telvevo.com/licensor/clientservice/IClientService/GetRegistrationInfo2", ReplyAction="http://telvevo.com/licensor/clientservice/IClientService/GetRegistrationInfo2Response")]
        System.Threading.Tasks.Task<GetRegistrationInfo2Response> GetRegistrationInfo2Async(GetRegistrationInfo2Request request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://telvevo.com/licensor/clientservice/IClientService/RegisterUser", ReplyAction="http://telvevo.com/licensor/clientservice/IClientService/RegisterUserResponse")]
        void RegisterUser(string computerId, string emailAddress, string password, RegistrationMode registrationMode, RegistrationInfo registrationInfo, string[] productKeys);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://telvevo.com/licensor/clientservice/IClientService/RegisterUser", ReplyAction="http://telvevo.com/licensor/clientservice/IClientService/RegisterUserResponse")]
        System.Threading.Tasks.Task RegisterUserAsync(string computerId, string emailAddress, string password, RegistrationMode registrationMode, RegistrationInfo registrationInfo, string[] productKeys);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://telvevo.com/licensor/clientservice/IClientService/RegisterUser2", ReplyAction="http://telvevo.com/licensor/clientservice/IClientService/RegisterUser2Response")]
        OperationResult RegisterUser2(string computerId, string emailAddress, string password, RegistrationMode registrationMode, RegistrationInfo registrationInfo, string[] productKeys);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://telvevo.com/licensor/clientservice/IClientService/RegisterUser2", ReplyAction="http://telvevo.com/licensor/clientservice/IClientService/RegisterUser2Response")]
        System.Threading.Tasks.Task<OperationResult> RegisterUser2Async(string computerId, string emailAddress, string password, RegistrationMode registrationMode, RegistrationInfo registrationInfo, string[] productKeys);
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.ServiceModel.MessageContractAttribute(WrapperName="QueryProductKey2", WrapperNamespace="http://telvevo.com/licensor/clientservice/", IsWrapped=true)]
    public partial class QueryProductKey2Request {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://telvevo.com/licensor/clientservice/", Order=0)]
        public string computerId;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://telvevo.com/licensor/clientservice/", Order=1)]
        public string productKey;
        
        public QueryProductKey2Request() {
        }
        
        public QueryProductKey2Request(string computerId, string productKey) {
            this.computerId = computerId;
            this.productKey = productKey;
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.ServiceModel.MessageContractAttribute(WrapperName="QueryProductKey2Response", WrapperNamespace="http://telvevo.com/licensor/clientservice/", IsWrapped=true)]
    public partial class QueryProductKey2Response {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://telvevo.com/licensor/clientservice/", Order=0)]
        public OperationResult QueryProductKey2Result;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://telvevo.com/licensor/clientservice/", Order=1)]
        public ProductKeyInfo productKeyInfo;
        
        public QueryProductKey2Response() {
        }
        
        public QueryProductKey2Response(OperationResult QueryProductKey2Result, ProductKeyInfo productKeyInfo) {
            this.QueryProductKey2Result = QueryProductKey2Result;
            this.productKeyInfo = productKeyInfo;
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.ServiceModel.MessageContractAttribute(WrapperName="QueryProductKey3", WrapperNamespace="http://telvevo.com/licensor/clientservice/", IsWrapped=true)]
    public partial class QueryProductKey3Request {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://telvevo.com/licensor/clientservice/", Order=0)]
        public string computerId;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://telvevo.com/licensor/clientservice/", Order=1)]
        public string productKey;
        
        public QueryProductKey3Request() {
        }
        
        public QueryProductKey3Request(string computerId, string productKey) {
            this.computerId = computerId;
            this.productKey = productKey;
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.ServiceModel.MessageContractAttribute(WrapperName="QueryProductKey3Response", WrapperNamespace="http://telvevo.com/licensor/clientservice/", IsWrapped=true)]
    public partial class QueryProductKey3Response {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://telvevo.com/licensor/clientservice/", Order=0)]
        public OperationResult QueryProductKey3Result;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://telvevo.com/licensor/clientservice/", Order=1)]
        public ProductKeyInfo2 productKeyInfo;
        
        public QueryProductKey3Response() {
        }
        
        public QueryProductKey3Response(OperationResult QueryProductKey3Result, ProductKeyInfo2 productKeyInfo) {
            this.QueryProductKey3Result = QueryProductKey3Result;
            this.productKeyInfo = productKeyInfo;
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.ServiceModel.MessageContractAttribute(WrapperName="PutRequest2", WrapperNamespace="http://telvevo.com/licensor/clientservice/", IsWrapped=true)]
    public partial class PutRequest2Request {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://telvevo.com/licensor/clientservice/", Order=0)]
        public string computerId;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://telvevo.com/licensor/clientservice/", Order=1)]
        public string requestId;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://telvevo.com/licensor/clientservice/", Order=2)]
        public char[] data;
        
        public PutRequest2Request() {
        }
        
        public PutRequest2Request(string computerId, string requestId, char[] data) {
            this.computerId = computerId;
            this.requestId = requestId;
            this.data = data;
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.ServiceModel.MessageContractAttribute(WrapperName="PutRequest2Response", WrapperNamespace="http://telvevo.com/licensor/clientservice/", IsWrapped=true)]
    public partial class PutRequest2Response {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://telvevo.com/licensor/clientservice/", Order=0)]
        public OperationResult PutRequest2Result;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://telvevo.com/licensor/clientservice/", Order=1)]
        public string newRequestId;
        
        public PutRequest2Response() {
        }
        
        public PutRequest2Response(OperationResult PutRequest2Result, string newRequestId) {
            this.PutRequest2Result = PutRequest2Result;
            this.newRequestId = newRequestId;
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.ServiceModel.MessageContractAttribute(WrapperName="PutRequest3", WrapperNamespace="http://telvevo.com/licensor/clientservice/", IsWrapped=true)]
    public partial class PutRequest3Request {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://telvevo.com/licensor/clientservice/", Order=0)]
        public string computerId;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://telvevo.com/licensor/clientservice/", Order=1)]
        public string requestId;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://telvevo.com/licensor/clientservice/", Order=2)]
        public int startIndex;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://telvevo.com/licensor/clientservice/", Order=3)]
        public char[] data;
        
        public PutRequest3Request() {
        }
        
        public PutRequest3Request(string computerId, string requestId, int startIndex, char[] data) {
            this.computerId = computerId;
            this.requestId = requestId;
            this.startIndex = startIndex;
            this.data = data;
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.ServiceModel.MessageContractAttribute(WrapperName="PutRequest3Response", WrapperNamespace="http://telvevo.com/licensor/clientservice/", IsWrapped=true)]
    public partial class PutRequest3Response {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://telvevo.com/licensor/clientservice/", Order=0)]
        public OperationResult PutRequest3Result;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://telvevo.com/licensor/clientservice/", Order=1)]
        public string newRequestId;
        
        public PutRequest3Response() {
        }
        
        public PutRequest3Response(OperationResult PutRequest3Result, string newRequestId) {
            this.PutRequest3Result = PutRequest3Result;
            this.newRequestId = newRequestId;
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.ServiceModel.MessageContractAttribute(WrapperName="ProcessRequest2", WrapperNamespace="http://telvevo.com/licensor/clientservice/", IsWrapped=true)]
    public partial class ProcessRequest2Request {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://telvevo.com/licensor/clientservice/", Order=0)]
        public string computerId;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://telvevo.com/licensor/clientservice/", Order=1)]
        public string requestId;
        
        public ProcessRequest2Request() {
        }
        
        public ProcessRequest2Request(string computerId, string requestId) {
            this.computerId = computerId;
            this.requestId = requestId;
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.ServiceModel.MessageContractAttribute(WrapperName="ProcessRequest2Response", WrapperNamespace="http://telvevo.com/licensor/clientservice/", IsWrapped=true)]
    public partial class ProcessRequest2Response {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://telvevo.com/licensor/clientservice/", Order=0)]
        public OperationResult ProcessRequest2Result;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://telvevo.com/licensor/clientservice/", Order=1)]
        public RequestResult requestResult;
        
        public ProcessRequest2Response() {
        }
        
        public ProcessRequest2Response(OperationResult ProcessRequest2Result, RequestResult requestResult) {
            this.ProcessRequest2Result = ProcessRequest2Result;
            this.requestResult = requestResult;
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.ServiceModel.MessageContractAttribute(WrapperName="GetResult2", WrapperNamespace="http://telvevo.com/licensor/clientservice/", IsWrapped=true)]
    public partial class GetResult2Request {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://telvevo.com/licensor/clientservice/", Order=0)]
        public string computerId;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://telvevo.com/licensor/clientservice/", Order=1)]
        public string requestId;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://telvevo.com/licensor/clientservice/", Order=2)]
        public int startIndex;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://telvevo.com/licensor/clientservice/", Order=3)]
        public int maxCount;
        
        public GetResult2Request() {
        }
        
        public GetResult2Request(string computerId, string requestId, int startIndex, int maxCount) {
            this.computerId = computerId;
            this.requestId = requestId;
            this.startIndex = startIndex;
            this.maxCount = maxCount;
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.ServiceModel.MessageContractAttribute(WrapperName="GetResult2Response", WrapperNamespace="http://telvevo.com/licensor/clientservice/", IsWrapped=true)]
    public partial class GetResult2Response {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://telvevo.com/licensor/clientservice/", Order=0)]
        public OperationResult GetResult2Result;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://telvevo.com/licensor/clientservice/", Order=1)]
        public ResultData resultData;
        
        public GetResult2Response() {
        }
        
        public GetResult2Response(OperationResult GetResult2Result, ResultData resultData) {
            this.GetResult2Result = GetResult2Result;
            this.resultData = resultData;
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.ServiceModel.MessageContractAttribute(WrapperName="GetRegistrationInfo2", WrapperNamespace="http://telvevo.com/licensor/clientservice/", IsWrapped=true)]
    public partial class GetRegistrationInfo2Request {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://telvevo.com/licensor/clientservice/", Order=0)]
        public string computerId;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://telvevo.com/licensor/clientservice/", Order=1)]
        public string emailAddress;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://telvevo.com/licensor/clientservice/", Order=2)]
        public string password;
        
        public GetRegistrationInfo2Request() {
        }
        
        public GetRegistrationInfo2Request(string computerId, string emailAddress, string password) {
            this.computerId = computerId;
            this.emailAddress = emailAddress;
            this.password = password;
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.ServiceModel.MessageContractAttribute(WrapperName="GetRegistrationInfo2Response", WrapperNamespace="http://telvevo.com/licensor/clientservice/", IsWrapped=true)]
    public partial class GetRegistrationInfo2Response {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://telvevo.com/licensor/clientservice/", Order=0)]
        public OperationResult GetRegistrationInfo2Result;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://telvevo.com/licensor/clientservice/", Order=1)]
        public RegistrationInfo registrationInfo;
        
        public GetRegistrationInfo2Response() {
        }
        
        public GetRegistrationInfo2Response(OperationResult GetRegistrationInfo2Result, RegistrationInfo registrationInfo) {
            this.GetRegistrationInfo2Result = GetRegistrationInfo2Result;
            this.registrationInfo = registrationInfo;
        }
    }
    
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
namespace VcLicenseServerModule.Enum {
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Name="OperationResultType", Namespace="http://telvevo.com/licensor/clientservice/")]
    public enum OperationResultType : int {
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Success,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Denied,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Error,
    }
}
