/*
 * Request that makes the licensor configuration reload its settings, passing the current local
 * time to ReadConfiguration when the request runs.
 */
namespace TelveVo.Licensor.Internal
{
    using System;
    using TelveVo.Licensor.Internal.API;

    internal class ReadConfigurationSettingsRequest : Request, IReadConfigurationSettingsRequest
    {
        private readonly ILicensorConfiguration _licensorConfiguration;

        public ReadConfigurationSettingsRequest(
            ILicensorConfiguration licensorConfiguration)
        {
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
            // The time is taken when the request executes, not when it is constructed, so a
            // request built earlier and run later reads with the later time.
            var now = DateTime.Now;
            this._licensorConfiguration.ReadConfiguration(now);
        }
    }
}
