/*
 * Exposes the current session's network timeout and tracing settings without storing any of them
 * locally. The timeout is read from and written to the server connection manager's Settings,
 * converting between whole seconds and TimeSpan. Trace file path and level each go through a new
 * setup-tracing request, tagged Get or Set and run by the request handler. The object is exported
 * under the ICurrentLicensorSessionSettings contract, and its three collaborators are supplied by
 * that import.
 */
using System;
using System.ComponentModel.Composition;
using TelveVo.Licensor.Internal.API;

namespace TelveVo.Licensor
{
    /// <summary>
    /// Settings of the current Licensor session.
    /// </summary>
    [Export(typeof(ICurrentLicensorSessionSettings))]
    class CurrentLicensorSessionSettings : ICurrentLicensorSessionSettings
    {
        private IRequestHandler _requestHandler;
        private IServerConnectionManager _serverConnectionManager;
        private IFactory<ISetupTracingRequest> _setupTracingRequestFactory;

        [ImportingConstructor]
        public CurrentLicensorSessionSettings([Import] IRequestHandler requestHandler,
                                              [Import] IServerConnectionManager serverConnectionManager,
                                              [Import] IFactory<ISetupTracingRequest> setupTracingRequestFactory)
        {
            _requestHandler = requestHandler;
            _serverConnectionManager = serverConnectionManager;
            _setupTracingRequestFactory = setupTracingRequestFactory;
        }

        public virtual TimeSpan NetworkServerTimeoutInterval
        {
            get
            {
                var serverSettings = _serverConnectionManager.Settings;
                return TimeSpan.FromSeconds(serverSettings.ServerConnectionTimeout);
            }
            set
            {
                var serverSettings = _serverConnectionManager.Settings;
                // Converting through an int cuts off the fractional part, so a value of 2.9
                // seconds is stored as 2, and the getter then returns 00:00:02.
                serverSettings.ServerConnectionTimeout = (int)value.TotalSeconds;
                // Assigning the edited settings back hands them to the manager's setter, so the
                // change takes effect whether Settings returns a copy or a shared object.
                _serverConnectionManager.Settings = serverSettings;
            }
        }

        public virtual string TraceFilePath
        {
            get
            {
                // Each access builds a fresh request, so successive reads always query the handler
                // and never reuse an earlier result.
                var request = _setupTracingRequestFactory.CreateInstance();
                request.Action = SetupAction.Get;
                _requestHandler.ExecuteRequest(request);
                // FilePath is read only after ExecuteRequest, because the Get action relies on the
                // handler to fill it in.
                return request.FilePath;
            }
            set
            {
                var request = _setupTracingRequestFactory.CreateInstance();
                request.Action = SetupAction.Set;
                // The path is put on the request before it runs, so the handler receives it
                // together with the Set action.
                request.FilePath = value;
                _requestHandler.ExecuteRequest(request);
            }
        }

        public virtual TraceLevels TraceLevel
        {
            get
            {
                var request = _setupTracingRequestFactory.CreateInstance();
                request.Action = SetupAction.Get;
                _requestHandler.ExecuteRequest(request);
                // Level holds the answer only after the handler has processed the Get request.
                return request.Level;
            }
            set
            {
                var request = _setupTracingRequestFactory.CreateInstance();
                request.Action = SetupAction.Set;
                request.Level = value;
                _requestHandler.ExecuteRequest(request);
            }
        }
    }
}
