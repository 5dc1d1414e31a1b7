/*
 * Finds where a held feature's license came from by scanning the local handle list kept in
 * LicenseRequest. Entries match on feature name and version, and their Source flags are ORed
 * together, so a feature held from two places reports both.
 */
using System.Collections.Generic;

namespace TelveVo.Licensor
{
    internal class GetHeldFeatureSourceRequest : LicenseRequest
    {
        private string _featureName;
        private string _featureVersion;
        private LicenseLocations _sourceLocation;

        public GetHeldFeatureSourceRequest(string featureName, string featureVersion)
        {
            this._featureName = featureName;
            this._featureVersion = featureVersion;
            this._sourceLocation = LicenseLocations.None;
        }

        public LicenseLocations GetSourceLocation()
        {
            return this._sourceLocation;
        }

        protected override void DoRequest()
        {
            // Reset first so a rerun reflects only the current handles; with no matching entry the
            // result stays None.
            this._sourceLocation = LicenseLocations.None;
            HandleEntry handleEntry;
            using (List<HandleEntry>.Enumerator enumerator = LicenseRequest._localHandles.GetEnumerator())
            {
                while (enumerator.MoveNext())
                {
                    handleEntry = enumerator.Current;
                    // String == is ordinal and case-sensitive, and two null names compare equal.
                    if (handleEntry.FeatureName == this._featureName && handleEntry.FeatureVersion == this._featureVersion)
                        this._sourceLocation = this._sourceLocation | handleEntry.Source;
                }
            }
        }
    }
}
