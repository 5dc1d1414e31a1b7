// Stand-in for the online licence service (SOAP contract LicenseService1.NetworkClientServiceSoap).
// It is a licence server that grants nothing: every activation, validation, revocation,
// deactivation, split, upgrade and status query is refused with ResultType.What.
using System.Threading.Tasks;
using VcLicenseServerModule.LicenseService1;

namespace ActivationService
{
    public class NetworkClientService : NetworkClientServiceSoap
    {
        public const string Refusal = "Refused: this stand-in licence server grants no licences.";

        static RequestResult Refused() => new RequestResult { Type = ResultType.What, Result = Refusal };

        public ActivateProductKeyResponse ActivateProductKey(ActivateProductKeyRequest request) =>
            new ActivateProductKeyResponse(new ActivateProductKeyResponseBody(Refused()));

        public Task<ActivateProductKeyResponse> ActivateProductKeyAsync(ActivateProductKeyRequest request) =>
            Task.FromResult(ActivateProductKey(request));

        public ActivateProductKey2Response ActivateProductKey2(ActivateProductKey2Request request) =>
            new ActivateProductKey2Response(new ActivateProductKey2ResponseBody(Refused()));

        public Task<ActivateProductKey2Response> ActivateProductKey2Async(ActivateProductKey2Request request) =>
            Task.FromResult(ActivateProductKey2(request));

        public QueryProductKeyInformationResponse QueryProductKeyInformation(QueryProductKeyInformationRequest request) =>
            new QueryProductKeyInformationResponse(new QueryProductKeyInformationResponseBody(Refused(), 0, null));

        public Task<QueryProductKeyInformationResponse> QueryProductKeyInformationAsync(QueryProductKeyInformationRequest request) =>
            Task.FromResult(QueryProductKeyInformation(request));

        public QueryProductKeyInformation2Response QueryProductKeyInformation2(QueryProductKeyInformation2Request request) =>
            new QueryProductKeyInformation2Response(new QueryProductKeyInformation2ResponseBody(Refused(), 0, null, null, null));

        public Task<QueryProductKeyInformation2Response> QueryProductKeyInformation2Async(QueryProductKeyInformation2Request request) =>
            Task.FromResult(QueryProductKeyInformation2(request));

        public RevokeProductKeyLicensesResponse RevokeProductKeyLicenses(RevokeProductKeyLicensesRequest request) =>
            new RevokeProductKeyLicensesResponse(new RevokeProductKeyLicensesResponseBody(Refused()));

        public Task<RevokeProductKeyLicensesResponse> RevokeProductKeyLicensesAsync(RevokeProductKeyLicensesRequest request) =>
            Task.FromResult(RevokeProductKeyLicenses(request));

        public DeactivateExpiredActivationResponse DeactivateExpiredActivation(DeactivateExpiredActivationRequest request) =>
            new DeactivateExpiredActivationResponse(new DeactivateExpiredActivationResponseBody(Refused()));

        public Task<DeactivateExpiredActivationResponse> DeactivateExpiredActivationAsync(DeactivateExpiredActivationRequest request) =>
            Task.FromResult(DeactivateExpiredActivation(request));

        public UpgradeServerResponse UpgradeServer(UpgradeServerRequest request) =>
            new UpgradeServerResponse(new UpgradeServerResponseBody(Refused()));

        public Task<UpgradeServerResponse> UpgradeServerAsync(UpgradeServerRequest request) =>
            Task.FromResult(UpgradeServer(request));

        public SplitProductKeyResponse SplitProductKey(SplitProductKeyRequest request) =>
            new SplitProductKeyResponse(new SplitProductKeyResponseBody(Refused()));

        public Task<SplitProductKeyResponse> SplitProductKeyAsync(SplitProductKeyRequest request) =>
            Task.FromResult(SplitProductKey(request));

        public GetMachineActivationStatusResponse GetMachineActivationStatus(GetMachineActivationStatusRequest request) =>
            new GetMachineActivationStatusResponse(new GetMachineActivationStatusResponseBody(Refused()));

        public Task<GetMachineActivationStatusResponse> GetMachineActivationStatusAsync(GetMachineActivationStatusRequest request) =>
            Task.FromResult(GetMachineActivationStatus(request));
    }
}
