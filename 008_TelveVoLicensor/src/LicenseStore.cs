/*
 * Implements the license store: querying, adding, borrowing, returning and revoking licenses, and
 * configuring the network license server. Most members build a request object from an imported
 * factory, fill its inputs, pass it to the request handler, and read the result back from the same
 * request object. Operations that change license state (deactivate, borrow, return, disconnect)
 * first ask the client manager whether every affected feature allows the operation. They then send
 * a global start notification, per-feature start notifications, do the work, and send per-feature
 * and global completion notifications from a finally block. Nearly every member first requires the
 * licensor configuration to be initialized, and the configuration's change event is re-raised from
 * this store until it is disposed.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Runtime.InteropServices;
using System.Linq;
using System.Text;
using System.Threading;
using TelveVo.Licensor.Internal;
using TelveVo.Licensor.Internal.API;

namespace TelveVo.Licensor
{
    /// <summary>
    /// Exported through MEF under ILicenseStoreInternal. The private constructor is used only by
    /// composition through ImportingConstructor.
    /// </summary>
    [Export(typeof(ILicenseStoreInternal))]
    class LicenseStore : ILicenseStoreInternal, IDisposable
    {
        /// <summary>
        /// Composition supplies every dependency; each is stored as-is, and the factories are kept
        /// so that each call gets a fresh request object rather than reusing one between calls.
        /// </summary>
        [ImportingConstructor]
        private LicenseStore(
            [Import] IClientManager clientManager,
            [Import] ILicenseContainer licenseContainer,
            [Import] ILicensorConfiguration licensorConfiguration, 
            [Import] INativeInfoApi nativeInfoApi,
            [Import] INotifyServer notifyServer,
            [Import] IRequestHandler requestHandler,
            [Import] IServerConnectionManager serverConnectionManager,
            [Import] IFactory<IAddBorrowedLicenseRequest> addBorrowedLicenseRequestFactory,
            [Import] IFactory<IAddLicenseRequest> addLicenseRequestFactory,
            [Import] IFactory<IGetFeatureInfoRequest> getFeatureInfoRequestFactory,
            [Import] IFactory<IGetHeldFeatureSourceRequest> getHeldFeatureSourceRequestFactory,
            [Import] IFactory<IGetLicenseInfoRequest> getLicenseInfoRequestFactory,
            [Import] IFactory<IGetServerInfoRequest> getServerInfoRequestFactory,
            [Import] IFactory<IPersistDefaultSettingsRequest> persistDefaultSettingsRequestFactory,
            [Import] IFactory<IPersistLicensesRequest> persistLicensesRequestFactory,
            [Import] IFactory<IReadConfigurationSettingsRequest> readConfigurationSettingsRequestFactory,
            [Import] IFactory<IRemoveLicenseCodesRequest> removeLicenseCodesRequestFactory,
            [Import] IFactory<IRevokeByPermissionRequest> revokeByPermissionRequestFactory,
            [Import] IFactory<ISetNetworkServerRequest> setNetworkServerRequestFactory)
        {
            _clientManager = clientManager;
            _licenseContainer = licenseContainer;
            _licensorConfiguration = licensorConfiguration;            
            _nativeInfoApi = nativeInfoApi;
            _notifyServer = notifyServer;
            _requestHandler = requestHandler;
            _serverConnectionManager = serverConnectionManager;
            _addBorrowedLicenseRequestFactory = addBorrowedLicenseRequestFactory;
            _addLicenseRequestFactory = addLicenseRequestFactory;
            _getFeatureInfoRequestFactory = getFeatureInfoRequestFactory;
            _getHeldFeatureSourceRequestFactory = getHeldFeatureSourceRequestFactory;
            _getLicenseInfoRequestFactory = getLicenseInfoRequestFactory;
            _getServerInfoRequestFactory = getServerInfoRequestFactory;
            _persistDefaultSettingsRequestFactory = persistDefaultSettingsRequestFactory;
            _persistLicensesRequestFactory = persistLicensesRequestFactory;
            _readConfigurationSettingsRequestFactory = readConfigurationSettingsRequestFactory;
            _removeLicenseCodesRequestFactory = removeLicenseCodesRequestFactory;
            _revokeByPermissionRequestFactory = revokeByPermissionRequestFactory;
            _setNetworkServerRequestFactory = setNetworkServerRequestFactory;

            // This subscription makes the configuration hold a reference to this store until
            // Cleanup removes the handler, so the store should be disposed to detach it.
            licensorConfiguration.ConfigurationChanged += OnConfigurationChanged;
        }

        /// <summary>
        /// The handler fills request.Licenses during ExecuteRequest, so the property is only read
        /// after the call returns; name and version narrow the search within the given locations.
        /// </summary>
        public virtual IEnumerable<ILicenseInfo> GetLicensesForFeature(LicenseLocations locations, string featureName, string featureVersion)
        {
            // This guard opens every public member except CodeVersion and every private helper, so
            // calling anything before configuration is initialized throws
            // InvalidOperationException before any request is built.
            if (!_licensorConfiguration.IsInitialized())
            {
                throw new InvalidOperationException(I18n.GetString(116));
            }

            var request = _getLicenseInfoRequestFactory.CreateInstance();
            request.Locations = locations;
            request.FeatureName = featureName;
            request.FeatureVersion = featureVersion;
            _requestHandler.ExecuteRequest(request);

            return request.Licenses;
        }

        /// <summary>
        /// Same request type as the feature lookup, but only ProductKey is set, so the handler
        /// filters by key instead of by feature name and version.
        /// </summary>
        public virtual IEnumerable<ILicenseInfo> GetLicensesForProductKey(LicenseLocations locations, string keyString)
        {
            if (!_licensorConfiguration.IsInitialized())
            {
                throw new InvalidOperationException(I18n.GetString(116));
            }

            var request = _getLicenseInfoRequestFactory.CreateInstance();
            request.Locations = locations;
            request.ProductKey = keyString;
            _requestHandler.ExecuteRequest(request);

            return request.Licenses;
        }

        /// <summary>
        /// InternalGetAllLicenses has no guard of its own, so the check here is what protects it;
        /// Cast only changes the element type to the public interface.
        /// </summary>
        public virtual IEnumerable<ILicenseInfo> GetAllLicenses(LicenseLocations locations)
        {
            if (!_licensorConfiguration.IsInitialized())
            {
                throw new InvalidOperationException(I18n.GetString(116));
            }
            return InternalGetAllLicenses(locations).Cast<ILicenseInfo>();
        }

        /// <summary>
        /// Reads the status from the connection manager on every access; nothing is cached here.
        /// </summary>
        public virtual NetworkServerStatus ServerStatus
        {
            get 
            {
                if (!_licensorConfiguration.IsInitialized())
                {
                    throw new InvalidOperationException(I18n.GetString(116));
                }
                return _serverConnectionManager.GetServerStatus();
            }
        }

        public virtual void ResetNetworkStatus()
        {
            if (!_licensorConfiguration.IsInitialized())
            {
                throw new InvalidOperationException(I18n.GetString(116));
            }
            _serverConnectionManager.ResetNetworkStatus();
        }

        /// <summary>
        /// Takes no inputs; the handler fills ServerInfo on the request, and that is what is
        /// returned.
        /// </summary>
        public virtual IServerInfo GetServerInfo()
        {
            if (!_licensorConfiguration.IsInitialized())
            {
                throw new InvalidOperationException(I18n.GetString(116));
            }
            var request = _getServerInfoRequestFactory.CreateInstance();
            _requestHandler.ExecuteRequest(request);

            return request.ServerInfo;
        }

        /// <summary>
        /// The handler may produce several info objects; only the first is returned, and an empty
        /// result throws InvalidLicenseException rather than returning null.
        /// </summary>
        public virtual IFeatureInfo GetInfoForFeature(LicenseLocations locations, string featureName, string featureVersion)
        {
            if (!_licensorConfiguration.IsInitialized())
            {
                throw new InvalidOperationException(I18n.GetString(116));
            }

            var request = _getFeatureInfoRequestFactory.CreateInstance();
            request.Locations = locations;
            request.FeatureName = featureName;
            request.FeatureVersion = featureVersion;
            _requestHandler.ExecuteRequest(request);

            if (request.InfoObjects.Length == 0)
            {
                throw new InvalidLicenseException(I18n.GetString(133));
            }
            return request.InfoObjects[0];
        }

        /// <summary>
        /// With no name or version set, the request covers every feature at the given locations,
        /// and the handler's array is returned directly.
        /// </summary>
        public virtual IEnumerable<IFeatureInfo> GetInfoForAllFeatures(LicenseLocations locations)
        {
            if (!_licensorConfiguration.IsInitialized())
            {
                throw new InvalidOperationException(I18n.GetString(116));
            }

            var request = _getFeatureInfoRequestFactory.CreateInstance();
            request.Locations = locations;
            _requestHandler.ExecuteRequest(request);

            return request.InfoObjects;
        }

        /// <summary>
        /// The U1 marshalling makes the bool cross to native callers as a single byte.
        /// </summary>
        [return: MarshalAsAttribute(UnmanagedType.U1)]
        public virtual bool AddLicense(string license)
        {
            if (!_licensorConfiguration.IsInitialized())
            {
                throw new InvalidOperationException(I18n.GetString(116));
            }

            var request = _addLicenseRequestFactory.CreateInstance();
            request.LicenseString = license;
            _requestHandler.ExecuteRequest(request);

            // A license the handler refuses shows up as false here rather than as an exception,
            // unless the handler itself throws.
            return request.LicenseWasAdded;
        }

        [return: MarshalAsAttribute(UnmanagedType.U1)]
        public virtual bool AddBorrowedLicense(string borrowedLicense)
        {
            if (!_licensorConfiguration.IsInitialized())
            {
                throw new InvalidOperationException(I18n.GetString(116));
            }

            var request = _addBorrowedLicenseRequestFactory.CreateInstance();
            request.BorrowedLicenseString = borrowedLicense;
            _requestHandler.ExecuteRequest(request);

            return request.BorrowedLicenseWasAdded;
        }

        /// <summary>
        /// DeactivateLicenses with the confirmation ticket returned; an error comes back beside the
        /// ticket, which is kept when the native side gave one before failing.
        /// </summary>
        public virtual (string Result, Exception Exception) DeactivateLicensesNoThrow(IEnumerable<FeatureEntry> features, string permissionTicket)
        {
            // Captured by the lambda, so a ticket the handler reports through the callback is
            // still visible in the catch block below.
            string confirmationTicket = null;
            try
            {
                DeactivateLicenses(features, permissionTicket, ticket => confirmationTicket = ticket);
                return (confirmationTicket, null);
            }
            catch (Exception ex)
            {
                return (confirmationTicket, ex);
            }
        }

        /// <summary>
        /// Order of steps: query Free for every feature, global start, per-feature starts, revoke,
        /// then per-feature completes and global complete. features is enumerated several times, so
        /// a lazy sequence is evaluated again on each pass.
        /// </summary>
        public virtual void DeactivateLicenses(IEnumerable<FeatureEntry> features, string permissionTicket, Action<string> storeConfirmationTicket)
        { 
            if (!_licensorConfiguration.IsInitialized())
            {
                throw new InvalidOperationException(I18n.GetString(116));
            }

            var clientAvailable = true;
            foreach (var feature in features)
            {
                // All-or-nothing check: the first feature whose client refuses Free stops the
                // loop, and nothing is notified or revoked.
                var currentOperationAvailable = QueryOperation(feature.Name, feature.Version, LicenseOperation.Free);

                if (!currentOperationAvailable)
                {
                    clientAvailable = false;
                    break;
                }
            }

            if (clientAvailable)
            {
                try
                {
                    // Start notification failures are swallowed so a failing listener cannot block
                    // the revoke; the same holds for every notification try block below.
                    NotifyOperationStart(LicenseOperation.Free);
                }
                catch (Exception) { }
                foreach (var feature in features)
                {
                    try
                    {
                        NotifyOperationStart(feature.Name, feature.Version, LicenseOperation.Free);
                    }
                    catch (Exception) { }
                }

                try
                {
                    // Exceptions from the revoke propagate to the caller, but the finally block
                    // still sends every completion notification first.
                    RevokeByPermission(permissionTicket, features, storeConfirmationTicket);
                }
                finally
                {
                    // Completions run per feature first and global last, the reverse of the start
                    // order.
                    foreach (var feature in features)
                    {
                        try
                        {
                            NotifyOperationComplete(feature.Name, feature.Version, LicenseOperation.Free);
                        }
                        catch (Exception) { }
                    }
                    try
                    {
                        NotifyOperationComplete(LicenseOperation.Free);
                    }
                    catch (Exception) { }
                }
            }
            else
            {
                throw new OperationDeniedException(I18n.GetString(142));
            }
        }

        /// <summary>
        /// Borrows every requested feature for the given number of days or none of them, reporting
        /// failure through error instead of throwing (except for the initialization guard). The
        /// returned list holds one entry per borrowed license, carrying a hash built from the
        /// borrow period.
        /// </summary>
        public virtual IEnumerable<FeatureEntry> BorrowLicenses(IEnumerable<FeatureEntry> features, int days,out Exception error)
        {
            if (!_licensorConfiguration.IsInitialized())
            {
                throw new InvalidOperationException(I18n.GetString(116));
            }

            // Held is used both to check which features exist and, later, to find the borrowable
            // licenses.
            const LicenseLocations locations = LicenseLocations.Held;

            var allFeatures = GetInfoForAllFeatures(locations);

            // Copied to an array so the features can be indexed and enumerated repeatedly without
            // re-running a lazy source.
            var featuresToBorrow = features.ToArray();

            var result = new List<FeatureEntry>();

            GetServerInfo();

            var today = DateTime.Today;
            // Ends one second before midnight of the last day: with days = 3 and today at midnight
            // of day D, endDate is 23:59:59 on day D+2, so the borrow covers D, D+1 and D+2.
            var endDate = today.AddDays(days).AddSeconds(-1);
            // Running minimum of MaximumBorrowTimeDays across the candidate licenses; it starts
            // high so the first candidate's limit replaces it.
            var maximums = 100000000;

            var updateLicenseBatchNeeded = true;

            // Counts the features found before the first missing one; when the batch proceeds, all
            // were found, so it equals featuresToBorrow.Length.
            var updateReserveCount = 0;
            var identifierBuilder = new StringBuilder();

            foreach (var requestedFeature in featuresToBorrow)
            {
                // Builds "#name$version" per feature; for features A/1 and B/2 the builder holds
                // "#A$1#B$2".
                identifierBuilder.Append("#");
                var featureToBorrowInLowCase = requestedFeature.Name;
                identifierBuilder.Append(featureToBorrowInLowCase);
                identifierBuilder.Append("$");
                identifierBuilder.Append(requestedFeature.Version);

                var foundFeature = false;
                foreach (var feature in allFeatures)
                {
                    if (feature.Name == featureToBorrowInLowCase && feature.Version == requestedFeature.Version)
                    {
                        foundFeature = true;
                        break;
                    }
                }
                if (foundFeature)
                {
                    updateReserveCount++;
                    continue;
                }
                {
                    updateLicenseBatchNeeded = false;
                    break;
                }
            }

            if (updateLicenseBatchNeeded)
            {
                if (identifierBuilder.Length > 0)
                {
                    // Drops the leading '#', turning "#A$1#B$2" into "A$1#B$2", the batch
                    // identifier sent to the server.
                    identifierBuilder.Remove(0, 1);
                }

                var licenseBatch = identifierBuilder.ToString();

                // The server is told of the borrow before permissions are checked; each failure
                // path below calls NotifyReturn with the same batch string to undo it.
                _notifyServer.NotifyBorrow(licenseBatch, days);

                foreach (var feature in featuresToBorrow)
                {
                    // A single refusal denies the whole batch; the start and completion
                    // notifications below are never sent on this path.
                    if (!QueryOperation(feature.Name, feature.Version, LicenseOperation.Reserve))
                    {
                        _notifyServer.NotifyReturn(licenseBatch);
                        error = new OperationDeniedException(I18n.GetString(140));
                        return result;
                    }
                }

                try
                {
                    NotifyOperationStart(LicenseOperation.Reserve);
                }
                catch (Exception) { }

                foreach (var feature in featuresToBorrow)
                {
                    try
                    {
                        NotifyOperationStart(feature.Name, feature.Version, LicenseOperation.Reserve);
                    }
                    catch (Exception) { }
                }

                // A fixed half-second pause after the start notifications, before availability is
                // read back.
                Thread.Sleep(500);

                var version = 0;

                try
                {
                    var validLicensesReadFromLicenseContainer = new List<IFeatureInfo>();
                    var validLicenseEntitlementAvailable = true;
                    // Up to three attempts, each re-reading feature info and requiring every
                    // requested feature to have at least one borrowable license; a sleep follows
                    // each failed attempt, including the last.
                    for (version = 0; version < 3; version++)
                    {
                        allFeatures = GetInfoForAllFeatures(locations);
                        validLicensesReadFromLicenseContainer.Clear();
                        validLicenseEntitlementAvailable = true;
                        foreach (var feature in featuresToBorrow)
                        {
                            var hasFoundCurrentFeature = false;
                            foreach (var freeFeature in allFeatures)
                            {
                                // Only the first matching entry counts, and only if
                                // BorrowableLicensesAvailableCount is positive.
                                if ((freeFeature.Name == feature.Name) && (freeFeature.Version == feature.Version) && (freeFeature.BorrowableLicensesAvailableCount > 0))
                                {
                                    validLicensesReadFromLicenseContainer.Add(freeFeature);
                                    hasFoundCurrentFeature = true;
                                    break;
                                }
                            }
                            if (!hasFoundCurrentFeature)
                            {
                                validLicenseEntitlementAvailable = false;
                                break;
                            }
                        }
                        if (validLicenseEntitlementAvailable)
                        {
                            break;
                        }
                        Thread.Sleep(500);
                    }

                    if (validLicenseEntitlementAvailable)
                    {
                        // These are license objects rather than feature summaries, because Borrow
                        // and the limits are per license.
                        var freeLicenses = InternalGetAllLicenses(LicenseLocations.Held);
                        var validLicenses = new List<ILicenseInfoImpl>();

                        foreach (var feature in featuresToBorrow)
                        {
                            var foundLicense = false;
                            var shouldUpdateMaximumBorrowDays = false;
                            foreach (var license in freeLicenses)
                            {
                                // Only available temporary licenses for the exact name and version
                                // are candidates.
                                if (license.Type == LicenseType.Temporary && license.FeatureName == feature.Name && license.FeatureVersion == feature.Version && license.IsAvailable)
                                {
                                    if (license.Expiration != ExpirationType.NoExpiration)
                                    {
                                        // A candidate that expires before endDate is skipped
                                        // entirely and does not affect the maximum.
                                        if (license.ExpirationDate.Value < endDate)
                                        {
                                            continue;
                                        }
                                    }
                                    // Every non-expiring-too-soon candidate lowers the running
                                    // minimum, whether or not it is chosen.
                                    if (license.MaximumBorrowTimeDays < maximums)
                                    {
                                        maximums = license.MaximumBorrowTimeDays;
                                    }

                                    // The first candidate whose limit covers the requested days is
                                    // chosen for this feature, and the scan moves on to the next
                                    // feature.
                                    if (license.MaximumBorrowTimeDays >= days)
                                    {
                                        validLicenses.Add(license);
                                        foundLicense = true;
                                        break;
                                    }
                                    // Marks that a candidate existed but its limit was too short,
                                    // so the running minimum is kept for the error message.
                                    shouldUpdateMaximumBorrowDays = true;
                                }
                            }
                            if (!foundLicense)
                            {
                                if (!shouldUpdateMaximumBorrowDays)
                                {
                                    // No candidate at all for this feature forces the minimum to
                                    // zero, which later selects the "not available" error instead
                                    // of the limit message.
                                    maximums = 0;
                                }
                            }
                        }

                        // Borrowing goes ahead only for positive days and a minimum that covers
                        // them: with days = 7 and one candidate limited to 5, maximums is 5, so
                        // the else branch reports 5 as the allowed limit.
                        if (days > 0 && maximums >= days)
                        {
                            try
                            {
                                foreach (var license in validLicenses)
                                {
                                    // Each license is borrowed before its hash is built from
                                    // today, endDate, name and version; the FeatureEntry carries
                                    // that hash for a later return.
                                    license.Borrow(days);
                                    var licenseHash = _licenseContainer.MakeBorrowedLicenseHash(today, endDate, license.FeatureName, license.FeatureVersion);
                                    var borrowedFeature = new FeatureEntry(license.FeatureName, license.FeatureVersion, licenseHash);
                                    result.Add(borrowedFeature);
                                }
                                error = null;
                            }
                            catch (LicenseException e)
                            {
                                _notifyServer.NotifyReturn(licenseBatch);
                                error = e;
                                return result;
                            }
                        }
                        else
                        {
                            _notifyServer.NotifyReturn(licenseBatch);
                            // Zero means at least one feature had no usable candidate; otherwise
                            // the message is formatted with the smallest limit found.
                            if (maximums == 0)
                            {
                                error = new CommuterLicensesNotAvailableException(I18n.GetString(136));
                            }
                            else
                            {
                                var message = string.Format(I18n.GetString(138), maximums);
                                error = new NotSupportedByLicenseException(message);
                            }
                            return result;
                        }
                    }
                    else
                    {
                        // Availability never appeared within the three attempts, so nothing was
                        // borrowed.
                        error = new CommuterLicensesNotAvailableException(I18n.GetString(136));
                        _notifyServer.NotifyReturn(licenseBatch);
                        return result;
                    }
                }
                finally
                {
                    // Runs on every exit from the try block, including the early returns, so
                    // completions match the starts sent above.
                    for (int i = 0; i < updateReserveCount; i++)
                    {
                        try
                        {
                            NotifyOperationComplete(featuresToBorrow[i].Name, featuresToBorrow[i].Version, LicenseOperation.Reserve);
                        }
                        catch (Exception) { }
                    }

                    try
                    {
                        NotifyOperationComplete(LicenseOperation.Reserve);
                    }
                    catch (Exception) { }
                }
            }
            else
            {
                // Some requested feature was not held, so no server notice or client notification
                // was sent.
                error = new CommuterLicensesNotAvailableException(I18n.GetString(136));
            }
            return result;
        }

        /// <summary>
        /// Returns borrowed licenses as a batch; every requested feature must resolve to a borrowed
        /// license or nothing is returned. Errors are reported through error, and the server is
        /// told of the return only when no error occurred.
        /// </summary>
        public virtual IEnumerable<FeatureEntry> ReturnLicenses(IEnumerable<FeatureEntry> features, out Exception error)
        { 
            if (!_licensorConfiguration.IsInitialized())
            {
                throw new InvalidOperationException(I18n.GetString(116));
            }

            var featuresToReturn = features.ToArray();

            var licensesToReturn = new List<ILicenseInfoImpl>();

            // Borrowed licenses are looked up in the Persistent location, and the array avoids
            // re-running the request for each feature.
            var allBorrowedLicences = InternalGetAllLicenses(LicenseLocations.Persistent).ToArray();

            var identifierBuilder = new StringBuilder();
            foreach (var feature in featuresToReturn)
            {
                identifierBuilder.Append("#");
                var featureInLowCase = feature.Name;
                identifierBuilder.Append(featureInLowCase);
                identifierBuilder.Append("$");
                var featureVersionInLowCase = feature.Version;
                identifierBuilder.Append(featureVersionInLowCase);

                ILicenseInfoImpl filteredLicense = null;
                // With a hash, the match is the borrowed license carrying that hash; without one,
                // it is the first available borrowed license with the same name and version.
                if (!string.IsNullOrEmpty(feature.LicenseHash))
                {
                    foreach (var borrowedLicense in allBorrowedLicences)
                    {
                        if (borrowedLicense.Type == LicenseType.Borrowed && borrowedLicense.LicenseHash == feature.LicenseHash)
                        {
                            filteredLicense = borrowedLicense;
                            break;
                        }
                    }
                }
                else
                {
                    foreach (var borrowedLicense in allBorrowedLicences)
                    {
                        if (borrowedLicense.FeatureName == featureInLowCase && borrowedLicense.FeatureVersion == featureVersionInLowCase && borrowedLicense.IsAvailable &&
                            borrowedLicense.Type == LicenseType.Borrowed)
                        {
                            filteredLicense = borrowedLicense;
                            break;
                        }
                    }
                }

                if (filteredLicense != null)
                {
                    licensesToReturn.Add(filteredLicense);
                }
            }

            if (identifierBuilder.Length > 0)
            {
                identifierBuilder.Remove(0, 1);
            }

            var result = new List<FeatureEntry>();
            // Each feature adds at most one match, so equal counts mean every feature resolved;
            // two identical requests can resolve to the same license and still pass.
            if (licensesToReturn.Count == featuresToReturn.Length)
            {
                var version = 0;
                var operationAllowed = true;
                // All-or-nothing permission check for ReturnCommuterCode across the matched
                // licenses.
                for (version = 0; version < licensesToReturn.Count; version++)
                {
                    if (!QueryOperation(licensesToReturn[version].FeatureName, licensesToReturn[version].FeatureVersion, LicenseOperation.ReturnCommuterCode))
                    {
                        operationAllowed = false;
                        break;
                    }
                }

                if (!operationAllowed)
                {
                    error = new OperationDeniedException(I18n.GetString(141));
                }
                else
                {
                    try
                    {
                        NotifyOperationStart(LicenseOperation.ReturnCommuterCode);
                    }
                    catch (Exception) { }

                    try
                    {
                        // Any exception from the starts, the sleep or a Return is stored in error
                        // instead of propagating; licenses returned before it stay in result.
                        try
                        {
                            for (version = 0; version < licensesToReturn.Count; version++)
                            {
                                // Unlike the borrow path, these starts are not wrapped one by one,
                                // so a throwing start notification skips the remaining starts and
                                // every Return.
                                NotifyOperationStart(licensesToReturn[version].FeatureName, licensesToReturn[version].FeatureVersion, LicenseOperation.ReturnCommuterCode);
                            }
                            Thread.Sleep(500);

                            foreach (var license in licensesToReturn)
                            {
                                license.Return();
                                var feature = new FeatureEntry(license.FeatureName, license.FeatureVersion, license.LicenseHash);
                                result.Add(feature);
                            }
                            error = null;
                        }
                        catch (Exception ex)
                        {
                            error = ex;
                        }
                    }
                    finally
                    {
                        for (int i = 0; i < licensesToReturn.Count; i++)
                        {
                            try
                            {
                                NotifyOperationComplete(licensesToReturn[i].FeatureName, licensesToReturn[i].FeatureVersion, LicenseOperation.ReturnCommuterCode);
                            }
                            catch (Exception) { }
                        }
                        try
                        {
                            NotifyOperationComplete(LicenseOperation.ReturnCommuterCode);
                        }
                        catch (Exception) { }
                    }
                }
            }
            else
            {
                error = new FeatureNotCommutedException(I18n.GetString(139));
            }

            // A denied or failed return leaves the server unnotified; the identifier has the same
            // "A$1#B$2" form as in the borrow.
            if (error == null)
            {
                _notifyServer.NotifyReturn(identifierBuilder.ToString());
            }
            return result;
        }

        /// <summary>
        /// Returns the count reported by the handler after persisting.
        /// </summary>
        public virtual int PersistLicenses()
        {
            if (!_licensorConfiguration.IsInitialized())
            {
                throw new InvalidOperationException(I18n.GetString(116));
            }

            var request = _persistLicensesRequestFactory.CreateInstance();
            _requestHandler.ExecuteRequest(request);

            return request.LicensesPersisted;
        }

        public virtual void PersistDefaultSettings()
        {
            if (!_licensorConfiguration.IsInitialized())
            {
                throw new InvalidOperationException(I18n.GetString(116));
            }

            var request = _persistDefaultSettingsRequestFactory.CreateInstance();
            _requestHandler.ExecuteRequest(request);
        }

        /// <summary>
        /// The bool crosses to native callers as one byte; host and port are passed to the handler
        /// unchanged.
        /// </summary>
        public virtual void ConfigureNetworkServer([MarshalAsAttribute(UnmanagedType.U1)] bool useNetworkServer, string serverHost, int serverPort)
        {
            if (!_licensorConfiguration.IsInitialized())
            {
                throw new InvalidOperationException(I18n.GetString(116));
            }

            var request = _setNetworkServerRequestFactory.CreateInstance();
            request.UseNetworkServer = useNetworkServer;
            request.ServerHost = serverHost;
            request.ServerPort = serverPort;
            _requestHandler.ExecuteRequest(request);
        }

        /// <summary>
        /// Switches off the network server, but only when it is in use and every held license
        /// allows Disconnect; otherwise it throws OperationDeniedException.
        /// </summary>
        public virtual void DisconnectNetworkServer()
        {
            if (!_licensorConfiguration.IsInitialized())
            {
                throw new InvalidOperationException(I18n.GetString(116));
            }

            // When no server is in use, nothing happens and no notifications are sent.
            if (IsNetworkServerUsed)
            {
                var allHeldLicenses = GetAllLicenses(LicenseLocations.Held);

                var clientAvailable = true;
                foreach (var feature in allHeldLicenses)
                {
                    if (!QueryOperation(feature.FeatureName, feature.FeatureVersion, LicenseOperation.Disconnect))
                    {
                        clientAvailable = false;
                        break;
                    }
                }

                if (clientAvailable)
                {
                    try
                    {
                        NotifyOperationStart(LicenseOperation.Disconnect);
                    }
                    catch (Exception) { }
                    try
                    {
                        // Inside the try, so a throwing start notification skips the
                        // reconfiguration, yet the completions still run.
                        foreach (var feature in allHeldLicenses)
                        {
                            NotifyOperationStart(feature.FeatureName, feature.FeatureVersion, LicenseOperation.Disconnect);
                        }

                        var currentSettings = _serverConnectionManager.Settings;
                        var currentServerHost = currentSettings.ServerHost;
                        var currentServerPort = currentSettings.ServerPort;

                        // Keeps the current host and port and only clears the use flag, so the
                        // previous server settings remain stored.
                        ConfigureNetworkServer(false, currentServerHost, currentServerPort);
                    }
                    finally
                    {
                        try
                        {
                            // One try wraps the whole loop, so a failing completion skips the
                            // remaining per-license completions, but the global completion below
                            // still runs.
                            foreach (var feature in allHeldLicenses)
                            {
                                NotifyOperationComplete(feature.FeatureName, feature.FeatureVersion, LicenseOperation.Disconnect);
                            }
                        }
                        catch (Exception) { }
                        try
                        {
                            NotifyOperationComplete(LicenseOperation.Disconnect);
                        }
                        catch (Exception) { }
                    }
                }
                else
                {
                    throw new OperationDeniedException(I18n.GetString(143));
                }
            }
        }

        /// <summary>
        /// Each of these three properties reads the connection manager's current settings on every
        /// access.
        /// </summary>
        public virtual bool IsNetworkServerUsed
        {
            [return: MarshalAsAttribute(UnmanagedType.U1)]
            get
            {
                if (!_licensorConfiguration.IsInitialized())
                {
                    throw new InvalidOperationException(I18n.GetString(116));
                }
                var serverSettings = _serverConnectionManager.Settings;
                return serverSettings.IsServerUsed;
            }
        }

        public virtual string NetworkServerHost
        {
            get
            {
                if (!_licensorConfiguration.IsInitialized())
                {
                    throw new InvalidOperationException(I18n.GetString(116));
                }
                var serverSettings = _serverConnectionManager.Settings;
                return serverSettings.ServerHost;
            }
        }

        public virtual int NetworkServerPort
        {
            get
            {
                if (!_licensorConfiguration.IsInitialized())
                {
                    throw new InvalidOperationException(I18n.GetString(116));
                }
                var serverSettings = _serverConnectionManager.Settings;
                return serverSettings.ServerPort;
            }
        }

        /// <summary>
        /// Looks up the persistent licenses for the key and passes that sequence as the codes to
        /// remove.
        /// </summary>
        public virtual void RemoveLicensesForKey(string productKey)
        {
            if (!_licensorConfiguration.IsInitialized())
            {
                throw new InvalidOperationException(I18n.GetString(116));
            }

            var codes = GetLicensesForProductKey(LicenseLocations.Persistent, productKey);
            var request = _removeLicenseCodesRequestFactory.CreateInstance();
            request.CodesToRemove = codes;
            _requestHandler.ExecuteRequest(request);
        }

        public virtual void LoadConfiguration()
        {
            if (!_licensorConfiguration.IsInitialized())
            {
                throw new InvalidOperationException(I18n.GetString(116));
            }

            var request = _readConfigurationSettingsRequestFactory.CreateInstance();
            _requestHandler.ExecuteRequest(request);
        }

        /// <summary>
        /// Sends the same persist-licenses request as PersistLicenses but discards the count.
        /// </summary>
        public virtual void SaveConfiguration()
        {
            if (!_licensorConfiguration.IsInitialized())
            {
                throw new InvalidOperationException(I18n.GetString(116));
            }

            var request = _persistLicensesRequestFactory.CreateInstance();
            _requestHandler.ExecuteRequest(request);
        }

        /// <summary>
        /// Raised from OnConfigurationChanged whenever the configuration raises its own event.
        /// </summary>
        public virtual event EventHandler ConfigurationChanged;

        /// <summary>
        /// Reports, through the request, which location the held feature comes from.
        /// </summary>
        public virtual LicenseLocations GetHeldFeatureSource(string featureName, string featureVersion)
        {
            if (!_licensorConfiguration.IsInitialized())
            {
                throw new InvalidOperationException(I18n.GetString(116));
            }

            var request = _getHeldFeatureSourceRequestFactory.CreateInstance();
            request.FeatureName = featureName;
            request.FeatureVersion = featureVersion;
            _requestHandler.ExecuteRequest(request);

            return request.SourceLocation;
        }

        /// <summary>
        /// The only public member without the initialization guard; it asks the native info API
        /// directly.
        /// </summary>
        public virtual string CodeVersion
        {
            get
            {
                return _nativeInfoApi.GetCodeVersion();
            }
        }

        /// <summary>
        /// Delegates to the client manager; false means some client refused the operation for that
        /// feature.
        /// </summary>
        [return: MarshalAsAttribute(UnmanagedType.U1)]
        private bool QueryOperation(string featureName, string featureVersion, LicenseOperation operation)
        {
            if (!_licensorConfiguration.IsInitialized())
            {
                throw new InvalidOperationException(I18n.GetString(116));
            }
            return _clientManager.QueryOperation(featureName, featureVersion, operation);
        }

        private void NotifyOperationStart(string featureName, string featureVersion, LicenseOperation operation)
        {
            if (!_licensorConfiguration.IsInitialized())
            {
                throw new InvalidOperationException(I18n.GetString(116));
            }
            _clientManager.NotifyOperationStart(featureName, featureVersion, operation);
        }
        
        private void NotifyOperationStart(LicenseOperation operation)
        {
            if (!_licensorConfiguration.IsInitialized())
            {
                throw new InvalidOperationException(I18n.GetString(116));
            }
            _clientManager.NotifyOperationStart(operation);
        }

        private void NotifyOperationComplete(string featureName, string featureVersion, LicenseOperation operation)
        {
            if (!_licensorConfiguration.IsInitialized())
            {
                throw new InvalidOperationException(I18n.GetString(116));
            }
            _clientManager.NotifyOperationComplete(featureName, featureVersion, operation);
        }

        private void NotifyOperationComplete(LicenseOperation operation)
        {
            if (!_licensorConfiguration.IsInitialized())
            {
                throw new InvalidOperationException(I18n.GetString(116));
            }
            _clientManager.NotifyOperationComplete(operation);
        }

        /// <summary>
        /// The affected features are copied to an array before execution, and the callback is
        /// handed to the handler, which reports the confirmation ticket through it.
        /// </summary>
        private void RevokeByPermission(string permissionTicket, IEnumerable<FeatureEntry> affectedFeatures, Action<string> storeConfirmationTicket)
        {
            if (!_licensorConfiguration.IsInitialized())
            {
                throw new InvalidOperationException(I18n.GetString(116));
            }

            var request = _revokeByPermissionRequestFactory.CreateInstance();
            request.PermissionTicket = permissionTicket;
            request.AffectedFeatures = affectedFeatures.ToArray();
            request.StoreConfirmationTicket = storeConfirmationTicket;
            _requestHandler.ExecuteRequest(request);
        }

        /// <summary>
        /// Re-raises with this store as the sender; the null-conditional call does nothing when no
        /// one has subscribed.
        /// </summary>
        private void OnConfigurationChanged(object sender, EventArgs args)
        {
            ConfigurationChanged?.Invoke(this, args);
        }

        /// <summary>
        /// Has no initialization guard, so each caller must check first; it returns the
        /// implementation type that Borrow and Return need.
        /// </summary>
        private IEnumerable<ILicenseInfoImpl> InternalGetAllLicenses(LicenseLocations locations)
        {
            var request = _getLicenseInfoRequestFactory.CreateInstance();
            request.Locations = locations;
            _requestHandler.ExecuteRequest(request);

            return request.Licenses;
        }

        /// <summary>
        /// Only the disposing path detaches the event handler; a false argument does nothing.
        /// </summary>
        protected virtual void Dispose([MarshalAsAttribute(UnmanagedType.U1)] bool disposing)
        {
            if (disposing)
            {
                Cleanup();
            }
        }

        /// <summary>
        /// Calling Dispose again only repeats the handler removal.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Detaches the handler that the constructor attached, so the configuration no longer
        /// references this store.
        /// </summary>
        private void Cleanup()
        {
            _licensorConfiguration.ConfigurationChanged -= OnConfigurationChanged;
        }

        /// <summary>
        /// Answers per-feature operation permission queries and receives the start and completion
        /// notifications.
        /// </summary>
        private readonly IClientManager _clientManager;
        private readonly ILicenseContainer _licenseContainer;
        /// <summary>
        /// Gates nearly every member through IsInitialized and supplies the change event that is
        /// forwarded.
        /// </summary>
        private readonly ILicensorConfiguration _licensorConfiguration;
        private readonly INativeInfoApi _nativeInfoApi;
        /// <summary>
        /// Told of borrow batches and of their return, using the joined identifier string.
        /// </summary>
        private readonly INotifyServer _notifyServer;
        /// <summary>
        /// Runs every request object; results are read from the same object after ExecuteRequest
        /// returns.
        /// </summary>
        private readonly IRequestHandler _requestHandler;
        private readonly IServerConnectionManager _serverConnectionManager;
        private readonly IFactory<IAddBorrowedLicenseRequest> _addBorrowedLicenseRequestFactory;
        private readonly IFactory<IAddLicenseRequest> _addLicenseRequestFactory;
        private readonly IFactory<IGetFeatureInfoRequest> _getFeatureInfoRequestFactory;
        private readonly IFactory<IGetHeldFeatureSourceRequest> _getHeldFeatureSourceRequestFactory;
        private readonly IFactory<IGetLicenseInfoRequest> _getLicenseInfoRequestFactory;
        private readonly IFactory<IGetServerInfoRequest> _getServerInfoRequestFactory;
        private readonly IFactory<IPersistDefaultSettingsRequest> _persistDefaultSettingsRequestFactory;
        private readonly IFactory<IPersistLicensesRequest> _persistLicensesRequestFactory;
        private readonly IFactory<IReadConfigurationSettingsRequest> _readConfigurationSettingsRequestFactory;
        private readonly IFactory<IRemoveLicenseCodesRequest> _removeLicenseCodesRequestFactory;
        private readonly IFactory<IRevokeByPermissionRequest> _revokeByPermissionRequestFactory;
        private readonly IFactory<ISetNetworkServerRequest> _setNetworkServerRequestFactory;
    }
}
