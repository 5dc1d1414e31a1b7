/*
 * Gathers feature information from the local license store, the network server, or both, as the
 * LicenseLocations flags select. Each request starts with its own empty dictionary keyed by
 * string. A feature name and version narrow the query; the one-argument constructor leaves both
 * null.
 */
using System.Collections.Generic;

namespace TelveVo.Licensor
{
    internal partial class GetFeatureInfoRequest : Request
    {
        private string _featureName;
        private string _featureVersion;
        private Dictionary<string, FeatureInfo> _featureInfoMap;
        private LicenseLocations _locations;

        public GetFeatureInfoRequest(LicenseLocations locations, string featureName, string featureVersion)
        {
            bool constructed = false;
            try
            {
                this._featureName = featureName;
                this._featureVersion = featureVersion;
                this._featureInfoMap = new Dictionary<string, FeatureInfo>();
                this._locations = locations;
                constructed = true;
            }
            finally
            {
                if (!constructed)
                    base.Dispose(true);
            }
        }

        public GetFeatureInfoRequest(LicenseLocations locations)
        {
            bool constructed = false;
            try
            {
                this._featureName = null;
                this._featureVersion = null;
                this._featureInfoMap = new Dictionary<string, FeatureInfo>();
                this._locations = locations;
                constructed = true;
            }
            finally
            {
                if (!constructed)
                    base.Dispose(true);
            }
        }

        protected override void DoRequest()
        {
            // Local is queried first when the internal store can be used; if both flags are set,
            // the network query then runs against the same request.
            if ((this._locations & LicenseLocations.Local) != 0 && RequestHandler.TryUseInternalLicenseStore())
                this.queryFeatures();
            bool flag = false;
            if ((this._locations & LicenseLocations.Network) != 0 && RequestHandler.TryUseNetworkLicenseStore(flag))
            {
                // A LicenseServerException from the network query is caught and only marks access
                // as failed, so DoRequest returns normally and earlier local results stay.
                bool accessSucceeded = true;
                try
                {
                    this.queryFeatures();
                }
                catch (LicenseServerException)
                {
                    accessSucceeded = false;
                }
                // Runs after success and after LicenseServerException alike; any other exception
                // type skips it and propagates.
                RequestHandler.SetLastNetworkAccessStatus(accessSucceeded);
            }
        }
    }
}
