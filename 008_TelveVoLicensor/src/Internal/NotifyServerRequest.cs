using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Globalization;
using TelveVo.Licensor.Internal.API;
using TelveVo.Licensor.Utility;

namespace TelveVo.Licensor.Internal
{
    /// <summary>
    /// Request carrying key/value parameters for the server; every instance starts with this
    /// machine's id part. They reach the server as the client data of a renewal of a held license.
    /// </summary>
    internal class NotifyServerRequest : Request, INotifyServerRequest
    {
        private readonly Dictionary<string, string> _parameters;
        private readonly IHandleStore _handleStore;
        private readonly INativeLicenseApi _nativeLicenseApi;

        public NotifyServerRequest(IComputerIdFactory computerIdFactory, IHandleStore handleStore, INativeLicenseApi nativeLicenseApi)
        {
            this._parameters = new Dictionary<string, string>();
            this._handleStore = handleStore;
            this._nativeLicenseApi = nativeLicenseApi;
            this._parameters["machineId"] = computerIdFactory.ThisComputer.IdPart;
        }

        public Dictionary<string, string> Parameters
        {
            get
            {
                return this._parameters;
            }
        }

        /// <summary>
        /// With no license held there is no renewal to carry the notice, and nothing is sent.
        /// </summary>
        protected override void DoRequest()
        {
            HandleEntry? entry = _handleStore.SomeLicenseHandle;
            if (entry.HasValue)
            {
                var challengeResponse = new NativeChallengeResponse();
                var serverData = new NativeServerData();
                serverData.Input = new SfntStringFilter().EncodeStringMap(_parameters);
                _nativeLicenseApi.RenewLicense(entry.Value.Handle, ref challengeResponse, ref serverData, true);
            }
        }
    }

    /// <summary>
    /// Tells the license server which features this machine borrows ("checkOut", with the days)
    /// or returns ("checkIn"), in the form the server's access plug-in reads.
    /// </summary>
    [Export(typeof(INotifyServer))]
    internal class NotifyServer : INotifyServer
    {
        [Import] private IComputerIdFactory _computerIdFactory;
        [Import] private IHandleStore _handleStore;
        [Import] private INativeLicenseApi _nativeLicenseApi;
        [Import] private IRequestHandler _requestHandler;

        public virtual void NotifyBorrow(string features, int days)
        {
            var request = CreateRequest("checkOut", features);
            request.Parameters["days"] = days.ToString(CultureInfo.InvariantCulture);
            _requestHandler.ExecuteRequest(request);
        }

        public virtual void NotifyReturn(string features)
        {
            _requestHandler.ExecuteRequest(CreateRequest("checkIn", features));
        }

        private NotifyServerRequest CreateRequest(string command, string features)
        {
            var request = new NotifyServerRequest(_computerIdFactory, _handleStore, _nativeLicenseApi);
            request.Parameters["command"] = command;
            request.Parameters["features"] = features;
            return request;
        }
    }
}
