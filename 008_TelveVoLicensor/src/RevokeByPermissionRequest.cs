/*
 * Revokes the given features under a permission ticket, taking the standalone path in local mode
 * and the network path otherwise. Results come back through GetRevocationTicket and GetError,
 * which return stored fields and read null until set.
 */
using System;

namespace TelveVo.Licensor
{
    internal partial class RevokeByPermissionRequest : Request
    {
        private string _permissionTicket;
        private FeatureEntry[] _affectedFeatures;
        private string _revocationTicket;
        private Exception _error;

        public RevokeByPermissionRequest(string permissionTicket, FeatureEntry[] affectedFeatures)
        {
            bool constructed = false;
            try
            {
                this._permissionTicket = permissionTicket;
                this._affectedFeatures = affectedFeatures;
                constructed = true;
            }
            finally
            {
                if (!constructed)
                    base.Dispose(true);
            }
        }

        public string GetRevocationTicket()
        {
            return this._revocationTicket;
        }

        public Exception GetError()
        {
            return this._error;
        }

        protected override void DoRequest()
        {
            if (RequestHandler.IsLocalMode())
                this.DoStandaloneRevoke();
            else
                this.DoNetworkRevoke();
        }
    }
}
