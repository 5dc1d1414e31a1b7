/*
 * Constructs RemoveLicenseCodesRequest objects for MEF through a chain of classes. CreateInstance
 * on the exported factory starts at the outermost layer, which supplies the imported client
 * manager. Each layer below adds its own import (license container, native features API, server
 * connection manager), and the server-connection layer builds the request. All four imports must
 * be composed before CreateInstance is called, and the caller must still set CodesToRemove on the
 * result.
 */
namespace TelveVo.Licensor.Internal
{
    using TelveVo.Licensor.Internal.API;

    internal class RemoveLicenseCodesRequestFactoryBase
    {
        protected RemoveLicenseCodesRequest CreateRemoveLicenseCodesRequest(IClientManager clientManager, ILicenseContainer licenseContainer, INativeFeaturesApi nativeFeaturesApi, IServerConnectionManager serverConnectionManager)
        {
            return new RemoveLicenseCodesRequest(clientManager, licenseContainer, nativeFeaturesApi, serverConnectionManager);
        }
    }

    internal class RemoveLicenseCodesRequestServerConnectionFactory : RemoveLicenseCodesRequestFactoryBase
    {
        /// <summary>
        /// The import for the parameter: serverConnectionManager 
        /// </summary>
        [System.ComponentModel.Composition.Import(typeof(IServerConnectionManager))]
        private IServerConnectionManager _serverConnectionManager = default(IServerConnectionManager);

        protected RemoveLicenseCodesRequest CreateServerConnectionRemoveLicenseCodesRequest(IClientManager clientManager, ILicenseContainer licenseContainer, INativeFeaturesApi nativeFeaturesApi)
        {
            return new RemoveLicenseCodesRequest(clientManager, licenseContainer, nativeFeaturesApi, this._serverConnectionManager);
        }
    }

    internal class RemoveLicenseCodesRequestNativeFeaturesFactory : RemoveLicenseCodesRequestServerConnectionFactory
    {
        /// <summary>
        /// The import for the parameter: nativeFeaturesApi 
        /// </summary>
        [System.ComponentModel.Composition.Import(typeof(INativeFeaturesApi))]
        private INativeFeaturesApi _nativeFeaturesApi = default(INativeFeaturesApi);

        protected RemoveLicenseCodesRequest CreateNativeFeaturesRemoveLicenseCodesRequest(IClientManager clientManager, ILicenseContainer licenseContainer)
        {
            return this.CreateServerConnectionRemoveLicenseCodesRequest(
                clientManager, licenseContainer, this._nativeFeaturesApi);
        }
    }

    internal class RemoveLicenseCodesRequestLicenseContainerFactory : RemoveLicenseCodesRequestNativeFeaturesFactory
    {
        /// <summary>
        /// The import for the parameter: licenseContainer 
        /// </summary>
        [System.ComponentModel.Composition.Import(typeof(ILicenseContainer))]
        private ILicenseContainer _licenseContainer = default(ILicenseContainer);

        protected RemoveLicenseCodesRequest CreateLicenseContainerRemoveLicenseCodesRequest(IClientManager clientManager)
        {
            return this.CreateNativeFeaturesRemoveLicenseCodesRequest(
                clientManager,
                _licenseContainer);
        }
    }

    internal class RemoveLicenseCodesRequestClientManagerFactory : RemoveLicenseCodesRequestLicenseContainerFactory
    {
        /// <summary>
        /// The import for the parameter: clientManager 
        /// </summary>
        [System.ComponentModel.Composition.Import(typeof(IClientManager))]
        private IClientManager _clientManager = default(IClientManager);

        protected RemoveLicenseCodesRequest CreateClientManagerRemoveLicenseCodesRequest()
        {
            return this.CreateLicenseContainerRemoveLicenseCodesRequest(
                _clientManager);
        }
    }

    [System.ComponentModel.Composition.Export(typeof(IFactory<IRemoveLicenseCodesRequest>))]
    internal class RemoveLicenseCodesRequestFactory : RemoveLicenseCodesRequestClientManagerFactory, IFactory<IRemoveLicenseCodesRequest>
    {
        /// <summary>
        /// Creates a fresh request on each call, and all of them share the services this factory
        /// has imported.
        /// </summary>
        public virtual IRemoveLicenseCodesRequest CreateInstance()
        {
            return this.CreateClientManagerRemoveLicenseCodesRequest();
        }
    }
}
