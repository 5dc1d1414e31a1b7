/*
 * Builds PersistDefaultSettingsRequest instances for MEF. The exported factory's CreateInstance
 * calls down into the config-level class, which hands its MEF-imported ILicensorConfiguration to a
 * new request. The base class can build the same request from a configuration that the caller
 * passes in.
 */
namespace TelveVo.Licensor.Internal
{
    using TelveVo.Licensor.Internal.API;

    internal class PersistDefaultSettingsRequestFactoryBase
    {
        protected PersistDefaultSettingsRequest CreatePersistDefaultSettingsRequest(ILicensorConfiguration licensorConfiguration)
        {
            return new PersistDefaultSettingsRequest(licensorConfiguration);
        }
    }

    internal class PersistDefaultSettingsRequestConfigFactory : PersistDefaultSettingsRequestFactoryBase
    {
        /// <summary>
        /// The import for the parameter: licensorConfiguration 
        /// </summary>
        [System.ComponentModel.Composition.Import(typeof(ILicensorConfiguration))]
        private ILicensorConfiguration _licensorConfiguration = default(ILicensorConfiguration);

        protected PersistDefaultSettingsRequest CreateConfiguredPersistDefaultSettingsRequest()
        {
            return new PersistDefaultSettingsRequest(
                _licensorConfiguration);
        }
    }

    [System.ComponentModel.Composition.Export(typeof(IFactory<IPersistDefaultSettingsRequest>))]
    internal class PersistDefaultSettingsRequestFactory : PersistDefaultSettingsRequestConfigFactory, IFactory<IPersistDefaultSettingsRequest>
    {
        public virtual IPersistDefaultSettingsRequest CreateInstance()
        {
            return this.CreateConfiguredPersistDefaultSettingsRequest();
        }
    }
}
