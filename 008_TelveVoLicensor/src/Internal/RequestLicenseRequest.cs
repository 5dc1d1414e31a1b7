/*
 * Requests a license for one feature and version through the native license API, and builds such
 * requests through a chain of factory classes. DoRequest chooses the network or the internal store
 * and sends a challenge along with the computer id. It records the returned handle and passes the
 * server output to the product key tracker. Each factory level imports one dependency through MEF
 * and passes it to its base class method. That method adds its own import, until
 * RequestLicenseFactoryWithInfo calls the constructor.
 */
using System.ComponentModel.Composition;
using TelveVo.Licensor.Internal.API;

namespace TelveVo.Licensor.Internal
{
    /// <summary>
    /// DoRequest reads the feature, version, mode and background license properties, so they are
    /// set before the request executes.
    /// </summary>
    internal class RequestLicenseRequest : ChallengeResponseRequest, IRequestLicenseRequest
    {
        public virtual NetworkServerMode NetworkServerMode { get => _networkServerMode; set => _networkServerMode = value; }
        public virtual string FeatureName { get => _featureName; set => _featureName = value; }
        public virtual string FeatureVersion { get => _featureVersion; set => _featureVersion = value; }
        /// <summary>
        /// When set, a LicenseServerException puts this license in the reacquire queue before the
        /// error is rethrown.
        /// </summary>
        public virtual ILicenseImpl BackgroundLicenseInstance { get => _backgroundLicenseInstance; set => _backgroundLicenseInstance = value; }
        /// <summary>
        /// Stays 0 until DoRequest has received a handle from the native API.
        /// </summary>
        public virtual uint Handle => _handle;

        private IComputerIdFactory _computerIdFactory;
        private IHandleStore _handleStore;
        private INativeLicenseApi _nativeLicenseApi;
        private IPendingReacquireQueue _pendingReacquireQueue;
        private IProductKeyTracker _productKeyTracker;
        private IServerConnectionManager _serverConnectionManager;
        private IFactory<IGetLicenseInfoRequest> _getLicenseInfoRequestFactory;
        private NetworkServerMode _networkServerMode;
        private string _featureName;
        private string _featureVersion;
        private ILicenseImpl _backgroundLicenseInstance;
        private uint _handle;

        public RequestLicenseRequest(IComputerIdFactory computerIdFactory, IHandleStore handleStore, INativeLicenseApi nativeLicenseApi,
                                     IPendingReacquireQueue pendingReacquireQueue, IProductKeyTracker productKeyTracker,
                                     IServerConnectionManager serverConnectionManager, IFactory<IGetLicenseInfoRequest> getLicenseInfoRequestFactory)
        {
            _computerIdFactory = computerIdFactory;
            _handleStore = handleStore;
            _nativeLicenseApi = nativeLicenseApi;
            _pendingReacquireQueue = pendingReacquireQueue;
            _productKeyTracker = productKeyTracker;
            _serverConnectionManager = serverConnectionManager;
            _getLicenseInfoRequestFactory = getLicenseInfoRequestFactory;
        }

        /// <summary>
        /// Asks the network server unless the mode forbids it or the server cannot be used, else the
        /// internal store. The handle is kept for renewal and the server data may set a product's
        /// active key. A background license that the server could not serve waits in the reacquire
        /// queue for the renewal service.
        /// </summary>
        protected override void DoRequest()
        {
            var source = LicenseLocations.Network;
            // The network store is tried unless the mode is DoNotUse, with true passed only for
            // UseAlways; a false result falls back to the internal store.
            if (_networkServerMode == NetworkServerMode.DoNotUse ||
                !_serverConnectionManager.TryUseNetworkLicenseStore(_networkServerMode == NetworkServerMode.UseAlways))
            {
                source = LicenseLocations.Internal;
                if (!_serverConnectionManager.TryUseInternalLicenseStore())
                {
                    // Neither store can be used, so the request fails with a localized message.
                    throw new NotSupportedByLicenseException(I18n.GetString(127u));
                }
            }

            var challengeResponse = new NativeChallengeResponse();
            var serverData = new NativeServerData();
            // The native call receives the local computer id in the server data input.
            serverData.Input = "computerId=" + _computerIdFactory.ThisComputer.IdPart;
            // The challenge is filled before the native call, and ReadResponse reads the answer
            // from the same struct afterwards.
            SetChallenge(ref challengeResponse);
            try
            {
                _handle = _nativeLicenseApi.RequestLicense(_featureName, _featureVersion, ref challengeResponse, ref serverData);
            }
            catch (LicenseServerException)
            {
                // Only a LicenseServerException leads to the reacquire queue. It is rethrown
                // either way, so no handle is recorded.
                if (_backgroundLicenseInstance != null)
                {
                    _pendingReacquireQueue.AddPendingReacquireLicense(_backgroundLicenseInstance, _featureName, _featureVersion);
                }
                throw;
            }
            ReadResponse(ref challengeResponse);
            // The handle is recorded with the chosen store only after ReadResponse has returned.
            _handleStore.AddHandle(_handle, _featureName, _featureVersion, source);
            // The server output is processed last, after the handle is stored.
            _productKeyTracker.ProcessServerData(_featureName, _featureVersion, serverData.Output);
        }
    }

