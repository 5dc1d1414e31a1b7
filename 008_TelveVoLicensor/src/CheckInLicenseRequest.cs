/*
 * Request carrying the LicenseInfo of a license to check in; the constructor only stores it, and
 * disposes the base Request if storing fails.
 */
namespace TelveVo.Licensor
{
    internal class CheckInLicenseRequest : Request
    {
        private LicenseInfo _licenseInfo;

        public CheckInLicenseRequest(LicenseInfo licenseInfo)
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
