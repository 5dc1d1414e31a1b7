namespace VcLicenseServerModule.LicenseService1 {
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [global::System.SerializableAttribute()]
    [global::System.Diagnostics.DebuggerStepThroughAttribute()]
    [global::System.Runtime.Serialization.DataContractAttribute(Name="FeatureLicenseInfo", Namespace="http://licensor.example/licensor/networkclient/")]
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
    
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [global::System.Diagnostics.DebuggerStepThroughAttribute()]
    [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
    [global::System.Runtime.Serialization.DataContractAttribute(Namespace="http://licensor.example/licensor/networkclient/")]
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
    [global::System.Runtime.Serialization.DataContractAttribute(Namespace="http://licensor.example/licensor/networkclient/")]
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
    [global::System.Runtime.Serialization.DataContractAttribute(Namespace="http://licensor.example/licensor/networkclient/")]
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
    [global::System.Runtime.Serialization.DataContractAttribute(Namespace="http://licensor.example/licensor/networkclient/")]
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
    [global::System.Runtime.Serialization.DataContractAttribute(Namespace="http://licensor.example/licensor/networkclient/")]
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
    [global::System.Runtime.Serialization.DataContractAttribute(Namespace="http://licensor.example/licensor/networkclient/")]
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
}
