/*
 * Wraps one call that writes the licensor's default settings as a request object: the DoRequest
 * override, the hook of the Request base class, holds the only work it does.
 */
namespace TelveVo.Licensor.Internal
{
    using System;
    using TelveVo.Licensor.Internal.API;

    internal class PersistDefaultSettingsRequest : Request, IPersistDefaultSettingsRequest
    {
        private readonly ILicensorConfiguration _licensorConfiguration;

        public PersistDefaultSettingsRequest(
            ILicensorConfiguration licensorConfiguration)
        {
            // If storing the dependency throws, the half-built request is disposed through
            // Dispose(true) and the exception is rethrown unchanged.
            try
            {
                this._licensorConfiguration = licensorConfiguration;
            }
            catch (Exception)
            {
                this.Dispose(true);
                throw;
            }
        }

        /// <summary>
        /// Method provides a hook for handling the request
        /// </summary>
        protected override void DoRequest()
        {
            this._licensorConfiguration.WriteDefaultSettings();
        }
    }
}
