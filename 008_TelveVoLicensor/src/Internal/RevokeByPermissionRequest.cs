/*
 * Deactivates licenses with a permission ticket, either in the standalone store or on the network
 * server. Any confirmation ticket goes back through a caller-supplied callback. DoRequest picks
 * the path from the connection manager. Each path switches to its store and passes the matching
 * native deactivate method to Revoke, which does the common checks and result handling. Small
 * factory classes supply the constructor arguments, adding one MEF-imported dependency per level.
 */
using System;
using System.ComponentModel.Composition;
using TelveVo.Licensor.Internal.API;

namespace TelveVo.Licensor.Internal
{
    internal class RevokeByPermissionRequest : Request, IRevokeByPermissionRequest
    {
        /// <summary>
        /// Dispose(true) is called only if an assignment throws before constructed is set.
        /// </summary>
        public RevokeByPermissionRequest(
            ILicenseContainer licenseContainer
            , INativeFeaturesApi nativeFeaturesApi
            , INativeInfoApi nativeInfoApi
            , IServerConnectionManager serverConnectionManager)
        {
            bool constructed = false;
            try
            {
                _licenseContainer       = licenseContainer;
                _nativeFeaturesApi      = nativeFeaturesApi;
                _nativeInfoApi          = nativeInfoApi;
                _serverConnectionManager = serverConnectionManager;
                constructed = true;
            }
            finally
            {
                if (!constructed)
                {
                    base.Dispose(true);
                }
            }
        }

        /// <summary>
        /// Passed to the native deactivate call without a check, so null reaches it unchanged.
        /// </summary>
        public virtual string PermissionTicket { get => _permissionTicket; set => _permissionTicket = value; }
        public virtual FeatureEntry[] AffectedFeatures { get => _affectedFeatures; set => _affectedFeatures = value; }
        /// <summary>
        /// Receives the confirmation ticket; Revoke throws ArgumentNullException when it is null.
        /// </summary>
        public virtual Action<string> StoreConfirmationTicket { get => _storeConfirmationTicket; set => _storeConfirmationTicket = value; }

        protected override void DoRequest()
        {
            // The local-store flag alone decides the path; neither path falls back to the other.
            if (_serverConnectionManager.UseLocalStore)
            {
                DoStandaloneRevoke();
            }
            else
            {
                DoNetworkRevoke();
            }
        }

        private void DoNetworkRevoke()
        {
            // If the network store cannot be used, the method returns without deactivating or
            // throwing, so the request ends without an error.
            if (_serverConnectionManager.TryUseNetworkLicenseStore(true))
            {
                Revoke(_nativeFeaturesApi.DeactivateNetworkLicenseByPermissionTicket);
            }
        }

        /// <summary>
        /// The same steps as the network path, against the internal store.
        /// </summary>
        private void DoStandaloneRevoke()
        {
            if (_serverConnectionManager.TryUseInternalLicenseStore())
            {
                Revoke(_nativeFeaturesApi.DeactivateStandaloneLicenseByPermissionTicket);
            }
        }

        private void Revoke(Func<string, NativeDeactivateResult> deactivate)
        {
            // Both checks run before the native call, so a missing feature list or callback stops
            // the request before any license is deactivated.
            if (_affectedFeatures == null)
            {
                throw new ArgumentNullException();
            }
            if (_storeConfirmationTicket == null)
            {
                throw new ArgumentNullException();
            }

            NativeDeactivateResult result = deactivate(
                _permissionTicket);

            string confirmationTicket = result.ConfirmationTicket;
            // A null or empty ticket is not passed to the callback.
            if (!string.IsNullOrEmpty(confirmationTicket))
            {
                // The ticket is stored before the error check, so a ticket returned together with
                // an error still reaches the caller.
                _storeConfirmationTicket(confirmationTicket);
            }

            Exception nativeError = result.Error;
            if (nativeError != null)
            {
                // The native error object is thrown as is, after the ticket has been handled.
                throw nativeError;
            }
        }

        private ILicenseContainer _licenseContainer;
        private INativeFeaturesApi _nativeFeaturesApi;
        private INativeInfoApi _nativeInfoApi;
        private IServerConnectionManager _serverConnectionManager;
        private string _permissionTicket;
        private FeatureEntry[] _affectedFeatures;
        private Action<string> _storeConfirmationTicket;
    }

    internal class RevokeByPermissionFactoryBase
    {
        /// <summary>
        /// Builds a request from explicit arguments only.
        /// </summary>
        protected RevokeByPermissionRequest CreateRevokeRequest(
            ILicenseContainer licenseContainer
            , INativeFeaturesApi nativeFeaturesApi
            , INativeInfoApi nativeInfoApi
            , IServerConnectionManager serverConnectionManager)
        {
            return new RevokeByPermissionRequest(licenseContainer, nativeFeaturesApi, nativeInfoApi, serverConnectionManager);
        }
    }

    internal class RevokeByPermissionFactoryWithConnection : RevokeByPermissionFactoryBase
    {
        [Import(typeof(IServerConnectionManager))]
        private IServerConnectionManager _serverConnectionManager;

        /// <summary>
        /// Supplies the imported connection manager and constructs the request directly rather than
        /// through the base method.
        /// </summary>
        protected RevokeByPermissionRequest CreateWithConnectionManager(
            ILicenseContainer licenseContainer
            , INativeFeaturesApi nativeFeaturesApi
            , INativeInfoApi nativeInfoApi)
        {
            return new RevokeByPermissionRequest(licenseContainer, nativeFeaturesApi, nativeInfoApi, _serverConnectionManager);
        }
    }

    internal class RevokeByPermissionFactoryWithNativeInfoApi : RevokeByPermissionFactoryWithConnection
    {
        [Import(typeof(INativeInfoApi))]
        private INativeInfoApi _nativeInfoApi;

        /// <summary>
        /// Adds the imported info API and passes it to CreateWithConnectionManager; the caller
        /// still supplies the container and the features API.
        /// </summary>
        protected RevokeByPermissionRequest CreateWithNativeInfoApi(
            ILicenseContainer licenseContainer
            , INativeFeaturesApi nativeFeaturesApi)
        {
            return CreateWithConnectionManager(licenseContainer, nativeFeaturesApi, _nativeInfoApi);
        }
    }
}
