/*
 * Collects individual license records from the internal and network license stores chosen by
 * Locations. The results can be narrowed to one feature and to licenses whose product key matches
 * ProductKey. A caller sets the filter properties, the request runs DoRequest, and Licenses then
 * returns the records. queryLicenses reads native records by archive and instance index, fetches
 * the feature summary once per archive, and pairs it with each license through Initialize. Both
 * stores add to one list, and the network outcome is reported to the server connection manager.
 */
namespace TelveVo.Licensor.Internal
{
	using System;
	using System.ComponentModel.Composition;
	using TelveVo.Licensor.Internal.API;
    using TelveVo.Licensor.Utility;
    using System.Collections.Generic;

	internal class GetLicenseInfoRequest : Request, IGetLicenseInfoRequest
	{
        private INativeInfoApi _nativeInfoApi;

        private IServerConnectionManager _serverConnectionManager;

        private IFactory<ILicenseInfoImpl> _licenseInfoImplFactory;

        private string _featureName;

        private string _featureVersion;

        private string _productKey;

        /// <summary>
        /// Holds what K30.FilterKey returns for ProductKey, set by the setter. Only each license's
        /// own key then needs filtering before the comparison.
        /// </summary>
        private string _filteredKey;

        private LicenseLocations _locations;

        private bool _serverFailed;

        private List<ILicenseInfoImpl> _infoObjects;

		public GetLicenseInfoRequest(INativeInfoApi nativeInfoApi, IServerConnectionManager serverConnectionManager,
                                     IFactory<ILicenseInfoImpl> licenseInfoImplFactory)
        {
            bool constructed = false;
            try
            {
                _nativeInfoApi = nativeInfoApi;
                _serverConnectionManager = serverConnectionManager;
                _licenseInfoImplFactory = licenseInfoImplFactory;
                _locations = LicenseLocations.None;
                _featureName = null;
                _featureVersion = null;
                _productKey = null;
                _serverFailed = false;
                _infoObjects = new List<ILicenseInfoImpl>();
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
		public virtual string ProductKey
		{
            get
            {
                return _productKey;
            }
            set
            {
                _productKey = value;
                // A null or empty value is stored unchanged, and queryLicenses then skips key
                // filtering entirely.
                if (string.IsNullOrEmpty(value))
                {
                    _filteredKey = value;
                }
                else
                {
                    _filteredKey = K30.FilterKey(value);
                }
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
		/// Returns a new array, so callers can't add to or remove from the stored list.
		/// </summary>
		public virtual ILicenseInfoImpl[] Licenses
		{
            get
            {
                return _infoObjects.ToArray();
            }
		}

        protected override void
        DoRequest()
        {
            // A second run collects the licenses afresh.
            _infoObjects.Clear();

            //
            // First check the internal license store...
            //
            if (0 != (_locations & LicenseLocations.Internal) &&
                _serverConnectionManager.TryUseInternalLicenseStore())
            {
                queryLicenses();
            }

            // Runs after the internal store, so network licenses follow internal ones in Licenses.
            if (0 != (_locations & LicenseLocations.Network) &&
                _serverConnectionManager.TryUseNetworkLicenseStore(false))
            {
                // Only LicenseServerException is caught. Licenses added from the network before
                // the throw stay in the list, and any other exception leaves without reporting a
                // status.
                bool networkStatus = true;
                try
                {
                    queryLicenses();
                }
                catch (LicenseServerException)
                {
                    _serverFailed = true;
                    networkStatus = false;
                }
                _serverConnectionManager.SetLastNetworkAccessStatus(networkStatus);
            }
        }

        private void
        queryLicenses()
        {
            NativeLicenseInfo info = new NativeLicenseInfo();
            NativeFeatureSummaryInfo featureInfo = new NativeFeatureSummaryInfo();
            ILicenseInfoImpl licenseInfo;

            int archive;
            int instance;
            bool walkArchives;
            bool fetchFeature;
            System.String featureName;
            System.String featureVersion;
            System.String key;

            archive = 0;
            instance = 0;
            fetchFeature = true;
            walkArchives = true;

            // With both name and version set, only the first archive is read (walkArchives false).
            // Otherwise an empty name and version are passed and archives are walked.
            if (false == String.IsNullOrEmpty(_featureName) && false == String.IsNullOrEmpty(_featureVersion))
            {
                featureName = _featureName;
                featureVersion = _featureVersion;
                walkArchives = false;
            }
            else
            {
                featureName = String.Empty;
                featureVersion = String.Empty;
            }

            // The loop has no condition and ends only at break. cont says whether a failed read
            // should move on to the next archive; after a success it is reset to walkArchives, so
            // walking stops at the first archive whose instance 0 fails. For example, with archive
            // 0 holding 3 licenses, archive 1 holding 2 and archive 2 none, reads succeed at
            // (0,0..2) and fail at (0,3), which moves on. They then succeed at (1,0..1) and fail
            // at (1,2), which moves on again. The read fails at (2,0) with cont false, the loop
            // stops, and 5 records have been read.
            for (bool cont = walkArchives; ;)
            {
                if (false == _nativeInfoApi.GetLicenseInfo(featureName, featureVersion, archive, String.Empty, instance, ref info))
                {
                    // With walkArchives false, cont stays false, so the first failure ends the
                    // loop after every instance of archive 0 has been read.
                    if (false == cont)
                    {
                        break;
                    }
                    archive++;
                    instance = 0;
                    cont = false;
                    // A new archive may hold a different feature, so its summary is fetched again.
                    fetchFeature = true;
                    continue;
                }
                cont = walkArchives;

                //
                // We only need to fetch the feature info once for a given feature
                //
                if (fetchFeature)
                {
                    // If the call fails, featureInfo is left empty, not with an earlier
                    // feature's summary.
                    if (false == _nativeInfoApi.GetFeatureSummaryInfo(
                        info.Feature.Name,
                        info.Feature.Version,
                        0,
                        ref featureInfo))
                    {
                        featureInfo = new NativeFeatureSummaryInfo();
                    }
                    // Later instances of this archive reuse this summary, which was looked up by
                    // the first record's feature name and version.
                    fetchFeature = false;
                }

                //
                // Make the LicenseInfo object
                //
                licenseInfo = _licenseInfoImplFactory.CreateInstance();
                // Each license record is paired with its archive's feature summary, and both are
                // passed by ref.
                licenseInfo.Initialize(ref info, ref featureInfo);

                //
                // If there's no key, then we don't need to check the key
                //
                if (String.IsNullOrEmpty(_productKey))
                {
                    // With no ProductKey set, every record read is kept.
                    _infoObjects.Add(licenseInfo);
                }
                else
                {
                    // Both sides pass through K30.FilterKey, so keys are compared in their
                    // filtered forms, and non-matching records are dropped.
                    key = K30.FilterKey(licenseInfo.ProductKey);
                    if (_filteredKey == key)
                    {
                        _infoObjects.Add(licenseInfo);
                    }
                }

                // Advances whether or not the record was kept, so filtering never changes which
                // records are read.
                instance++;
            }

        }
	}
}
