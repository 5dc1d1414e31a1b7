/*
 * Collects per-feature license counts from the internal and network license stores chosen by
 * Locations, merging every summary that shares a name and version into one IFeatureInfoImpl. A
 * caller sets FeatureName, FeatureVersion and Locations, the request runs DoRequest, and
 * InfoObjects then returns the merged results. DoRequest queries the internal store first, then
 * the network store. Each store is queried only when its flag is set and the server connection
 * manager agrees to use it. Both stores feed the same map, and the network outcome is reported
 * back to the connection manager.
 */
namespace TelveVo.Licensor.Internal
{
	using System;
	using System.ComponentModel.Composition;
	using TelveVo.Licensor.Internal.API;
    using System.Collections.Generic;

	internal class GetFeatureInfoRequest : Request, IGetFeatureInfoRequest
	{
        private string _featureName;

        private string _featureVersion;

        /// <summary>
        /// Keyed by name and version joined with '$'. The map is rebuilt on each DoRequest run, so
        /// InfoObjects reflects only the latest run.
        /// </summary>
        private Dictionary<string, IFeatureInfoImpl> _featureInfoMap;

        private LicenseLocations _locations;

        private INativeInfoApi _nativeInfoApi;

        private IServerConnectionManager _serverConnectionManager;

        private IFactory<IFeatureInfoImpl> _featureInfoImplFactory;


		/// <summary>
		/// If an assignment throws, the finally block disposes the half-built object;
		/// constructed is set only after every field is in place.
		/// </summary>
		public GetFeatureInfoRequest(INativeInfoApi nativeInfoApi, IServerConnectionManager serverConnectionManager,
                                     IFactory<IFeatureInfoImpl> featureInfoImplFactory)
        {
            bool constructed = false;
            try
            {
                _nativeInfoApi = nativeInfoApi;
                _serverConnectionManager = serverConnectionManager;
                _featureInfoImplFactory = featureInfoImplFactory;
                constructed = true;
            }
            finally
            {
                if (false == constructed)
                {
                    this.Dispose(true);
                }
            }
        }
		public virtual LicenseLocations Locations
		{
            get
            {
                return _locations;
            }
            set
            {
                _locations = value;
            }
		}
		public virtual string FeatureName
		{
            get
            {
                return _featureName;
            }
            set
            {
                _featureName = value;
            }
		}
		public virtual string FeatureVersion
		{
            get
            {
                return _featureVersion;
            }
            set
            {
                _featureVersion = value;
            }
		}

		/// <summary>
		/// Copies the map's values into a new array on each read; the order follows the
		/// dictionary's enumeration.
		/// </summary>
		public virtual IFeatureInfo[] InfoObjects => new List<IFeatureInfo>(_featureInfoMap.Values).ToArray();

        protected override void
        DoRequest()
        {
            // A fresh map on each run keeps an earlier run's counts from being added again. A
            // feature found in both stores stays one entry, and the second store's counts go to
            // AddCounts.
            _featureInfoMap = new Dictionary<System.String, IFeatureInfoImpl>();

            // Bitwise test of the Internal flag. TryUseInternalLicenseStore is called only when
            // the flag is set, and a LicenseServerException from this query is not caught here.
            if (0 != (_locations & LicenseLocations.Internal) &&
                _serverConnectionManager.TryUseInternalLicenseStore())
            {
                queryFeatures();
            }
            if (0 != (_locations & LicenseLocations.Network) &&
                _serverConnectionManager.TryUseNetworkLicenseStore(false))
            {
                // Only LicenseServerException marks the network as failed; any other exception
                // leaves DoRequest without reporting a status. Entries added before the throw stay
                // in the map.
                bool networkIsOk = true;
                try
                {
                    queryFeatures();
                }
                catch (LicenseServerException)
                {
                    networkIsOk = false;
                }
                _serverConnectionManager.SetLastNetworkAccessStatus(networkIsOk);
            }
        }

        private void
        queryFeatures()
        {
            NativeFeatureSummaryInfo summaryInfo = new NativeFeatureSummaryInfo();
            IFeatureInfoImpl featureInfo = null;
            string key;
            int archive;
            int licensesInUse;
            int licensesBorrowed;
            int licensesUnused;
            int licensesTotal;
            System.String featureName;
            System.String featureVersion;
            System.Boolean active;
            System.Boolean readAll;
            // Captured once so that every summary in this run is compared with the same moment.
            System.DateTime now = System.DateTime.Now;

            // When both are non-null (empty strings count as set here), just one summary is read.
            // Otherwise the loop walks archive indexes 0, 1, 2 and onward until the native call
            // returns false.
            if ((null != _featureName) && (null != _featureVersion))
            {
                archive = 0;
                readAll = false;
            }
            else
            {
                archive = 0;
                readAll = true;
            }

            while (_nativeInfoApi.GetFeatureSummaryInfo(_featureName, _featureVersion, archive, ref summaryInfo))
            {
                // If the feature isn't active, don't include the in-use counts
                // in the totals
                active = (summaryInfo.StartDate <= now);

                featureName = summaryInfo.Feature.Name;
                featureVersion = summaryInfo.Feature.Version;
                // For name "A" and version "1.0" the key is "A$1.0"; summaries with the same key
                // are merged rather than listed twice.
                key = featureName + "$" + featureVersion;

                featureInfo = null;
                if (_featureInfoMap.TryGetValue(key, out featureInfo))
                {
                    // A summary whose StartDate is after now contributes zeros for all four
                    // counts. A feature starting tomorrow still gets an entry, with total, in-use,
                    // borrowed and unused all 0.
                    if (active)
                    {
                        licensesUnused = summaryInfo.LicenseCountAvailableToBorrow;
                        licensesBorrowed = summaryInfo.BorrowedLicenseCount;
                        licensesInUse = summaryInfo.IssuedLicenseCount;
                        licensesTotal = summaryInfo.TotalLicenseCount;
                    }
                    else
                    {
                        licensesUnused = 0;
                        licensesBorrowed = 0;
                        licensesInUse = 0;
                        licensesTotal = 0;
                    }
                    // The argument order is total, in use, borrowed, unused, which matches the
                    // order that follows name and version in Initialize.
                    featureInfo.AddCounts(licensesTotal, licensesInUse, licensesBorrowed, licensesUnused);
                }
                else
                {
                    featureInfo = _featureInfoImplFactory.CreateInstance();

                    if (active)
                    {
                        licensesUnused = summaryInfo.LicenseCountAvailableToBorrow;
                        licensesBorrowed = summaryInfo.BorrowedLicenseCount;
                        licensesInUse = summaryInfo.IssuedLicenseCount;
                        licensesTotal = summaryInfo.TotalLicenseCount;
                    }
                    else
                    {
                        licensesUnused = 0;
                        licensesBorrowed = 0;
                        licensesInUse = 0;
                        licensesTotal = 0;
                    }
                    // We Initialize per request, then add license summary counts for each active license
                    featureInfo.Initialize(featureName, featureVersion, licensesTotal, licensesInUse,
                                           licensesBorrowed, licensesUnused);
                    // Added only the first time a key is seen, so Add never meets a duplicate.
                    _featureInfoMap.Add(key, featureInfo);
                }

                // Moves to the next summary index for the following native call.
                archive++;

                // In the single-feature case the loop stops after the first summary.
                if (false == readAll)
                {
                    break;
                }
            }
        }
	}
}
