/*
 * Collects ILicenseInfo objects from the local store, the network server, or both, as
 * LicenseLocations selects. The three constructors choose the filter: a feature name and version,
 * a product key passed through K30.FilterKey, or none at all. DoRequest runs queryLicenses against
 * each usable store in turn, local first, both into the same list.
 */
using System.Collections.Generic;
using TelveVo.Licensor.Utility;

namespace TelveVo.Licensor
{
    internal partial class GetLicenseInfoRequest : Request
    {
        private string _featureName;
        private string _featureVersion;
        private string _productKey;
        private LicenseLocations _locations;
        /// <summary>
        /// Becomes true when the network query throws LicenseServerException; entries already added
        /// from the local store remain in the list.
        /// </summary>
        private bool _serverFailed;
        private List<ILicenseInfo> _infoObjects;

        public GetLicenseInfoRequest(LicenseLocations locations, string featureName, string featureVersion)
        {
            bool constructed = false;
            try
            {
                this._locations = locations;
                this._featureName = featureName;
                this._featureVersion = featureVersion;
                this._productKey = null;
                this._serverFailed = false;
                this._infoObjects = new List<ILicenseInfo>();
                constructed = true;
            }
            finally
            {
                if (!constructed)
                    base.Dispose(true);
            }
        }

        public GetLicenseInfoRequest(LicenseLocations locations, string productKey)
        {
            bool constructed = false;
            try
            {
                this._locations = locations;
                this._featureName = null;
                this._featureVersion = null;
                // The key is filtered before it is stored, so later queries see the filtered form
                // rather than the caller's string.
                this._productKey = K30.FilterKey(productKey);
                this._serverFailed = false;
                this._infoObjects = new List<ILicenseInfo>();
                constructed = true;
            }
            finally
            {
                if (!constructed)
                    base.Dispose(true);
            }
        }

        public GetLicenseInfoRequest(LicenseLocations locations)
        {
            bool constructed = false;
            try
            {
                this._locations = locations;
                this._featureName = null;
                this._featureVersion = null;
                this._productKey = null;
                this._serverFailed = false;
                this._infoObjects = new List<ILicenseInfo>();
                constructed = true;
            }
            finally
            {
                if (!constructed)
                    base.Dispose(true);
            }
        }

        public ILicenseInfo[] GetLicenses()
        {
            // ToArray copies the list, so changing the returned array does not touch the request's
            // list; an empty list gives an empty array.
            return this._infoObjects.ToArray();
        }

        protected override void DoRequest()
        {
            if ((this._locations & LicenseLocations.Local) != 0 && RequestHandler.TryUseInternalLicenseStore())
                this.queryLicenses();
            bool flag = false;
            if ((this._locations & LicenseLocations.Network) != 0 && RequestHandler.TryUseNetworkLicenseStore(flag))
            {
                bool accessSucceeded = true;
                try
                {
                    this.queryLicenses();
                }
                catch (LicenseServerException)
                {
                    // A server failure is caught rather than rethrown: it is recorded here and in
                    // the network access status, and the request finishes with what the local
                    // query added.
                    this._serverFailed = true;
                    accessSucceeded = false;
                }
                // Called after success and after LicenseServerException alike; any other exception
                // leaves the status unrecorded.
                RequestHandler.SetLastNetworkAccessStatus(accessSucceeded);
            }
        }
    }
}
