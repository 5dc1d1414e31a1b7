// Stand-in for the online customer portal service (WCF contract LicenseService2.IClientService).
// Uploaded request chunks are stored in memory under their request id. It is a licence server
// that grants nothing: product-key queries, processed requests and their results, and
// registrations are refused (OperationResultType.Denied, ResultType.What).
using System;
using System.Collections.Generic;
using System.Linq;
using System.ServiceModel;
using System.Threading.Tasks;
using VcLicenseServerModule.Enum;
using VcLicenseServerModule.LicenseService2;

namespace ActivationService
{
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.Single, ConcurrencyMode = ConcurrencyMode.Multiple)]
    public class ClientService : IClientService
    {
        readonly Dictionary<string, List<string>> _requests = new Dictionary<string, List<string>>();

        /// <summary>
        /// The chunks stored for a request, in upload order, or null for an unknown request id.
        /// </summary>
        public string[] GetChunks(string requestId)
        {
            lock (_requests)
                return _requests.TryGetValue(requestId, out var chunks) ? chunks.ToArray() : null;
        }

        static OperationResult Result(OperationResultType type, string message) =>
            new OperationResult { Type = type, Message = message };

        static OperationResult Refused() => Result(OperationResultType.Denied, NetworkClientService.Refusal);

        static OperationResult Unknown() => Result(OperationResultType.Error, "Unknown request id.");

        bool IsKnown(string requestId)
        {
            lock (_requests)
                return requestId != null && _requests.ContainsKey(requestId);
        }

        /// <summary>
        /// Appends a chunk; an empty request id starts a new request. With a start index the chunk
        /// must continue the stored text exactly.
        /// </summary>
        OperationResult Store(string requestId, int? startIndex, char[] data, out string newRequestId)
        {
            newRequestId = null;
            lock (_requests)
            {
                if (string.IsNullOrEmpty(requestId))
                    _requests.Add(requestId = Guid.NewGuid().ToString("N"), new List<string>());
                else if (!_requests.ContainsKey(requestId))
                    return Unknown();
                var chunks = _requests[requestId];
                if (startIndex != null && startIndex != chunks.Sum(c => c.Length))
                    return Result(OperationResultType.Error, "Chunk does not continue the request.");
                chunks.Add(new string(data ?? new char[0]));
            }
            newRequestId = requestId;
            return Result(OperationResultType.Success, "");
        }

        /// <summary>
        /// The result of a processed request is the refusal, handed out in slices.
        /// </summary>
        static ResultData Slice(int startIndex, int maxCount)
        {
            string text = NetworkClientService.Refusal;
            int start = Math.Min(Math.Max(startIndex, 0), text.Length);
            int count = Math.Min(Math.Max(maxCount, 0), text.Length - start);
            return new ResultData { Data = text.ToCharArray(start, count), TotalLength = text.Length };
        }

        public ProductKeyInfo QueryProductKey(string computerId, string productKey) => null;

        public Task<ProductKeyInfo> QueryProductKeyAsync(string computerId, string productKey) =>
            Task.FromResult(QueryProductKey(computerId, productKey));

        public QueryProductKey2Response QueryProductKey2(QueryProductKey2Request request) =>
            new QueryProductKey2Response(Refused(), null);

        public Task<QueryProductKey2Response> QueryProductKey2Async(QueryProductKey2Request request) =>
            Task.FromResult(QueryProductKey2(request));

        public QueryProductKey3Response QueryProductKey3(QueryProductKey3Request request) =>
            new QueryProductKey3Response(Refused(), null);

        public Task<QueryProductKey3Response> QueryProductKey3Async(QueryProductKey3Request request) =>
            Task.FromResult(QueryProductKey3(request));

        public string PutRequest(string computerId, string requestId, char[] data)
        {
            Store(requestId, null, data, out var newRequestId);
            return newRequestId;
        }

        public Task<string> PutRequestAsync(string computerId, string requestId, char[] data) =>
            Task.FromResult(PutRequest(computerId, requestId, data));

        public PutRequest2Response PutRequest2(PutRequest2Request request)
        {
            var result = Store(request.requestId, null, request.data, out var newRequestId);
            return new PutRequest2Response(result, newRequestId);
        }

        public Task<PutRequest2Response> PutRequest2Async(PutRequest2Request request) =>
            Task.FromResult(PutRequest2(request));

        public PutRequest3Response PutRequest3(PutRequest3Request request)
        {
            var result = Store(request.requestId, request.startIndex, request.data, out var newRequestId);
            return new PutRequest3Response(result, newRequestId);
        }

        public Task<PutRequest3Response> PutRequest3Async(PutRequest3Request request) =>
            Task.FromResult(PutRequest3(request));

        public RequestResult ProcessRequest(string computerId, string requestId) => IsKnown(requestId)
            ? new RequestResult { Type = ResultType.What, Result = NetworkClientService.Refusal }
            : new RequestResult { Type = ResultType.DontKnow, Result = Unknown().Message };

        public Task<RequestResult> ProcessRequestAsync(string computerId, string requestId) =>
            Task.FromResult(ProcessRequest(computerId, requestId));

        public ProcessRequest2Response ProcessRequest2(ProcessRequest2Request request) =>
            new ProcessRequest2Response(IsKnown(request.requestId) ? Refused() : Unknown(),
                ProcessRequest(request.computerId, request.requestId));

        public Task<ProcessRequest2Response> ProcessRequest2Async(ProcessRequest2Request request) =>
            Task.FromResult(ProcessRequest2(request));

        public ResultData GetResult(string computerId, string requestId, int startIndex, int maxCount) =>
            IsKnown(requestId) ? Slice(startIndex, maxCount) : null;

        public Task<ResultData> GetResultAsync(string computerId, string requestId, int startIndex, int maxCount) =>
            Task.FromResult(GetResult(computerId, requestId, startIndex, maxCount));

        public GetResult2Response GetResult2(GetResult2Request request) =>
            new GetResult2Response(IsKnown(request.requestId) ? Refused() : Unknown(),
                GetResult(request.computerId, request.requestId, request.startIndex, request.maxCount));

        public Task<GetResult2Response> GetResult2Async(GetResult2Request request) =>
            Task.FromResult(GetResult2(request));

        public RegistrationInfo GetRegistrationInfo(string computerId, string emailAddress, string password) => null;

        public Task<RegistrationInfo> GetRegistrationInfoAsync(string computerId, string emailAddress, string password) =>
            Task.FromResult(GetRegistrationInfo(computerId, emailAddress, password));

        public GetRegistrationInfo2Response GetRegistrationInfo2(GetRegistrationInfo2Request request) =>
            new GetRegistrationInfo2Response(Refused(), null);

        public Task<GetRegistrationInfo2Response> GetRegistrationInfo2Async(GetRegistrationInfo2Request request) =>
            Task.FromResult(GetRegistrationInfo2(request));

        public void RegisterUser(string computerId, string emailAddress, string password, RegistrationMode registrationMode, RegistrationInfo registrationInfo, string[] productKeys) =>
            throw new FaultException(NetworkClientService.Refusal);

        public Task RegisterUserAsync(string computerId, string emailAddress, string password, RegistrationMode registrationMode, RegistrationInfo registrationInfo, string[] productKeys) =>
            Task.Run(() => RegisterUser(computerId, emailAddress, password, registrationMode, registrationInfo, productKeys));

        public OperationResult RegisterUser2(string computerId, string emailAddress, string password, RegistrationMode registrationMode, RegistrationInfo registrationInfo, string[] productKeys) =>
            Refused();

        public Task<OperationResult> RegisterUser2Async(string computerId, string emailAddress, string password, RegistrationMode registrationMode, RegistrationInfo registrationInfo, string[] productKeys) =>
            Task.FromResult(RegisterUser2(computerId, emailAddress, password, registrationMode, registrationInfo, productKeys));
    }
}
