/*
 * LicenseRequest asking for a license on a feature name and version, with a network server mode
 * and a background License instance. GetHandle returns the handle the request obtains; as a uint
 * field it reads 0 until set.
 */
namespace TelveVo.Licensor
{
    internal class RequestLicenseRequest : LicenseRequest
    {
        private NetworkServerMode _networkServerMode;
        private string _featureName;
        private string _featureVersion;
        private License _backgroundLicenseInstance;
        private uint _handle;

        public RequestLicenseRequest(NetworkServerMode networkServerMode, string featureName, string featureVersion, License backgroundLicenseInstance)
        {
            bool constructed = false;
            try
            {
                this._networkServerMode = networkServerMode;
                this._featureName = featureName;
                this._featureVersion = featureVersion;
                this._backgroundLicenseInstance = backgroundLicenseInstance;
                constructed = true;
            }
            finally
            {
                if (!constructed)
                    base.Dispose(true);
            }
        }

        public uint GetHandle()
        {
            return this._handle;
        }
    }
}
