/*
 * Request for the clients of one license. It stores the ILicenseInfo and exposes Clients and
 * CommutedLicenses as results, which read null and zero until something sets them.
 */
namespace TelveVo.Licensor
{
    internal class GetClientsRequest : Request
    {
        private ILicenseInfo _licenseInfo;
        private IClientInfo[] _clients;
        private int _commutedLicenses;

        public GetClientsRequest(ILicenseInfo licenseInfo)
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

        public IClientInfo[] Clients
        {
            get
            {
                return this._clients;
            }
        }

        public int CommutedLicenses
        {
            get
            {
                return this._commutedLicenses;
            }
        }
    }
}
