namespace TelveVo.Licensor
{
    /// <summary>
    /// Request to check out a license for a requested duration; the constructor stores the value
    /// without checking its range.
    /// </summary>
    internal class CheckOutLicenseRequest : Request
    {
        private LicenseInfo _licenseInfo;
        private int _requestedDuration;

        public CheckOutLicenseRequest(LicenseInfo licenseInfo, int requestedDuration)
        {
            bool s = false;
            try
            {
                this._licenseInfo = licenseInfo;
                this._requestedDuration = requestedDuration;
                s = true;
            }
            finally
            {
                if (!s)
                    base.Dispose(true);
            }
        }
    }
}
