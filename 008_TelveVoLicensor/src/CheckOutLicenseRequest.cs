/*
 * Request carrying a LicenseInfo and a requested duration for checking a license out. Both are
 * stored as given, with no check on the duration's sign or range.
 */
namespace TelveVo.Licensor
{
    internal class CheckOutLicenseRequest : Request
    {
        private LicenseInfo _licenseInfo;
        private int _requestedDuration;

        public CheckOutLicenseRequest(LicenseInfo licenseInfo, int requestedDuration)
        {
            bool constructed = false;
            try
            {
                this._licenseInfo = licenseInfo;
                this._requestedDuration = requestedDuration;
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