    /// <summary>
    /// Root of the factory chain; it takes every dependency as an explicit argument.
    /// </summary>
    internal class RequestLicenseFactoryBase
    {
        protected RequestLicenseRequest CreateWithAllDependencies(
                  IComputerIdFactory computerIdFactory
                , IHandleStore handleStore
                , INativeLicenseApi nativeLicenseApi
                , IPendingReacquireQueue pendingReacquireQueue
                , IProductKeyTracker productKeyTracker
                , IServerConnectionManager serverConnectionManager
                , IFactory<IGetLicenseInfoRequest> getLicenseInfoRequestFactory)
        {
            return new RequestLicenseRequest(computerIdFactory, handleStore, nativeLicenseApi, pendingReacquireQueue, productKeyTracker, serverConnectionManager, getLicenseInfoRequestFactory);
        }
    }

    /// <summary>
    /// Each derived factory below adds one imported field and a method that passes it, with the
    /// arguments it received, to its base class method.
    /// </summary>
    internal class RequestLicenseFactoryWithInfo : RequestLicenseFactoryBase
    {
        /// <summary>
        /// MEF fills imported fields after construction, so creation works only on a composed
        /// instance; an unfilled field reaches the request as null.
        /// </summary>
        [Import(typeof(IFactory<IGetLicenseInfoRequest>))]
        private IFactory<IGetLicenseInfoRequest> _getLicenseInfoRequestFactory;

        protected RequestLicenseRequest CreateWithGetInfoFactory(
                  IComputerIdFactory computerIdFactory
                , IHandleStore handleStore
                , INativeLicenseApi nativeLicenseApi
                , IPendingReacquireQueue pendingReacquireQueue
                , IProductKeyTracker productKeyTracker
                , IServerConnectionManager serverConnectionManager)
        {
            // End of the chain: the imported info factory completes the constructor arguments.
            return new RequestLicenseRequest(computerIdFactory, handleStore, nativeLicenseApi, pendingReacquireQueue, productKeyTracker, serverConnectionManager, _getLicenseInfoRequestFactory);
        }
    }

    internal class RequestLicenseFactoryWithConnection : RequestLicenseFactoryWithInfo
    {
        [Import(typeof(IServerConnectionManager))]
        private IServerConnectionManager _serverConnectionManager;

        protected RequestLicenseRequest CreateWithConnectionManager(
                  IComputerIdFactory computerIdFactory
                , IHandleStore handleStore
                , INativeLicenseApi nativeLicenseApi
                , IPendingReacquireQueue pendingReacquireQueue
                , IProductKeyTracker productKeyTracker)
        {
            return CreateWithGetInfoFactory(computerIdFactory, handleStore, nativeLicenseApi, pendingReacquireQueue, productKeyTracker, _serverConnectionManager);
        }
    }

    internal class RequestLicenseFactoryWithKeyTracker : RequestLicenseFactoryWithConnection
    {
        [Import(typeof(IProductKeyTracker))]
        private IProductKeyTracker _productKeyTracker;

        protected RequestLicenseRequest CreateWithProductKeyTracker(
                  IComputerIdFactory computerIdFactory
                , IHandleStore handleStore
                , INativeLicenseApi nativeLicenseApi
                , IPendingReacquireQueue pendingReacquireQueue)
        {
            return CreateWithConnectionManager(computerIdFactory, handleStore, nativeLicenseApi, pendingReacquireQueue, _productKeyTracker);
        }
    }

    internal class RequestLicenseFactoryWithReacquire : RequestLicenseFactoryWithKeyTracker
    {
        [Import(typeof(IPendingReacquireQueue))]
        private IPendingReacquireQueue _pendingReacquireQueue;

        protected RequestLicenseRequest CreateWithReacquireQueue(
                  IComputerIdFactory computerIdFactory
                , IHandleStore handleStore
                , INativeLicenseApi nativeLicenseApi)
        {
            return CreateWithProductKeyTracker(computerIdFactory, handleStore, nativeLicenseApi, _pendingReacquireQueue);
        }
    }

    internal class RequestLicenseFactoryWithNativeApi : RequestLicenseFactoryWithReacquire
    {
        [Import(typeof(INativeLicenseApi))]
        private INativeLicenseApi _nativeLicenseApi;

        protected RequestLicenseRequest CreateWithNativeLicenseApi(
                  IComputerIdFactory computerIdFactory
                , IHandleStore handleStore)
        {
            return CreateWithReacquireQueue(computerIdFactory, handleStore, _nativeLicenseApi);
        }
    }

    internal class RequestLicenseFactoryWithHandleStore : RequestLicenseFactoryWithNativeApi
    {
        [Import(typeof(IHandleStore))]
        private IHandleStore _handleStore;

        protected RequestLicenseRequest CreateWithHandleStore(IComputerIdFactory computerIdFactory)
        {
            return CreateWithNativeLicenseApi(computerIdFactory, _handleStore);
        }
    }

    internal class RequestLicenseFactoryWithComputerId : RequestLicenseFactoryWithHandleStore
    {
        [Import(typeof(IComputerIdFactory))]
        private IComputerIdFactory _computerIdFactory;

        protected RequestLicenseRequest CreateWithComputerId()
        {
            return CreateWithHandleStore(_computerIdFactory);
        }
    }

    /// <summary>
    /// The only exported type in this file; each CreateInstance call builds a new request.
    /// </summary>
    [Export(typeof(IFactory<IRequestLicenseRequest>))]
    internal class RequestLicenseFactory : RequestLicenseFactoryWithComputerId, IFactory<IRequestLicenseRequest>
    {
        /// <summary>
        /// The chain runs from the computer id factory through the handle store, native API,
        /// reacquire queue, key tracker and connection manager, then to the info factory and the
        /// constructor.
        /// </summary>
        public virtual IRequestLicenseRequest CreateInstance()
        {
            return CreateWithComputerId();
        }
    }
}
