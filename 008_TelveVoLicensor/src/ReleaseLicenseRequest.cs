/*
 * LicenseRequest carrying the handle of a held license to release; the constructor stores it and
 * disposes the base on failure.
 */
namespace TelveVo.Licensor
{
    internal class ReleaseLicenseRequest : LicenseRequest
    {
        private uint _handle;

        public ReleaseLicenseRequest(uint handle)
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
    }
}
