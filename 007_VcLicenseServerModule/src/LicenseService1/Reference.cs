namespace VcLicenseServerModule.LicenseService1 {
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [global::System.SerializableAttribute()]
    [global::System.Diagnostics.DebuggerStepThroughAttribute()]
    [global::System.Runtime.Serialization.DataContractAttribute(Name="FeatureLicenseInfo", Namespace="http://telvevo.com/licensor/networkclient/")]
    public partial class FeatureLicenseInfo : object, global::System.Runtime.Serialization.IExtensibleDataObject, global::System.ComponentModel.INotifyPropertyChanged {
        /// <summary>
        /// Only formatters honouring [Serializable] skip this field; the data contract serializer
        /// fills ExtensionData through the interface instead.
        /// </summary>
        [global::System.NonSerializedAttribute()]
        private global::System.Runtime.Serialization.ExtensionDataObject extensionDataField;
        
        /// <summary>
        /// Lets the [Serializable] path read a stream that lacks this field without failing;
        /// DataMember below governs the data contract path.
        /// </summary>
        [global::System.Runtime.Serialization.OptionalFieldAttribute()]
        private string FeatureNameField;
        
        [global::System.Runtime.Serialization.OptionalFieldAttribute()]
        private string FeatureVersionField;
        
        private int LicensesIssuedField;
        
        private int LicensesActiveField;
        
        [global::System.ComponentModel.BrowsableAttribute(false)]
        public global::System.Runtime.Serialization.ExtensionDataObject ExtensionData {
            get {
                return this.extensionDataField;
            }
            set {
                this.extensionDataField = value;
            }
        }
        
        [global::System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false)]
        public string FeatureName {
            get {
                return this.FeatureNameField;
            }
            set {
                // Compares references, not text, so assigning an equal string held in another
                // instance still stores it and raises PropertyChanged.
                if ((object.ReferenceEquals(this.FeatureNameField, value) != true)) {
                    this.FeatureNameField = value;
                    this.RaisePropertyChanged("FeatureName");
                }
            }
        }
        
        [global::System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false)]
        public string FeatureVersion {
            get {
                return this.FeatureVersionField;
            }
            set {
                if ((object.ReferenceEquals(this.FeatureVersionField, value) != true)) {
                    this.FeatureVersionField = value;
                    this.RaisePropertyChanged("FeatureVersion");
                }
            }
        }
        
        /// <summary>
        /// Unordered members sort by name, so renaming this property can move its element.
        /// IsRequired makes a reply without the element fail to deserialize, and 0 is always
        /// written out.
        /// </summary>
        [global::System.Runtime.Serialization.DataMemberAttribute(IsRequired=true)]
        public int LicensesIssued {
            get {
                return this.LicensesIssuedField;
            }
            set {
                // Compares by value, so setting the same count raises no event.
                if ((this.LicensesIssuedField.Equals(value) != true)) {
                    this.LicensesIssuedField = value;
                    this.RaisePropertyChanged("LicensesIssued");
                }
            }
        }
        
        /// <summary>
        /// Members with an Order come after all unordered ones, so the wire order is FeatureName,
        /// FeatureVersion, LicensesIssued, then LicensesActive.
        /// </summary>
        [global::System.Runtime.Serialization.DataMemberAttribute(IsRequired=true, Order=3)]
        public int LicensesActive {
            get {
                return this.LicensesActiveField;
            }
            set {
                if ((this.LicensesActiveField.Equals(value) != true)) {
                    this.LicensesActiveField = value;
                    this.RaisePropertyChanged("LicensesActive");
                }
            }
        }
        
        public event global::System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
        
        protected void RaisePropertyChanged(string propertyName) {
            // Copies the handler first so that a subscriber removed by another thread between the
            // check and the call cannot cause a null invocation.
            global::System.ComponentModel.PropertyChangedEventHandler propertyChanged = this.PropertyChanged;
            if ((propertyChanged != null)) {
                propertyChanged(this, new global::System.ComponentModel.PropertyChangedEventArgs(propertyName));
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Runtime.Serialization.DataContractAttribute(Name="RequestResult", Namespace="http://telvevo.com/licensor/networkclient/")]
    public partial class RequestResult : object, System.Runtime.Serialization.IExtensibleDataObject, System.ComponentModel.INotifyPropertyChanged {
        
        [System.NonSerializedAttribute()]
        private System.Runtime.Serialization.ExtensionDataObject extensionDataField;
        
        private VcLicenseServerModule.LicenseService1.ResultType TypeField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string ResultField;
        
        [System.ComponentModel.BrowsableAttribute(false)]
        public System.Runtime.Serialization.ExtensionDataObject ExtensionData {
            get {
                return this.extensionDataField;
            }
            set {
                this.extensionDataField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute(IsRequired=true)]
        public VcLicenseServerModule.LicenseService1.ResultType Type {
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
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=1)]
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
        
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
        
        protected void RaisePropertyChanged(string propertyName) {
            System.ComponentModel.PropertyChangedEventHandler propertyChanged = this.PropertyChanged;
            if ((propertyChanged != null)) {
                propertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Name="ResultType", Namespace="http://telvevo.com/licensor/networkclient/")]
    public enum ResultType {
        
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
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.ServiceContractAttribute(Namespace="http://telvevo.com/licensor/networkclient/", ConfigurationName="LicenseService1.NetworkClientServiceSoap")]
    public interface NetworkClientServiceSoap {
        
        // CODEGEN: Generating message contract since the operation ActivateProductKey is neither RPC nor document wrapped.
        [System.ServiceModel.OperationContractAttribute(Action="http://telvevo.com/licensor/networkclient/ActivateProductKey", ReplyAction="*")]
        VcLicenseServerModule.LicenseService1.ActivateProductKeyResponse ActivateProductKey(VcLicenseServerModule.LicenseService1.ActivateProductKeyRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://telvevo.com/licensor/networkclient/ActivateProductKey", ReplyAction="*")]
        System.Threading.Tasks.Task<VcLicenseServerModule.LicenseService1.ActivateProductKeyResponse> ActivateProductKeyAsync(VcLicenseServerModule.LicenseService1.ActivateProductKeyRequest request);
        
        // CODEGEN: Generating message contract since the operation ActivateProductKey2 is neither RPC nor document wrapped.
        [System.ServiceModel.OperationContractAttribute(Action="http://telvevo.com/licensor/networkclient/ActivateProductKey2", ReplyAction="*")]
        VcLicenseServerModule.LicenseService1.ActivateProductKey2Response ActivateProductKey2(VcLicenseServerModule.LicenseService1.ActivateProductKey2Request request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://telvevo.com/licensor/networkclient/ActivateProductKey2", ReplyAction="*")]
        System.Threading.Tasks.Task<VcLicenseServerModule.LicenseService1.ActivateProductKey2Response> ActivateProductKey2Async(VcLicenseServerModule.LicenseService1.ActivateProductKey2Request request);
        
        // CODEGEN: Generating message contract since the operation QueryProductKeyInformation is neither RPC nor document wrapped.
        [System.ServiceModel.OperationContractAttribute(Action="http://telvevo.com/licensor/networkclient/QueryProductKeyInformation", ReplyAction="*")]
        VcLicenseServerModule.LicenseService1.QueryProductKeyInformationResponse QueryProductKeyInformation(VcLicenseServerModule.LicenseService1.QueryProductKeyInformationRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://telvevo.com/licensor/networkclient/QueryProductKeyInformation", ReplyAction="*")]
        System.Threading.Tasks.Task<VcLicenseServerModule.LicenseService1.QueryProductKeyInformationResponse> QueryProductKeyInformationAsync(VcLicenseServerModule.LicenseService1.QueryProductKeyInformationRequest request);
        
        // CODEGEN: Generating message contract since the operation QueryProductKeyInformation2 is neither RPC nor document wrapped.
        [System.ServiceModel.OperationContractAttribute(Action="http://telvevo.com/licensor/networkclient/QueryProductKeyInformation2", ReplyAction="*")]
        VcLicenseServerModule.LicenseService1.QueryProductKeyInformation2Response QueryProductKeyInformation2(VcLicenseServerModule.LicenseService1.QueryProductKeyInformation2Request request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://telvevo.com/licensor/networkclient/QueryProductKeyInformation2", ReplyAction="*")]
        System.Threading.Tasks.Task<VcLicenseServerModule.LicenseService1.QueryProductKeyInformation2Response> QueryProductKeyInformation2Async(VcLicenseServerModule.LicenseService1.QueryProductKeyInformation2Request request);
        
        // CODEGEN: Generating message contract since the operation RevokeProductKeyLicenses is neither RPC nor document wrapped.
        [System.ServiceModel.OperationContractAttribute(Action="http://telvevo.com/licensor/networkclient/RevokeProductKeyLicenses", ReplyAction="*")]
        VcLicenseServerModule.LicenseService1.RevokeProductKeyLicensesResponse RevokeProductKeyLicenses(VcLicenseServerModule.LicenseService1.RevokeProductKeyLicensesRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://telvevo.com/licensor/networkclient/RevokeProductKeyLicenses", ReplyAction="*")]
        System.Threading.Tasks.Task<VcLicenseServerModule.LicenseService1.RevokeProductKeyLicensesResponse> RevokeProductKeyLicensesAsync(VcLicenseServerModule.LicenseService1.RevokeProductKeyLicensesRequest request);
        
        // CODEGEN: Generating message contract since the operation DeactivateExpiredActivation is neither RPC nor document wrapped.
        [System.ServiceModel.OperationContractAttribute(Action="http://telvevo.com/licensor/networkclient/DeactivateExpiredActivation", ReplyAction="*")]
        VcLicenseServerModule.LicenseService1.DeactivateExpiredActivationResponse DeactivateExpiredActivation(VcLicenseServerModule.LicenseService1.DeactivateExpiredActivationRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://telvevo.com/licensor/networkclient/DeactivateExpiredActivation", ReplyAction="*")]
        System.Threading.Tasks.Task<VcLicenseServerModule.LicenseService1.DeactivateExpiredActivationResponse> DeactivateExpiredActivationAsync(VcLicenseServerModule.LicenseService1.DeactivateExpiredActivationRequest request);
        
        // CODEGEN: Generating message contract since the operation UpgradeServer is neither RPC nor document wrapped.
        [System.ServiceModel.OperationContractAttribute(Action="http://telvevo.com/licensor/networkclient/UpgradeServer", ReplyAction="*")]
        VcLicenseServerModule.LicenseService1.UpgradeServerResponse UpgradeServer(VcLicenseServerModule.LicenseService1.UpgradeServerRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://telvevo.com/licensor/networkclient/UpgradeServer", ReplyAction="*")]
        System.Threading.Tasks.Task<VcLicenseServerModule.LicenseService1.UpgradeServerResponse> UpgradeServerAsync(VcLicenseServerModule.LicenseService1.UpgradeServerRequest request);
        
        // CODEGEN: Generating message contract since the operation SplitProductKey is neither RPC nor document wrapped.
        [System.ServiceModel.OperationContractAttribute(Action="http://telvevo.com/licensor/networkclient/SplitProductKey", ReplyAction="*")]
        VcLicenseServerModule.LicenseService1.SplitProductKeyResponse SplitProductKey(VcLicenseServerModule.LicenseService1.SplitProductKeyRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://telvevo.com/licensor/networkclient/SplitProductKey", ReplyAction="*")]
        System.Threading.Tasks.Task<VcLicenseServerModule.LicenseService1.SplitProductKeyResponse> SplitProductKeyAsync(VcLicenseServerModule.LicenseService1.SplitProductKeyRequest request);
        
        // CODEGEN: Generating message contract since the operation GetMachineActivationStatus is neither RPC nor document wrapped.
        [System.ServiceModel.OperationContractAttribute(Action="http://telvevo.com/licensor/networkclient/GetMachineActivationStatus", ReplyAction="*")]
        VcLicenseServerModule.LicenseService1.GetMachineActivationStatusResponse GetMachineActivationStatus(VcLicenseServerModule.LicenseService1.GetMachineActivationStatusRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://telvevo.com/licensor/networkclient/GetMachineActivationStatus", ReplyAction="*")]
        System.Threading.Tasks.Task<VcLicenseServerModule.LicenseService1.GetMachineActivationStatusResponse> GetMachineActivationStatusAsync(VcLicenseServerModule.LicenseService1.GetMachineActivationStatusRequest request);
    }
    
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [global::System.Diagnostics.DebuggerStepThroughAttribute()]
    [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
    [global::System.Runtime.Serialization.DataContractAttribute(Namespace="http://telvevo.com/licensor/networkclient/")]
    public partial class ActivateProductKeyRequestBody {
        
        /// <summary>
        /// With no Name given, field names are the element names on the wire, so renaming a field
        /// changes the message. A null value is left out of the message instead of being sent as an
        /// empty element.
        /// </summary>
        [global::System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=0)]
        public string machineId;
        
        [global::System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=1)]
        public string productKey;
        
        public ActivateProductKeyRequestBody() {
        }
        
        public ActivateProductKeyRequestBody(string machineId, string productKey) {
            this.machineId = machineId;
            this.productKey = productKey;
        }
    }

    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [global::System.Diagnostics.DebuggerStepThroughAttribute()]
    [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
    [global::System.Runtime.Serialization.DataContractAttribute(Namespace="http://telvevo.com/licensor/networkclient/")]
    public partial class ActivateProductKey2RequestBody {
        
        [global::System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=0)]
        public string machineId;
        
        [global::System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=1)]
        public string productKey;
        
        /// <summary>
        /// Without EmitDefaultValue=false, codeLevel is always sent, and 0 is sent explicitly.
        /// </summary>
        [global::System.Runtime.Serialization.DataMemberAttribute(Order=2)]
        public int codeLevel;
        
        public ActivateProductKey2RequestBody() {
        }
        
        public ActivateProductKey2RequestBody(string machineId, string productKey, int codeLevel) {
            this.machineId = machineId;
            this.productKey = productKey;
            this.codeLevel = codeLevel;
        }
    }

    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [global::System.Diagnostics.DebuggerStepThroughAttribute()]
    [global::System.Runtime.Serialization.DataContractAttribute(Namespace="http://telvevo.com/licensor/networkclient/")]
    public partial class QueryProductKeyInformationResponseBody {
        
        /// <summary>
        /// The element name comes from this field name, so it must match what the service sends. If
        /// the element is absent, the result deserializes as null.
        /// </summary>
        [global::System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=0)]
        public RequestResult QueryProductKeyInformationResult;
        
        /// <summary>
        /// maxSplitCount is always present on the wire, so 0 here was sent by the service and is
        /// not a missing value.
        /// </summary>
        [global::System.Runtime.Serialization.DataMemberAttribute(Order=1)]
        public int maxSplitCount;
        
        /// <summary>
        /// An absent array deserializes as null rather than as an empty array, so readers must
        /// handle null.
        /// </summary>
        [global::System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=2)]
        public FeatureLicenseInfo[] featureLicenseInfo;
        
        public QueryProductKeyInformationResponseBody() {
        }
        
        public QueryProductKeyInformationResponseBody(RequestResult QueryProductKeyInformationResult, int maxSplitCount, FeatureLicenseInfo[] featureLicenseInfo) {
            this.QueryProductKeyInformationResult = QueryProductKeyInformationResult;
            this.maxSplitCount = maxSplitCount;
            this.featureLicenseInfo = featureLicenseInfo;
        }
    }

    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [global::System.Diagnostics.DebuggerStepThroughAttribute()]
    [global::System.Runtime.Serialization.DataContractAttribute(Namespace="http://telvevo.com/licensor/networkclient/")]
    public partial class QueryProductKeyInformation2ResponseBody {
        
        [global::System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=0)]
        public RequestResult QueryProductKeyInformation2Result;
        
        [global::System.Runtime.Serialization.DataMemberAttribute(Order=1)]
        public int maxSplitCount;
        
        [global::System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=2)]
        public FeatureLicenseInfo[] featureLicenseInfo;
        
        /// <summary>
        /// A null date is written as a nil element rather than omitted, so the element is present
        /// but carries no value.
        /// </summary>
        [global::System.Runtime.Serialization.DataMemberAttribute(Order=3)]
        public System.Nullable<System.DateTime> expirationDate;
        
        [global::System.Runtime.Serialization.DataMemberAttribute(Order=4)]
        public System.Nullable<int> activationPeriod;
        
        public QueryProductKeyInformation2ResponseBody() {
        }
        
        public QueryProductKeyInformation2ResponseBody(RequestResult QueryProductKeyInformation2Result, int maxSplitCount, FeatureLicenseInfo[] featureLicenseInfo, System.Nullable<System.DateTime> expirationDate, System.Nullable<int> activationPeriod) {
            this.QueryProductKeyInformation2Result = QueryProductKeyInformation2Result;
            this.maxSplitCount = maxSplitCount;
            this.featureLicenseInfo = featureLicenseInfo;
            this.expirationDate = expirationDate;
            this.activationPeriod = activationPeriod;
        }
    }

    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [global::System.Diagnostics.DebuggerStepThroughAttribute()]
    [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
    [global::System.Runtime.Serialization.DataContractAttribute(Namespace="http://telvevo.com/licensor/networkclient/")]
    public partial class RevokeProductKeyLicensesRequestBody {
        
        [global::System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=0)]
        public string machineId;
        
        [global::System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=1)]
        public string productKey;
        
        /// <summary>
        /// A null ticket is left out of the request entirely.
        /// </summary>
        [global::System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=2)]
        public string revocationTicket;
        
        public RevokeProductKeyLicensesRequestBody() {
        }
        
        public RevokeProductKeyLicensesRequestBody(string machineId, string productKey, string revocationTicket) {
            this.machineId = machineId;
            this.productKey = productKey;
            this.revocationTicket = revocationTicket;
        }
    }

    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [global::System.Diagnostics.DebuggerStepThroughAttribute()]
    [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
    [global::System.Runtime.Serialization.DataContractAttribute(Namespace="http://telvevo.com/licensor/networkclient/")]
    public partial class DeactivateExpiredActivationRequestBody {
        
        [global::System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=0)]
        public string machineId;
        
        [global::System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=1)]
        public string productKey;
        
        public DeactivateExpiredActivationRequestBody() {
        }
        
        public DeactivateExpiredActivationRequestBody(string machineId, string productKey) {
            this.machineId = machineId;
            this.productKey = productKey;
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Runtime.Serialization.DataContractAttribute(Namespace="http://telvevo.com/licensor/networkclient/")]
    public partial class ActivateProductKeyResponseBody {
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=0)]
        public VcLicenseServerModule.LicenseService1.RequestResult ActivateProductKeyResult;
        
        public ActivateProductKeyResponseBody() {
        }
        
        public ActivateProductKeyResponseBody(VcLicenseServerModule.LicenseService1.RequestResult ActivateProductKeyResult) {
            this.ActivateProductKeyResult = ActivateProductKeyResult;
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Runtime.Serialization.DataContractAttribute(Namespace="http://telvevo.com/licensor/networkclient/")]
    public partial class ActivateProductKey2ResponseBody {
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=0)]
        public VcLicenseServerModule.LicenseService1.RequestResult ActivateProductKey2Result;
        
        public ActivateProductKey2ResponseBody() {
        }
        
        public ActivateProductKey2ResponseBody(VcLicenseServerModule.LicenseService1.RequestResult ActivateProductKey2Result) {
            this.ActivateProductKey2Result = ActivateProductKey2Result;
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.Runtime.Serialization.DataContractAttribute(Namespace="http://telvevo.com/licensor/networkclient/")]
    public partial class QueryProductKeyInformationRequestBody {
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=0)]
        public string machineId;
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=1)]
        public string productKey;
        
        public QueryProductKeyInformationRequestBody() {
        }
        
        public QueryProductKeyInformationRequestBody(string machineId, string productKey) {
            this.machineId = machineId;
            this.productKey = productKey;
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.Runtime.Serialization.DataContractAttribute(Namespace="http://telvevo.com/licensor/networkclient/")]
    public partial class QueryProductKeyInformation2RequestBody {
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=0)]
        public string machineId;
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=1)]
        public string productKey;
        
        public QueryProductKeyInformation2RequestBody() {
        }
        
        public QueryProductKeyInformation2RequestBody(string machineId, string productKey) {
            this.machineId = machineId;
            this.productKey = productKey;
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Runtime.Serialization.DataContractAttribute(Namespace="http://telvevo.com/licensor/networkclient/")]
    public partial class RevokeProductKeyLicensesResponseBody {
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=0)]
        public VcLicenseServerModule.LicenseService1.RequestResult RevokeProductKeyLicensesResult;
        
        public RevokeProductKeyLicensesResponseBody() {
        }
        
        public RevokeProductKeyLicensesResponseBody(VcLicenseServerModule.LicenseService1.RequestResult RevokeProductKeyLicensesResult) {
            this.RevokeProductKeyLicensesResult = RevokeProductKeyLicensesResult;
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Runtime.Serialization.DataContractAttribute(Namespace="http://telvevo.com/licensor/networkclient/")]
    public partial class DeactivateExpiredActivationResponseBody {
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=0)]
        public VcLicenseServerModule.LicenseService1.RequestResult DeactivateExpiredActivationResult;
        
        public DeactivateExpiredActivationResponseBody() {
        }
        
        public DeactivateExpiredActivationResponseBody(VcLicenseServerModule.LicenseService1.RequestResult DeactivateExpiredActivationResult) {
            this.DeactivateExpiredActivationResult = DeactivateExpiredActivationResult;
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.Runtime.Serialization.DataContractAttribute(Namespace="http://telvevo.com/licensor/networkclient/")]
    public partial class UpgradeServerRequestBody {
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=0)]
        public string machineId;
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=1)]
        public string oldMachineId;
        
        public UpgradeServerRequestBody() {
        }
        
        public UpgradeServerRequestBody(string machineId, string oldMachineId) {
            this.machineId = machineId;
            this.oldMachineId = oldMachineId;
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Runtime.Serialization.DataContractAttribute(Namespace="http://telvevo.com/licensor/networkclient/")]
    public partial class UpgradeServerResponseBody {
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=0)]
        public VcLicenseServerModule.LicenseService1.RequestResult UpgradeServerResult;
        
        public UpgradeServerResponseBody() {
        }
        
        public UpgradeServerResponseBody(VcLicenseServerModule.LicenseService1.RequestResult UpgradeServerResult) {
            this.UpgradeServerResult = UpgradeServerResult;
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.Runtime.Serialization.DataContractAttribute(Namespace="http://telvevo.com/licensor/networkclient/")]
    public partial class SplitProductKeyRequestBody {
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=0)]
        public string machineId;
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=1)]
        public string productKey;
        
        [System.Runtime.Serialization.DataMemberAttribute(Order=2)]
        public int splitCount;
        
        public SplitProductKeyRequestBody() {
        }
        
        public SplitProductKeyRequestBody(string machineId, string productKey, int splitCount) {
            this.machineId = machineId;
            this.productKey = productKey;
            this.splitCount = splitCount;
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Runtime.Serialization.DataContractAttribute(Namespace="http://telvevo.com/licensor/networkclient/")]
    public partial class SplitProductKeyResponseBody {
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=0)]
        public VcLicenseServerModule.LicenseService1.RequestResult SplitProductKeyResult;
        
        public SplitProductKeyResponseBody() {
        }
        
        public SplitProductKeyResponseBody(VcLicenseServerModule.LicenseService1.RequestResult SplitProductKeyResult) {
            this.SplitProductKeyResult = SplitProductKeyResult;
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.Runtime.Serialization.DataContractAttribute(Namespace="http://telvevo.com/licensor/networkclient/")]
    public partial class GetMachineActivationStatusRequestBody {
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=0)]
        public string machineId;
        
        public GetMachineActivationStatusRequestBody() {
        }
        
        public GetMachineActivationStatusRequestBody(string machineId) {
            this.machineId = machineId;
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Runtime.Serialization.DataContractAttribute(Namespace="http://telvevo.com/licensor/networkclient/")]
    public partial class GetMachineActivationStatusResponseBody {
        
        [System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=0)]
        public VcLicenseServerModule.LicenseService1.RequestResult GetMachineActivationStatusResult;
        
        public GetMachineActivationStatusResponseBody() {
        }
        
        public GetMachineActivationStatusResponseBody(VcLicenseServerModule.LicenseService1.RequestResult GetMachineActivationStatusResult) {
            this.GetMachineActivationStatusResult = GetMachineActivationStatusResult;
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class ActivateProductKeyRequest {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Name="ActivateProductKey", Namespace="http://telvevo.com/licensor/networkclient/", Order=0)]
        public VcLicenseServerModule.LicenseService1.ActivateProductKeyRequestBody Body;
        
        public ActivateProductKeyRequest() {
        }
        
        public ActivateProductKeyRequest(VcLicenseServerModule.LicenseService1.ActivateProductKeyRequestBody Body) {
            this.Body = Body;
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class ActivateProductKeyResponse {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Name="ActivateProductKeyResponse", Namespace="http://telvevo.com/licensor/networkclient/", Order=0)]
        public VcLicenseServerModule.LicenseService1.ActivateProductKeyResponseBody Body;
        
        public ActivateProductKeyResponse() {
        }
        
        public ActivateProductKeyResponse(VcLicenseServerModule.LicenseService1.ActivateProductKeyResponseBody Body) {
            this.Body = Body;
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class ActivateProductKey2Request {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Name="ActivateProductKey2", Namespace="http://telvevo.com/licensor/networkclient/", Order=0)]
        public VcLicenseServerModule.LicenseService1.ActivateProductKey2RequestBody Body;
        
        public ActivateProductKey2Request() {
        }
        
        public ActivateProductKey2Request(VcLicenseServerModule.LicenseService1.ActivateProductKey2RequestBody Body) {
            this.Body = Body;
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class ActivateProductKey2Response {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Name="ActivateProductKey2Response", Namespace="http://telvevo.com/licensor/networkclient/", Order=0)]
        public VcLicenseServerModule.LicenseService1.ActivateProductKey2ResponseBody Body;
        
        public ActivateProductKey2Response() {
        }
        
        public ActivateProductKey2Response(VcLicenseServerModule.LicenseService1.ActivateProductKey2ResponseBody Body) {
            this.Body = Body;
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class QueryProductKeyInformationRequest {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Name="QueryProductKeyInformation", Namespace="http://telvevo.com/licensor/networkclient/", Order=0)]
        public VcLicenseServerModule.LicenseService1.QueryProductKeyInformationRequestBody Body;
        
        public QueryProductKeyInformationRequest() {
        }
        
        public QueryProductKeyInformationRequest(VcLicenseServerModule.LicenseService1.QueryProductKeyInformationRequestBody Body) {
            this.Body = Body;
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class QueryProductKeyInformationResponse {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Name="QueryProductKeyInformationResponse", Namespace="http://telvevo.com/licensor/networkclient/", Order=0)]
        public VcLicenseServerModule.LicenseService1.QueryProductKeyInformationResponseBody Body;
        
        public QueryProductKeyInformationResponse() {
        }
        
        public QueryProductKeyInformationResponse(VcLicenseServerModule.LicenseService1.QueryProductKeyInformationResponseBody Body) {
            this.Body = Body;
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class QueryProductKeyInformation2Request {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Name="QueryProductKeyInformation2", Namespace="http://telvevo.com/licensor/networkclient/", Order=0)]
        public VcLicenseServerModule.LicenseService1.QueryProductKeyInformation2RequestBody Body;
        
        public QueryProductKeyInformation2Request() {
        }
        
        public QueryProductKeyInformation2Request(VcLicenseServerModule.LicenseService1.QueryProductKeyInformation2RequestBody Body) {
            this.Body = Body;
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class QueryProductKeyInformation2Response {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Name="QueryProductKeyInformation2Response", Namespace="http://telvevo.com/licensor/networkclient/", Order=0)]
        public VcLicenseServerModule.LicenseService1.QueryProductKeyInformation2ResponseBody Body;
        
        public QueryProductKeyInformation2Response() {
        }
        
        public QueryProductKeyInformation2Response(VcLicenseServerModule.LicenseService1.QueryProductKeyInformation2ResponseBody Body) {
            this.Body = Body;
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class RevokeProductKeyLicensesRequest {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Name="RevokeProductKeyLicenses", Namespace="http://telvevo.com/licensor/networkclient/", Order=0)]
        public VcLicenseServerModule.LicenseService1.RevokeProductKeyLicensesRequestBody Body;
        
        public RevokeProductKeyLicensesRequest() {
        }
        
        public RevokeProductKeyLicensesRequest(VcLicenseServerModule.LicenseService1.RevokeProductKeyLicensesRequestBody Body) {
            this.Body = Body;
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class RevokeProductKeyLicensesResponse {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Name="RevokeProductKeyLicensesResponse", Namespace="http://telvevo.com/licensor/networkclient/", Order=0)]
        public VcLicenseServerModule.LicenseService1.RevokeProductKeyLicensesResponseBody Body;
        
        public RevokeProductKeyLicensesResponse() {
        }
        
        public RevokeProductKeyLicensesResponse(VcLicenseServerModule.LicenseService1.RevokeProductKeyLicensesResponseBody Body) {
            this.Body = Body;
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class DeactivateExpiredActivationRequest {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Name="DeactivateExpiredActivation", Namespace="http://telvevo.com/licensor/networkclient/", Order=0)]
        public VcLicenseServerModule.LicenseService1.DeactivateExpiredActivationRequestBody Body;
        
        public DeactivateExpiredActivationRequest() {
        }
        
        public DeactivateExpiredActivationRequest(VcLicenseServerModule.LicenseService1.DeactivateExpiredActivationRequestBody Body) {
            this.Body = Body;
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class DeactivateExpiredActivationResponse {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Name="DeactivateExpiredActivationResponse", Namespace="http://telvevo.com/licensor/networkclient/", Order=0)]
        public VcLicenseServerModule.LicenseService1.DeactivateExpiredActivationResponseBody Body;
        
        public DeactivateExpiredActivationResponse() {
        }
        
        public DeactivateExpiredActivationResponse(VcLicenseServerModule.LicenseService1.DeactivateExpiredActivationResponseBody Body) {
            this.Body = Body;
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class UpgradeServerRequest {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Name="UpgradeServer", Namespace="http://telvevo.com/licensor/networkclient/", Order=0)]
        public VcLicenseServerModule.LicenseService1.UpgradeServerRequestBody Body;
        
        public UpgradeServerRequest() {
        }
        
        public UpgradeServerRequest(VcLicenseServerModule.LicenseService1.UpgradeServerRequestBody Body) {
            this.Body = Body;
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class UpgradeServerResponse {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Name="UpgradeServerResponse", Namespace="http://telvevo.com/licensor/networkclient/", Order=0)]
        public VcLicenseServerModule.LicenseService1.UpgradeServerResponseBody Body;
        
        public UpgradeServerResponse() {
        }
        
        public UpgradeServerResponse(VcLicenseServerModule.LicenseService1.UpgradeServerResponseBody Body) {
            this.Body = Body;
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class SplitProductKeyRequest {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Name="SplitProductKey", Namespace="http://telvevo.com/licensor/networkclient/", Order=0)]
        public VcLicenseServerModule.LicenseService1.SplitProductKeyRequestBody Body;
        
        public SplitProductKeyRequest() {
        }
        
        public SplitProductKeyRequest(VcLicenseServerModule.LicenseService1.SplitProductKeyRequestBody Body) {
            this.Body = Body;
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class SplitProductKeyResponse {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Name="SplitProductKeyResponse", Namespace="http://telvevo.com/licensor/networkclient/", Order=0)]
        public VcLicenseServerModule.LicenseService1.SplitProductKeyResponseBody Body;
        
        public SplitProductKeyResponse() {
        }
        
        public SplitProductKeyResponse(VcLicenseServerModule.LicenseService1.SplitProductKeyResponseBody Body) {
            this.Body = Body;
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class GetMachineActivationStatusRequest {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Name="GetMachineActivationStatus", Namespace="http://telvevo.com/licensor/networkclient/", Order=0)]
        public VcLicenseServerModule.LicenseService1.GetMachineActivationStatusRequestBody Body;
        
        public GetMachineActivationStatusRequest() {
        }
        
        public GetMachineActivationStatusRequest(VcLicenseServerModule.LicenseService1.GetMachineActivationStatusRequestBody Body) {
            this.Body = Body;
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class GetMachineActivationStatusResponse {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Name="GetMachineActivationStatusResponse", Namespace="http://telvevo.com/licensor/networkclient/", Order=0)]
        public VcLicenseServerModule.LicenseService1.GetMachineActivationStatusResponseBody Body;
        
        public GetMachineActivationStatusResponse() {
        }
        
        public GetMachineActivationStatusResponse(VcLicenseServerModule.LicenseService1.GetMachineActivationStatusResponseBody Body) {
            this.Body = Body;
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    public partial class NetworkClientServiceSoapClient : System.ServiceModel.ClientBase<VcLicenseServerModule.LicenseService1.NetworkClientServiceSoap>, VcLicenseServerModule.LicenseService1.NetworkClientServiceSoap {
        
        public NetworkClientServiceSoapClient() {
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        VcLicenseServerModule.LicenseService1.ActivateProductKeyResponse VcLicenseServerModule.LicenseService1.NetworkClientServiceSoap.ActivateProductKey(VcLicenseServerModule.LicenseService1.ActivateProductKeyRequest request) {
            return base.Channel.ActivateProductKey(request);
        }
        
        public VcLicenseServerModule.LicenseService1.RequestResult ActivateProductKey(string machineId, string productKey) {
            VcLicenseServerModule.LicenseService1.ActivateProductKeyRequest inValue = new VcLicenseServerModule.LicenseService1.ActivateProductKeyRequest();
            inValue.Body = new VcLicenseServerModule.LicenseService1.ActivateProductKeyRequestBody();
            inValue.Body.machineId = machineId;
            inValue.Body.productKey = productKey;
            VcLicenseServerModule.LicenseService1.ActivateProductKeyResponse retVal = ((VcLicenseServerModule.LicenseService1.NetworkClientServiceSoap)(this)).ActivateProductKey(inValue);
            return retVal.Body.ActivateProductKeyResult;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.Threading.Tasks.Task<VcLicenseServerModule.LicenseService1.ActivateProductKeyResponse> VcLicenseServerModule.LicenseService1.NetworkClientServiceSoap.ActivateProductKeyAsync(VcLicenseServerModule.LicenseService1.ActivateProductKeyRequest request) {
            return base.Channel.ActivateProductKeyAsync(request);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        VcLicenseServerModule.LicenseService1.ActivateProductKey2Response VcLicenseServerModule.LicenseService1.NetworkClientServiceSoap.ActivateProductKey2(VcLicenseServerModule.LicenseService1.ActivateProductKey2Request request) {
            return base.Channel.ActivateProductKey2(request);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.Threading.Tasks.Task<VcLicenseServerModule.LicenseService1.ActivateProductKey2Response> VcLicenseServerModule.LicenseService1.NetworkClientServiceSoap.ActivateProductKey2Async(VcLicenseServerModule.LicenseService1.ActivateProductKey2Request request) {
            return base.Channel.ActivateProductKey2Async(request);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        VcLicenseServerModule.LicenseService1.QueryProductKeyInformationResponse VcLicenseServerModule.LicenseService1.NetworkClientServiceSoap.QueryProductKeyInformation(VcLicenseServerModule.LicenseService1.QueryProductKeyInformationRequest request) {
            return base.Channel.QueryProductKeyInformation(request);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.Threading.Tasks.Task<VcLicenseServerModule.LicenseService1.QueryProductKeyInformationResponse> VcLicenseServerModule.LicenseService1.NetworkClientServiceSoap.QueryProductKeyInformationAsync(VcLicenseServerModule.LicenseService1.QueryProductKeyInformationRequest request) {
            return base.Channel.QueryProductKeyInformationAsync(request);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        VcLicenseServerModule.LicenseService1.QueryProductKeyInformation2Response VcLicenseServerModule.LicenseService1.NetworkClientServiceSoap.QueryProductKeyInformation2(VcLicenseServerModule.LicenseService1.QueryProductKeyInformation2Request request) {
            return base.Channel.QueryProductKeyInformation2(request);
        }
        
        public VcLicenseServerModule.LicenseService1.RequestResult QueryProductKeyInformation2(string machineId, string productKey, out int maxSplitCount, out VcLicenseServerModule.LicenseService1.FeatureLicenseInfo[] featureLicenseInfo, out System.Nullable<System.DateTime> expirationDate, out System.Nullable<int> activationPeriod) {
            VcLicenseServerModule.LicenseService1.QueryProductKeyInformation2Request inValue = new VcLicenseServerModule.LicenseService1.QueryProductKeyInformation2Request();
            inValue.Body = new VcLicenseServerModule.LicenseService1.QueryProductKeyInformation2RequestBody();
            inValue.Body.machineId = machineId;
            inValue.Body.productKey = productKey;
            VcLicenseServerModule.LicenseService1.QueryProductKeyInformation2Response retVal = ((VcLicenseServerModule.LicenseService1.NetworkClientServiceSoap)(this)).QueryProductKeyInformation2(inValue);
            maxSplitCount = retVal.Body.maxSplitCount;
            featureLicenseInfo = retVal.Body.featureLicenseInfo;
            expirationDate = retVal.Body.expirationDate;
            activationPeriod = retVal.Body.activationPeriod;
            return retVal.Body.QueryProductKeyInformation2Result;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.Threading.Tasks.Task<VcLicenseServerModule.LicenseService1.QueryProductKeyInformation2Response> VcLicenseServerModule.LicenseService1.NetworkClientServiceSoap.QueryProductKeyInformation2Async(VcLicenseServerModule.LicenseService1.QueryProductKeyInformation2Request request) {
            return base.Channel.QueryProductKeyInformation2Async(request);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        VcLicenseServerModule.LicenseService1.RevokeProductKeyLicensesResponse VcLicenseServerModule.LicenseService1.NetworkClientServiceSoap.RevokeProductKeyLicenses(VcLicenseServerModule.LicenseService1.RevokeProductKeyLicensesRequest request) {
            return base.Channel.RevokeProductKeyLicenses(request);
        }
        
        public VcLicenseServerModule.LicenseService1.RequestResult RevokeProductKeyLicenses(string machineId, string productKey, string revocationTicket) {
            VcLicenseServerModule.LicenseService1.RevokeProductKeyLicensesRequest inValue = new VcLicenseServerModule.LicenseService1.RevokeProductKeyLicensesRequest();
            inValue.Body = new VcLicenseServerModule.LicenseService1.RevokeProductKeyLicensesRequestBody();
            inValue.Body.machineId = machineId;
            inValue.Body.productKey = productKey;
            inValue.Body.revocationTicket = revocationTicket;
            VcLicenseServerModule.LicenseService1.RevokeProductKeyLicensesResponse retVal = ((VcLicenseServerModule.LicenseService1.NetworkClientServiceSoap)(this)).RevokeProductKeyLicenses(inValue);
            return retVal.Body.RevokeProductKeyLicensesResult;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.Threading.Tasks.Task<VcLicenseServerModule.LicenseService1.RevokeProductKeyLicensesResponse> VcLicenseServerModule.LicenseService1.NetworkClientServiceSoap.RevokeProductKeyLicensesAsync(VcLicenseServerModule.LicenseService1.RevokeProductKeyLicensesRequest request) {
            return base.Channel.RevokeProductKeyLicensesAsync(request);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        VcLicenseServerModule.LicenseService1.DeactivateExpiredActivationResponse VcLicenseServerModule.LicenseService1.NetworkClientServiceSoap.DeactivateExpiredActivation(VcLicenseServerModule.LicenseService1.DeactivateExpiredActivationRequest request) {
            return base.Channel.DeactivateExpiredActivation(request);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.Threading.Tasks.Task<VcLicenseServerModule.LicenseService1.DeactivateExpiredActivationResponse> VcLicenseServerModule.LicenseService1.NetworkClientServiceSoap.DeactivateExpiredActivationAsync(VcLicenseServerModule.LicenseService1.DeactivateExpiredActivationRequest request) {
            return base.Channel.DeactivateExpiredActivationAsync(request);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        VcLicenseServerModule.LicenseService1.UpgradeServerResponse VcLicenseServerModule.LicenseService1.NetworkClientServiceSoap.UpgradeServer(VcLicenseServerModule.LicenseService1.UpgradeServerRequest request) {
            return base.Channel.UpgradeServer(request);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.Threading.Tasks.Task<VcLicenseServerModule.LicenseService1.UpgradeServerResponse> VcLicenseServerModule.LicenseService1.NetworkClientServiceSoap.UpgradeServerAsync(VcLicenseServerModule.LicenseService1.UpgradeServerRequest request) {
            return base.Channel.UpgradeServerAsync(request);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        VcLicenseServerModule.LicenseService1.SplitProductKeyResponse VcLicenseServerModule.LicenseService1.NetworkClientServiceSoap.SplitProductKey(VcLicenseServerModule.LicenseService1.SplitProductKeyRequest request) {
            return base.Channel.SplitProductKey(request);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.Threading.Tasks.Task<VcLicenseServerModule.LicenseService1.SplitProductKeyResponse> VcLicenseServerModule.LicenseService1.NetworkClientServiceSoap.SplitProductKeyAsync(VcLicenseServerModule.LicenseService1.SplitProductKeyRequest request) {
            return base.Channel.SplitProductKeyAsync(request);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        VcLicenseServerModule.LicenseService1.GetMachineActivationStatusResponse VcLicenseServerModule.LicenseService1.NetworkClientServiceSoap.GetMachineActivationStatus(VcLicenseServerModule.LicenseService1.GetMachineActivationStatusRequest request) {
            return base.Channel.GetMachineActivationStatus(request);
        }
        
        public VcLicenseServerModule.LicenseService1.RequestResult GetMachineActivationStatus(string machineId) {
            VcLicenseServerModule.LicenseService1.GetMachineActivationStatusRequest inValue = new VcLicenseServerModule.LicenseService1.GetMachineActivationStatusRequest();
            inValue.Body = new VcLicenseServerModule.LicenseService1.GetMachineActivationStatusRequestBody();
            inValue.Body.machineId = machineId;
            VcLicenseServerModule.LicenseService1.GetMachineActivationStatusResponse retVal = ((VcLicenseServerModule.LicenseService1.NetworkClientServiceSoap)(this)).GetMachineActivationStatus(inValue);
            return retVal.Body.GetMachineActivationStatusResult;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.Threading.Tasks.Task<VcLicenseServerModule.LicenseService1.GetMachineActivationStatusResponse> VcLicenseServerModule.LicenseService1.NetworkClientServiceSoap.GetMachineActivationStatusAsync(VcLicenseServerModule.LicenseService1.GetMachineActivationStatusRequest request) {
            return base.Channel.GetMachineActivationStatusAsync(request);
        }
    }
}
