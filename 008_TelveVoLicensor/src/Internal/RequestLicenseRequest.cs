using System.ComponentModel.Composition;
using TelveVo.Licensor.Internal.API;

namespace TelveVo.Licensor.Internal
{
    partial class RequestLicenseRequest : ChallengeResponseRequest, IRequestLicenseRequest
    {
        public virtual NetworkServerMode NetworkServerMode { get => _networkServerMode; set => _networkServerMode = value; }
        public virtual string FeatureName { get => _featureName; set => _featureName = value; }
        public virtual string FeatureVersion { get => _featureVersion; set => _featureVersion = value; }
        public virtual ILicenseImpl BackgroundLicenseInstance { get => _backgroundLicenseInstance; set => _backgroundLicenseInstance = value; }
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
    }

    /// <summary>
    /// Each class in this chain imports one dependency through MEF and passes it one level down.
    /// RequestLicenseFactory at the bottom ends up supplying all seven.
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

    internal class RequestLicenseFactoryWithInfo : RequestLicenseFactoryBase
    {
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
            IFactory<IGetLicenseInfoRequest> getLicenseInfoRequestFactory = _getLicenseInfoRequestFactory;
            return new RequestLicenseRequest(computerIdFactory, handleStore, nativeLicenseApi, pendingReacquireQueue, productKeyTracker, serverConnectionManager, getLicenseInfoRequestFactory);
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
    /// CreateInstance returns a new RequestLicenseRequest on every call.
    /// </summary>
    [Export(typeof(IFactory<IRequestLicenseRequest>))]
    internal class RequestLicenseFactory : RequestLicenseFactoryWithComputerId, IFactory<IRequestLicenseRequest>
    {
        public virtual IRequestLicenseRequest CreateInstance()
        {
            return CreateWithComputerId();
        }
    }
}
