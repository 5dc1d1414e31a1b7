using System;
using System.Collections.Generic;
using TelveVo.Licensor.Internal;
using TelveVo.Licensor.Internal.API;

namespace TelveVo.Licensor
{
    /// <summary>
    /// Licensor API.
    /// </summary>
    class Licensor : ILicensor, ILicensorClient
    {
        protected IClientManager _clientManager;
        protected ICurrentLicensorSessionSettings _currentLicensorSessionSettings;
        protected ILicenseStoreInternal _licenseStoreImpl;
        protected ILicensorConfiguration _licensorConfiguration;
        protected IProductKeyTracker _productKeyTracker;
        protected IRenewalService _renewalService;
        protected IRequestHandler _requestHandler;
        protected IServerConnectionManager _serverConnectionManager;
        protected IFactory<IInitializeRequest> _initializeRequestFactory;
        protected IFactory<ILicenseImpl> _licenseImplFactory;
        protected IFactory<IRequestLicenseRequest> _requestLicenseRequestFactory;
        protected IFactory<ITerminateRequest> _terminateRequestFactory;

        public Licensor(IClientManager clientManager,
                        ICurrentLicensorSessionSettings currentLicensorSessionSettings,
                        ILicenseStoreInternal licenseStoreImpl,
                        ILicensorConfiguration licensorConfiguration,
                        IProductKeyTracker productKeyTracker,
                        IRenewalService renewalService,
                        IRequestHandler requestHandler,
                        IServerConnectionManager serverConnectionManager,
                        IFactory<IInitializeRequest> initializeRequestFactory,
                        IFactory<ILicenseImpl> licenseImplFactory,
                        IFactory<IRequestLicenseRequest> requestLicenseRequestFactory,
                        IFactory<ITerminateRequest> terminateRequestFactory)
        {
            _clientManager = clientManager;
            _currentLicensorSessionSettings = currentLicensorSessionSettings;
            _licenseStoreImpl = licenseStoreImpl;
            _licensorConfiguration = licensorConfiguration;
            _productKeyTracker = productKeyTracker;
            _renewalService = renewalService;
            _requestHandler = requestHandler;
            _serverConnectionManager = serverConnectionManager;
            _initializeRequestFactory = initializeRequestFactory;
            _licenseImplFactory = licenseImplFactory;
            _requestLicenseRequestFactory = requestLicenseRequestFactory;
            _terminateRequestFactory = terminateRequestFactory;
            // Every subscription made here is undone in ReleaseManagedResources; adding one here
            // without removing it there keeps this instance reachable from the shared services
            // after disposal.
            licensorConfiguration.IsInitializedChanged += OnIsInitializedChanged;
            _clientManager.OperationStarting += OnOperationStarting;
            _clientManager.OperationCompleted += OnOperationCompleted;
            _productKeyTracker.ActiveProductKeySet += OnActiveProductKeySet;
            // Registers this instance with the renewal service so renewal failures and recoveries
            // reach NotifyLicenseRenewalFailed and NotifyLicenseRenewed. Both dispose paths and
            // Disconnect remove it again.
            _renewalService.AddLicensorClient(this);
        }

        /// <summary>
        /// Runs only when Dispose was never called. It reaches the renewal service through
        /// Dispose(false), so that service must still be usable from the finalizer thread.
        /// </summary>
        ~Licensor()
        {
            Dispose(false);
        }

        /// <summary>
        /// The null check on the license store is the "already released" marker: a second Dispose
        /// skips the unsubscriptions, but the renewal client is removed every time, so
        /// RemoveLicensorClient must accept a client that is no longer registered.
        /// </summary>
        private void ReleaseManagedResources()
        {
            if (_licenseStoreImpl != null)
            {
                _licensorConfiguration.IsInitializedChanged -= OnIsInitializedChanged;
                _clientManager.OperationStarting -= OnOperationStarting;
                _clientManager.OperationCompleted -= OnOperationCompleted;
                _productKeyTracker.ActiveProductKeySet -= OnActiveProductKeySet;
                // Clearing the store makes LicenseStore return null and ReadConfigurationSettings
                // fail after disposal.
                _licenseStoreImpl = null;
            }
            _renewalService.RemoveLicensorClient(this);
        }

