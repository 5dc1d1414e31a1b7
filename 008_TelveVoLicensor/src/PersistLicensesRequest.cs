/*
 * Writes the configuration through RequestHandler, then records the license count read after the
 * write. LicensesPersisted stays zero if DoRequest has not run or the write throws.
 */
namespace TelveVo.Licensor
{
    internal class PersistLicensesRequest : Request
    {
        private int _licensesPersisted;

        public PersistLicensesRequest()
        {
        }

        public int LicensesPersisted
        {
            get
            {
                return this._licensesPersisted;
            }
        }

        protected override void DoRequest()
        {
            RequestHandler.WriteConfiguration();
            this._licensesPersisted = RequestHandler.GetLicenseCount();
        }
    }
}
