/*
 * Request to issue a commuter code for another machine, identified by its lock code, for a number
 * of checkout days. The constructor stores the inputs as given; RemoteCommuterCode reads null
 * until set.
 */
namespace TelveVo.Licensor
{
    internal class IssueRemoteCommuterCodeRequest : Request
    {
        private ILicenseInfo _licenseInfo;
        private string _targetMachineLockCode;
        private string _remoteCommuterCode;
        private int _checkOutTimeDays;

        public IssueRemoteCommuterCodeRequest(ILicenseInfo licenseInfo, string targetMachineLockCode, int checkOutTimeDays)
        {
            bool constructed = false;
            try
            {
                this._licenseInfo = licenseInfo;
                this._targetMachineLockCode = targetMachineLockCode;
                this._checkOutTimeDays = checkOutTimeDays;
                constructed = true;
            }
            finally
            {
                if (!constructed)
                    base.Dispose(true);
            }
        }

        public string RemoteCommuterCode
        {
            get
            {
                return this._remoteCommuterCode;
            }
        }
    }
}
