/*
 * Refreshes a held license by handle through Module1.LSUpdate; a non-zero status goes to
 * Request.ProcessError.
 */
using System;

namespace TelveVo.Licensor
{
    internal class UpdateLicenseRequest : Request
    {
        private uint _handle;

        public UpdateLicenseRequest(uint handle)
        {
            bool constructed = false;
            try
            {
                this._handle = handle;
                constructed = true;
            }
            finally
            {
                if (!constructed)
                    base.Dispose(true);
            }
        }

        protected unsafe override void DoRequest()
        {
            try
            {
                uint lastError = Module1.LSUpdate(this._handle, 0U, 0, 0, 0);
                if (lastError != 0U)
                    Request.ProcessError(lastError);
            }
            catch (LicenseServerException)
            {
                // A LicenseServerException is swallowed while the grace period lasts, and rethrown
                // unchanged once it has expired.
                if (RequestHandler.GracePeriodExpired())
                    throw;
            }
            // Keeps this request reachable until the native call has returned.
            GC.KeepAlive((object)this);
        }
    }
}
