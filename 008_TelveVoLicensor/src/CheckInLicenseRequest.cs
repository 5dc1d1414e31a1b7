namespace TelveVo.Licensor
{
    /// <summary>
    /// Request naming the license to check back in; it holds only the license info.
    /// </summary>
    internal class CheckInLicenseRequest : Request
    {
        private LicenseInfo _licenseInfo;

        public CheckInLicenseRequest(LicenseInfo licenseInfo)
        {
            bool s = false;
            try
            {
                this._licenseInfo = licenseInfo;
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
