/*
 * Request carrying the LicenseInfo whose expired commuter code is to be cleaned; the constructor
 * stores it and disposes the base on failure.
 */
namespace TelveVo.Licensor
{
    internal class CleanExpiredCommuterCodeRequest : Request
    {
        private LicenseInfo _licenseInfo;

        public CleanExpiredCommuterCodeRequest(LicenseInfo licenseInfo)
        {
            bool constructed = false;
            try
            {
                this._licenseInfo = licenseInfo;
                constructed = true;
            }
            finally
            {
                if (!constructed)
                    base.Dispose(true);
            }
        }
    }
}
