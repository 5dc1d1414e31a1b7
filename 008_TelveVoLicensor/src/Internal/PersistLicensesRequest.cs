/*
 * Request that writes the licensor configuration and then records how many licenses the license
 * container holds. LicensesPersisted exposes that count once the request has run.
 */
namespace TelveVo.Licensor.Internal
{
    using System;
    using TelveVo.Licensor.Internal.API;

    internal class PersistLicensesRequest : Request, IPersistLicensesRequest
    {
        /// <summary>
        /// Stays 0 until DoRequest has run. It is set only after WriteConfiguration returns, so a
        /// write that throws leaves the previous value in place.
        /// </summary>
        private int _licensesPersisted;
        private readonly ILicenseContainer _licenseContainer;
        private readonly ILicensorConfiguration _licensorConfiguration;

        public PersistLicensesRequest(
            ILicenseContainer licenseContainer,
            ILicensorConfiguration licensorConfiguration)
        {
            try
            {
                this._licenseContainer = licenseContainer;
                this._licensorConfiguration = licensorConfiguration;
            }
            catch (Exception)
            {
                this.Dispose(true);
                throw;
            }
        }

        /// <summary>
        /// Get the count of persisted licenses
        /// </summary>
        public virtual int LicensesPersisted
        {
            get
            {
                return this._licensesPersisted;
            }
        }

        /// <summary>
        /// Method provides a hook for handling the request
        /// </summary>
        protected override void DoRequest()
        {
            this._licensorConfiguration.WriteConfiguration();
            // The reported value is the container's total license count, read after the write, not
            // a count that the write itself returns.
            this._licensesPersisted = this._licenseContainer.GetLicenseCount();
        }
    }
}
