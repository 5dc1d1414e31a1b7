/*
 * Creates PersistLicensesRequest objects through a chain of classes, each of which adds one
 * MEF-imported dependency. The exported factory's CreateInstance passes the imported license
 * container down to the config layer, which adds the imported licensor configuration and
 * constructs the request. Composition must satisfy both imports before CreateInstance is called,
 * or null is passed through to the request.
 */
namespace TelveVo.Licensor.Internal
{
    using TelveVo.Licensor.Internal.API;

    internal class PersistLicensesRequestFactoryBase
    {
        protected PersistLicensesRequest CreatePersistLicensesRequest(ILicenseContainer licenseContainer, ILicensorConfiguration licensorConfiguration)
        {
            return new PersistLicensesRequest(licenseContainer, licensorConfiguration);
        }
    }

    internal class PersistLicensesRequestConfigFactory : PersistLicensesRequestFactoryBase
    {
        /// <summary>
        /// The import for the parameter: licensorConfiguration 
        /// </summary>
        [System.ComponentModel.Composition.Import(typeof(ILicensorConfiguration))]
        private ILicensorConfiguration _licensorConfiguration = default(ILicensorConfiguration);

        protected PersistLicensesRequest CreateConfiguredPersistLicensesRequest(ILicenseContainer licenseContainer)
        {
            return new PersistLicensesRequest(licenseContainer, this._licensorConfiguration);
        }
    }

    internal class PersistLicensesRequestLicenseContainerFactory : PersistLicensesRequestConfigFactory
    {
        /// <summary>
        /// The import for the parameter: licenseContainer 
        /// </summary>
        [System.ComponentModel.Composition.Import(typeof(ILicenseContainer))]
        private ILicenseContainer _licenseContainer = default(ILicenseContainer);

        protected PersistLicensesRequest CreateLicenseContainerPersistLicensesRequest()
        {
            return this.CreateConfiguredPersistLicensesRequest(
                _licenseContainer);
        }
    }

    [System.ComponentModel.Composition.Export(typeof(IFactory<IPersistLicensesRequest>))]
    internal class PersistLicensesRequestFactory : PersistLicensesRequestLicenseContainerFactory, IFactory<IPersistLicensesRequest>
    {
        public virtual IPersistLicensesRequest CreateInstance()
        {
            return this.CreateLicenseContainerPersistLicensesRequest();
        }
    }
}