        /// <summary>
        /// Event unsubscription happens only when disposing; during finalization only the renewal
        /// registration is removed.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                ReleaseManagedResources();
            }
            else
            {
                _renewalService.RemoveLicensorClient(this);
            }
        }

        public void Dispose()
        {
            Dispose(true);
            // After an explicit Dispose the finalizer would only repeat the renewal removal, so it
            // is suppressed.
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Initializes Licensor session to standalone mode.
        /// </summary>
        ///
        /// <param name="settings">Settings for license request or renew protocol. See
        /// LicensorSessionSettings.</param>
        public virtual void Initialize(ILicensorSessionSettings settings)
        {
            // Standalone use always starts in client mode; server manager mode is reached only
            // through InitializeAsServerManager.
            InitializeAsClient(settings);
        }

        /// <summary>
        /// Terminates Licensor session.
        /// </summary>
        public virtual void Terminate()
        {
            // Termination goes through the same request pipeline as initialization and shows no
            // initialization check here, unlike RequestLicense.
            var terminateRequest = _terminateRequestFactory.CreateInstance();
            _requestHandler.ExecuteRequest(terminateRequest);
        }

        /// <summary>
        /// Gets value whether Licensor is properly initialized.
        /// </summary>
        public virtual bool IsInitialized => _licensorConfiguration.IsInitialized();

        public virtual event EventHandler IsInitializedChanged;

        /// <summary>
        /// The handler is copied to a local before the null test so a subscriber leaving between
        /// the test and the call cannot cause a null invocation. The other raise_ methods follow
        /// the same rule.
        /// </summary>
        protected virtual void raise_IsInitializedChanged(object sender, EventArgs args)
        {
            EventHandler handler = IsInitializedChanged;
            if (handler != null)
            {
                handler(sender, args);
            }
        }

        /// <summary>
        /// Requests license from license server or local license store.
        /// </summary>
        /// 
        /// <param name="networkServerMode">Extra environment information which is used for checking
        /// out the license.</param>
        /// <param name="featureName">Name of feature that license must contain.</param>
        /// <param name="featureVersion">Required feature version.</param>
        /// 
        /// <returns>Feature license object.</returns>
        public virtual ILicense RequestLicense(NetworkServerMode networkServerMode, string featureName,
                                               string featureVersion)
        {
            // The challenge passed on is null and the response is discarded; callers that need the
            // response use the overload with the out parameter.
            string response;

            return RequestLicense(networkServerMode, featureName, featureVersion, null, out response);
        }

        /// <summary>
        /// Requests license from license server or local license store, passing
        /// a challenge along with the license request.
        /// <para />
        /// The response to the challenge is returned to the caller.
        /// </summary>
        /// 
        /// <param name="networkServerMode">Extra environment information which is used for checking
        /// out the license.</param>
        /// <param name="featureName">Name of feature that license must contain.</param>
        /// <param name="featureVersion">Required feature version.</param>
        /// <param name="challenge">A challenge code given by the server.</param>
        /// <param name="response">A response to the challenge.</param>
        /// 
        /// <returns>Feature license object.</returns>
        public virtual ILicense RequestLicense(
                NetworkServerMode networkServerMode, string featureName, string featureVersion, string challenge, out string response)
        {
            // Checked before any request is built, so calling this on an uninitialized session
            // throws InvalidOperationException and sends nothing.
            if(!_licensorConfiguration.IsInitialized())
            {
                throw new InvalidOperationException(I18n.GetString(116u));
            }

            var licenseRequest = _requestLicenseRequestFactory.CreateInstance();
            licenseRequest.NetworkServerMode = networkServerMode;
            licenseRequest.FeatureName = featureName;
            licenseRequest.FeatureVersion = featureVersion;
            licenseRequest.Challenge = challenge;
            _requestHandler.ExecuteRequest(licenseRequest);
            // The response is copied back only after the request has executed; if ExecuteRequest
            // throws, the caller's response variable is left unchanged.
            response = licenseRequest.Response;

            var licenseImpl = _licenseImplFactory.CreateInstance();
            // The returned license carries the handle from the request together with the feature
            // name and version the caller asked for, not values read back from the server.
            licenseImpl.Initialize(licenseRequest.Handle, featureName, featureVersion);
            return licenseImpl;

        }

        public virtual event EventHandler<OperationEventArgs> OperationStarting;

        protected virtual void raise_OperationStarting(object sender, OperationEventArgs args)
        {
            EventHandler<OperationEventArgs> handler = OperationStarting;
            if(handler != null)
            {
                handler(sender, args);
            }
        }

        public virtual event EventHandler<OperationEventArgs> OperationCompleted;

        protected virtual void raise_OperationCompleted(object sender, OperationEventArgs args)
        {
            EventHandler<OperationEventArgs> handler = OperationCompleted;
            if(handler != null)
            {
                handler(sender, args);
            }
        }

        /// <summary>
        /// Adds an event handler to be notified when a license check for
        /// delinquent licenses has failed.
        /// </summary>
        public virtual event EventHandler<LicenseCheckFailedEventArgs> LicenseCheckFailed;

        protected virtual void raise_LicenseCheckFailed(object sender, LicenseCheckFailedEventArgs args)
        {
            EventHandler<LicenseCheckFailedEventArgs> handler = LicenseCheckFailed;
            if(handler != null)
            {
                handler(sender, args);
            }
        }

        /// <summary>
        /// Adds an event handler to be notified when licenses have been
        /// renewed successfully.
        /// </summary>
        public virtual event EventHandler LicenseCheckSucceeded;

        protected virtual void raise_LicenseCheckSucceeded(object sender, EventArgs args)
        {
            EventHandler handler = LicenseCheckSucceeded;
            if(handler != null)
            {
                handler(sender, args);
            }
        }

        /// <summary>
        /// Adds an event handler to be notified when a new product key
        /// has been set into the product key tracker.
        /// </summary>
        public virtual event EventHandler<ActiveProductKeySetEventArgs> ActiveProductKeySet;

        protected virtual void raise_ActiveProductKeySet(object sender, ActiveProductKeySetEventArgs args)
        {
            EventHandler<ActiveProductKeySetEventArgs> handler = ActiveProductKeySet;
            if(handler != null)
            {
                handler(sender, args);
            }
        }

        /// <summary>
        /// Instructs Licensor to re-read configuration settings from storage.
        /// </summary>
        public virtual void ReadConfigurationSettings()
        {
            _licenseStoreImpl.LoadConfiguration();
        }

        /// <summary>
        /// Provides read/writing access to license store.
        /// </summary>
        public virtual ILicenseStore LicenseStore => _licenseStoreImpl;

        /// <summary>
        /// Lists all <i> active </i> product keys.
        /// </summary>
        /// 
        /// <returns>List of all active product keys.</returns>
        public virtual IEnumerable<IActiveProductEntry> ActiveProducts
        {
            // Each read builds a new list, so callers get a snapshot that later key changes do not
            // alter, and changing it does not affect the tracker. Like RequestLicense, it throws
            // when the session is not initialized.
            get
            {
                if (!_licensorConfiguration.IsInitialized())
                {
                    throw new InvalidOperationException(I18n.GetString(116u));
                }
                List<IActiveProductEntry> activeProductKeys = new List<IActiveProductEntry>();
                _productKeyTracker.CopyActiveProductKeysTo(activeProductKeys);
                return activeProductKeys;
            }
        }

        /// <summary>
        /// Provides read-only access to settings that were used during initialization.
        /// </summary>
        public virtual ILicensorSessionSettings SessionSettings => _currentLicensorSessionSettings;

        /// <summary>
        /// Handlers signal back through the event arguments. An abort request wins over a critical
        /// delinquent feature; with neither set the result is Success, and also when no handler is
        /// attached.
        /// </summary>
        public virtual NotifyRenewalFailureResult NotifyLicenseRenewalFailed(int graceTimeSecondsLeft,
                                                                          IList<DelinquentHandle> delinquentHandles)
        {
            var args = new LicenseCheckFailedEventArgs(graceTimeSecondsLeft, delinquentHandles);
            raise_LicenseCheckFailed(this, args);
            if (args.IsCountdownAbortRequested)
            {
                return NotifyRenewalFailureResult.ShouldAbortCountdown;
            }
            else
            {
                return args.IsCriticalFeatureDelinquent ? NotifyRenewalFailureResult.CriticalFeatureDelinquent : NotifyRenewalFailureResult.Success;
            }
        }

        public virtual void NotifyLicenseRenewed()
        {
            raise_LicenseCheckSucceeded(this, new EventArgs());
        }

        protected void InitializeAsClient(ILicensorSessionSettings settings)
        {
            var request = _initializeRequestFactory.CreateInstance();
            // Mode and Settings must be set before ExecuteRequest; the request object is new on
            // each call, so nothing carries over from a previous initialization.
            request.Mode = InitializationMode.Client;
            request.Settings = settings;
            _requestHandler.ExecuteRequest(request);
        }

        protected void InitializeAsServerManager(int portNumber, ILicensorSessionSettings settings)
        {
            IInitializeRequest request;
            // The server settings are read, changed and written back as a whole. Assigning the
            // port to the fetched value alone would not be guaranteed to reach the connection
            // manager if Settings is a value type or a copy.
            var serverSettings = _serverConnectionManager.Settings;
            serverSettings.ServerPort = portNumber;
            _serverConnectionManager.Settings = serverSettings;
            request = _initializeRequestFactory.CreateInstance();
            request.Mode = InitializationMode.ServerManager;
            request.Settings = settings;
            // The port is stored before the initialize request runs, so server manager
            // initialization sees the new port.
            _requestHandler.ExecuteRequest(request);
        }

        /// <summary>
        /// Removes only the renewal registration; event subscriptions and the license store stay
        /// until Dispose.
        /// </summary>
        protected void Disconnect()
        {
            _renewalService.RemoveLicensorClient(this);
        }

        /// <summary>
        /// The forwarders re-raise with this instance as sender, so subscribers see the Licensor
        /// rather than the internal service that raised the event.
        /// </summary>
        private void OnIsInitializedChanged(object sender, EventArgs args)
        {
            raise_IsInitializedChanged(this, args);
        }

        private void OnOperationStarting(object sender, OperationEventArgs args)
        {
            raise_OperationStarting(this, args);
        }

        private void OnOperationCompleted(object sender, OperationEventArgs args)
        {
            raise_OperationCompleted(this, args);
        }

        private void OnActiveProductKeySet(object sender, ActiveProductKeySetEventArgs args)
        {
            raise_ActiveProductKeySet(this, args);
        }

    }
}
