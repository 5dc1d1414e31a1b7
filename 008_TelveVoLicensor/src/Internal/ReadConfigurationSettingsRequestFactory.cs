/*
 * Supplies ReadConfigurationSettingsRequest instances to MEF consumers of
 * IFactory<IReadConfigurationSettingsRequest>. CreateInstance goes through the config-level class,
 * which passes its imported ILicensorConfiguration to a new request. The base class builds the
 * same request from a configuration that the caller supplies.
 */
namespace TelveVo.Licensor.Internal
{
    using TelveVo.Licensor.Internal.API;

    internal class ReadConfigurationSettingsRequestFactoryBase
    {
        protected ReadConfigurationSettingsRequest CreateReadConfigurationSettingsRequest(ILicensorConfiguration licensorConfiguration)
        {
            return new ReadConfigurationSettingsRequest(licensorConfiguration);
        }
    }

    internal class ReadConfigurationSettingsRequestConfigFactory : ReadConfigurationSettingsRequestFactoryBase
    {
        /// <summary>
        /// The import for the parameter: licensorConfiguration 
        /// </summary>
        [System.ComponentModel.Composition.Import(typeof(ILicensorConfiguration))]
        private ILicensorConfiguration _licensorConfiguration = default(ILicensorConfiguration);

        protected ReadConfigurationSettingsRequest CreateConfiguredReadConfigurationSettingsRequest()
        {
            return new ReadConfigurationSettingsRequest(
                _licensorConfiguration);
        }
    }

    [System.ComponentModel.Composition.Export(typeof(IFactory<IReadConfigurationSettingsRequest>))]
    internal class ReadConfigurationSettingsRequestFactory : ReadConfigurationSettingsRequestConfigFactory, IFactory<IReadConfigurationSettingsRequest>
    {
        /// <summary>
        /// Returns a new request on every call; nothing is cached.
        /// </summary>
        public virtual IReadConfigurationSettingsRequest CreateInstance()
        {
            return this.CreateConfiguredReadConfigurationSettingsRequest();
        }
    }
}
