namespace VcLicenseServerModule.LicenseService1 {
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
}
