/*
 * Request for commuter information on a feature name and version. IssuingServer is its result and
 * reads null until set, because the constructor leaves that field unassigned.
 */
namespace TelveVo.Licensor
{
    internal class GetCommuterInfoRequest : Request
    {
        private string _featureName;
        private string _featureVersion;
        private string _issuingServer;

        public GetCommuterInfoRequest(string featureName, string featureVersion)
        {
            bool constructed = false;
            try
            {
                this._featureName = featureName;
                this._featureVersion = featureVersion;
                constructed = true;
            }
            finally
            {
                if (!constructed)
                    base.Dispose(true);
            }
        }

        public string IssuingServer
        {
            get
            {
                return this._issuingServer;
            }
        }
    }
}
