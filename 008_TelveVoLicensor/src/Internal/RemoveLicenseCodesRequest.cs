/*
 * Removes selected license codes from the license container, then rebuilds each affected feature's
 * native license set from the codes the container still holds. DoRequest chooses the path from the
 * server connection manager. With a local store, it switches to the internal store, asks the
 * client manager whether every affected feature allows the store operation, and wraps the native
 * rewrite in start and complete notifications. Otherwise it switches to the network store and
 * rewrites without consulting or notifying clients. CodesToRemove must be set before the request
 * runs.
 */
namespace TelveVo.Licensor.Internal
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using TelveVo.Licensor.Internal.API;

    /// <summary>
    /// Removes license codes from license container
    /// </summary>
    internal class RemoveLicenseCodesRequest : Request, IRemoveLicenseCodesRequest
    {
        private readonly IClientManager _clientManager;
        private readonly ILicenseContainer _licenseContainer;
        private readonly INativeFeaturesApi _nativeFeaturesApi;
        private readonly IServerConnectionManager _serverConnectionManager;

        /// <summary>
        /// An array snapshot of the codes to remove, taken when CodesToRemove is set, so later
        /// changes to the caller's sequence do not affect it.
        /// </summary>
        private ILicenseInfo[] _codesToRemove;

        /// <summary>
        /// Construct
        /// </summary>
        /// <param name="clientManager">Client Manager</param>
        /// <param name="licenseContainer">License Container</param>
        /// <param name="nativeFeaturesApi">Native Features Api</param>
        /// <param name="serverConnectionManager">Server Connection Manager</param>
        public RemoveLicenseCodesRequest(
            IClientManager clientManager,
            ILicenseContainer licenseContainer,
            INativeFeaturesApi nativeFeaturesApi,
            IServerConnectionManager serverConnectionManager)
        {
            try
            {
                this._clientManager = clientManager;
                this._licenseContainer = licenseContainer;
                this._nativeFeaturesApi = nativeFeaturesApi;
                this._serverConnectionManager = serverConnectionManager;
            }
            catch (Exception)
            {
                this.Dispose(true);
                throw;
            }
        }

        /// <summary>
        /// Codes to remove
        /// </summary>
        public virtual IEnumerable<ILicenseInfo> CodesToRemove
        {
            get
            {
                return this._codesToRemove;
            }

            set
            {
                // ToArray enumerates the sequence once at this point, so a lazy query is evaluated
                // at assignment; a null value throws ArgumentNullException.
                this._codesToRemove = value.ToArray();
            }
        }

        /// <summary>
        /// Method provides a hook for handling the request
        /// </summary>
        protected override void DoRequest()
        {
            // UseLocalStore only selects the path; each path must then switch the connection
            // manager to its own store before doing anything.
            if (this._serverConnectionManager.UseLocalStore)
            {
                this.DoStandaloneRemove();
            }
            else
            {
                this.DoNetworkRemove();
            }
        }

        /// <summary>
        /// Handles removing license codes with local license store file
        /// </summary>
        /// <exception cref="System.InvalidOperationException">not set up to use local store</exception>
        private void DoStandaloneRemove()
        {
            // Switching to the internal store is a precondition: if it fails, nothing is removed
            // from the container and the request throws.
            if (!this._serverConnectionManager.TryUseInternalLicenseStore())
            {
                throw new System.InvalidOperationException(I18n.GetString(121u));
            }

            // Maps each feature entry (name and version) touched by the removal to the codes it
            // keeps afterwards; the lists are filled only after all removals are done.
            var featureLicenseCodeMap = new Dictionary<FeatureEntry, List<string>>();

            foreach (var codeInfo in this._codesToRemove)
            {
                var featureVersion = codeInfo.FeatureVersion;
                var featureName = codeInfo.FeatureName;
                var feature = new FeatureEntry(featureName, featureVersion);
                if (!featureLicenseCodeMap.ContainsKey(feature))
                {
                    featureLicenseCodeMap[feature] = new List<string>();
                }

                // Each code is removed by its hash under its feature entry. Codes that share a
                // feature share one map key, so that feature is rebuilt only once.
                this._licenseContainer.RemoveLicenseCode(codeInfo.LicenseHash, feature);
            }

            // Collects each feature's remaining codes after every removal is done. For example, a
            // feature holding codes A, B and C, with B removed, ends up with a list of A and C.
            foreach (var feature in featureLicenseCodeMap)
            {
                foreach (var codes in this._licenseContainer.GetLicenseCodesForFeature(feature.Key))
                {
                    feature.Value.Add(codes);
                }
            }

            // If the client manager refuses the store operation for any affected feature, the
            // method returns before notifying anyone or touching the native store.
            if (featureLicenseCodeMap.Any(keyValuePair => !this._clientManager.QueryOperation(keyValuePair.Key.Name, keyValuePair.Key.Version, LicenseOperation.OperationStore)))
            {
                return;
            }

            // Notification failures are swallowed, so a client that throws from a start or
            // complete callback cannot stop the rewrite or the matching completion calls.
            try
            {
                this._clientManager.NotifyOperationStart(LicenseOperation.OperationStore);
            }
            catch (Exception)
            {
            }

            // Per-feature start notifications follow the global one, one for each key in the map.
            foreach (var keyValuePair in featureLicenseCodeMap)
            {
                try
                {
                    var featureVersion = keyValuePair.Key.Version;
                    var featureName = keyValuePair.Key.Name;
                    this._clientManager.NotifyOperationStart(featureName, featureVersion, LicenseOperation.OperationStore);
                }
                catch (Exception)
                {
                }
            }

            try
            {
                foreach (var feature in featureLicenseCodeMap)
                {
                    var featureVersion = feature.Key.Version;
                    var featureName = feature.Key.Name;

                    // Each feature's native licenses are cleared and then re-added one code at a
                    // time from its remaining list, so a feature with no codes left ends up with
                    // none.
                    this._nativeFeaturesApi.RemoveFeatureLicenses(
                        featureName,
                        featureVersion);
                    foreach (var codes in feature.Value)
                    {
                        this._nativeFeaturesApi.AddFeatureLicense(codes);
                    }
                }
            }
            finally
            {
                // Runs even if the native rewrite throws, sending the per-feature completions
                // first and the global completion last, the reverse of the start order.
                foreach (var keyValuePair in featureLicenseCodeMap)
                {
                    try
                    {
                        var featureVersion = keyValuePair.Key.Version;
                        var featureName = keyValuePair.Key.Name;
                        this._clientManager.NotifyOperationComplete(featureName, featureVersion, LicenseOperation.OperationStore);
                    }
                    catch (Exception)
                    {
                    }
                }

                try
                {
                    this._clientManager.NotifyOperationComplete(LicenseOperation.OperationStore);
                }
                catch (Exception)
                {
                }
            }
        }

        /// <summary>
        /// Handles removing license codes with network license server
        /// </summary>
        private void DoNetworkRemove()
        {
            // Unlike the standalone path, a failed switch to the network store raises no error:
            // the method does nothing and returns.
            if (this._serverConnectionManager.TryUseNetworkLicenseStore(true))
            {
                var featureLicenseCodeMap = new Dictionary<FeatureEntry, List<string>>();
                foreach (var codeInfo in this._codesToRemove)
                {
                    var featureVersion = codeInfo.FeatureVersion;
                    var featureName = codeInfo.FeatureName;
                    var feature = new FeatureEntry(featureName, featureVersion);
                    if (!featureLicenseCodeMap.ContainsKey(feature))
                    {
                        featureLicenseCodeMap[feature] = new List<string>();
                    }

                    this._licenseContainer.RemoveLicenseCode(codeInfo.LicenseHash, feature);
                }

                foreach (var feature in featureLicenseCodeMap)
                {
                    foreach (var codes in this._licenseContainer.GetLicenseCodesForFeature(feature.Key))
                    {
                        feature.Value.Add(codes);
                    }
                }

                // The same clear-and-re-add rewrite as the standalone path, but with no client
                // query and no notifications around it.
                foreach (var feature in featureLicenseCodeMap)
                {
                    var featureVersion = feature.Key.Version;
                    var featureName = feature.Key.Name;

                    this._nativeFeaturesApi.RemoveFeatureLicenses(
                        featureName,
                        featureVersion);
                    foreach (var codes in feature.Value)
                    {
                        this._nativeFeaturesApi.AddFeatureLicense(codes);
                    }
                }
            }
        }
    }
}
