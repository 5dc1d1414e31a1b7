/*
 * Licensor variant for running as a network license server manager, exported under a named
 * ILicensor contract and created anew for each import. It adds two operations to the base:
 * starting the session in server-manager mode on a given port, and hashing a license code. Both
 * are built as request objects and run through the same request handler the base class uses. The
 * base constructor subscribes to collaborator events and registers this instance with the renewal
 * service before this constructor's body runs. That is why a failure in the body triggers disposal
 * before the exception escapes.
 */
using System;
using System.ComponentModel.Composition;
using TelveVo.Licensor.Internal;
using TelveVo.Licensor.Internal.API;

namespace TelveVo.Licensor
{
    /// <summary>
    /// Licensor API for managing network server usage.
    /// </summary>
    [Export("TelveVoNetworkLicenseServer", typeof(ILicensor))]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    class NetworkLicensor : Licensor, INetworkServer
    {
        /// <summary>
        /// Only this subclass creates code-hash requests, so this factory is not passed on to the
        /// base constructor.
        /// </summary>
        private IFactory<ICalculateCodeHashRequest> _calculateCodeHashRequestFactory;

        [ImportingConstructor]
        public NetworkLicensor([Import] IClientManager clientManager,
                               [Import] ICurrentLicensorSessionSettings currentLicensorSessionSettings,
                               [Import] ILicenseStoreInternal licenseStoreImpl,
                               [Import] ILicensorConfiguration licensorConfiguration,
                               [Import] IProductKeyTracker productKeyTracker,
                               [Import] IRenewalService renewalService,
                               [Import] IRequestHandler requestHandler,
                               [Import] IServerConnectionManager serverConnectionManager,
                               [Import] IFactory<ICalculateCodeHashRequest> calculateCodeHashRequestFactory,
                               [Import] IFactory<IInitializeRequest> initializeRequestFactory,
                               [Import] IFactory<ILicenseImpl> licenseImplFactory,
                               [Import] IFactory<IRequestLicenseRequest> requestLicenseRequestFactory,
                               [Import] IFactory<ITerminateRequest> terminateRequestFactory) :
            base(clientManager, currentLicensorSessionSettings, licenseStoreImpl, licensorConfiguration, productKeyTracker,
                 renewalService, requestHandler, serverConnectionManager, initializeRequestFactory, licenseImplFactory, 
                 requestLicenseRequestFactory, terminateRequestFactory)
        {
            // If the body throws, Dispose(true) runs first to undo the event subscriptions and
            // renewal-service registration the base constructor has already made.
            try
            {
                _calculateCodeHashRequestFactory = calculateCodeHashRequestFactory;
            }
            catch (Exception)
            {
                Dispose(true);
                // A bare throw rethrows the original exception and keeps its stack trace.
                throw;
            }
        }

        /// <summary>
        /// Initializes Licensor session to network server manager mode.
        /// </summary>
        /// 
        /// <param name="portNumber">Port number to which the server will bind.</param>
        /// <param name="settings">Settings for license request or renew protocol. See
        /// LicensorSessionSettings.</param>
        public virtual void Initialize(int portNumber, ILicensorSessionSettings settings)
        {
            // The base method writes the port into the server connection manager's settings before
            // running the Initialize request in ServerManager mode. As a result, the port stays
            // set even if that request then fails.
            InitializeAsServerManager(portNumber, settings);
        }

        /// <summary>
        /// Calculates hash for given license code.
        /// </summary>
        /// <param name="code">License code.</param>
        /// <returns>Calculated hash.</returns>
        public virtual string CalculateCodeHash(string code)
        {
            // A new request is created for each call, so separate hash calculations share no
            // request state.
            ICalculateCodeHashRequest request = _calculateCodeHashRequestFactory.CreateInstance();
            request.LicenseCode = code;
            _requestHandler.ExecuteRequest(request);
            // Hash holds the result only after ExecuteRequest has processed the request.
            return request.Hash;
        }
    }
}
