/*
 * Removes license codes given as ILicenseInfo objects, taking the standalone path in local mode
 * and the network path otherwise.
 */
using System.Collections.Generic;
using System.Linq;

namespace TelveVo.Licensor
{
    internal partial class RemoveLicenseCodesRequest : Request
    {
        private ILicenseInfo[] _codesToRemove;

        public RemoveLicenseCodesRequest(IEnumerable<ILicenseInfo> codesToRemove)
        {
            bool constructed = false;
            try
            {
                // ToArray takes a snapshot, so later changes to the caller's sequence do not
                // affect the request; a null sequence throws here.
                this._codesToRemove = codesToRemove.ToArray<ILicenseInfo>();
                constructed = true;
            }
            finally
            {
                if (!constructed)
                    base.Dispose(true);
            }
        }

        protected override void DoRequest()
        {
            if (RequestHandler.IsLocalMode())
                this.DoStandaloneRemove();
            else
                this.DoNetworkRemove();
        }
    }
}
