/*
 * Builds GetLicenseInfoRequest objects through a chain of creator classes, each adding one MEF
 * import: the license info factory, then the server connection manager, then the native info API.
 * CreateInstance calls BuildLicenseInfoRequestFromNativeApi, which hands its API to
 * BuildLicenseInfoRequestFromConnections. That method adds the connection manager and calls
 * BuildLicenseInfoRequestWithInfoFactory, which adds the info factory and constructs the request.
 * Composition must fill all three imports before CreateInstance runs.
 */
namespace TelveVo.Licensor.Internal
{
	using System.ComponentModel.Composition;
	using TelveVo.Licensor.Internal.API;

	internal class GetLicenseInfoRequestCreatorBase
	{
        protected GetLicenseInfoRequest
        BuildLicenseInfoRequest(INativeInfoApi nativeInfoApi, IServerConnectionManager serverConnectionManager,
                                IFactory<ILicenseInfoImpl> licenseInfoImplFactory)
        {
            return new GetLicenseInfoRequest(nativeInfoApi, serverConnectionManager, licenseInfoImplFactory);
        }
	}

	internal class GetLicenseInfoRequestCreatorWithInfoFactory : GetLicenseInfoRequestCreatorBase
	{
        [Import(typeof(IFactory<ILicenseInfoImpl>))]
        private IFactory<ILicenseInfoImpl> _licenseInfoImplFactory;

        /// <summary>
        /// Private import fields aren't visible to subclasses, so each layer passes what it holds
        /// down as arguments to the layer below.
        /// </summary>
        protected GetLicenseInfoRequest
        BuildLicenseInfoRequestWithInfoFactory(INativeInfoApi nativeInfoApi, IServerConnectionManager serverConnectionManager)
        {
            return new GetLicenseInfoRequest(nativeInfoApi, serverConnectionManager, _licenseInfoImplFactory);
        }
	}

	internal class GetLicenseInfoRequestCreatorWithConnections : GetLicenseInfoRequestCreatorWithInfoFactory
	{
        [Import(typeof(IServerConnectionManager))]
        private IServerConnectionManager _serverConnectionManager;

        protected GetLicenseInfoRequest
        BuildLicenseInfoRequestFromConnections(INativeInfoApi nativeInfoApi)
        {
            return BuildLicenseInfoRequestWithInfoFactory(nativeInfoApi, _serverConnectionManager);
        }
	}

	internal class GetLicenseInfoRequestCreatorWithNativeApi : GetLicenseInfoRequestCreatorWithConnections
	{
        [Import(typeof(INativeInfoApi))]
        private INativeInfoApi _nativeInfoApi;

        protected GetLicenseInfoRequest
        BuildLicenseInfoRequestFromNativeApi()
        {
            return BuildLicenseInfoRequestFromConnections(_nativeInfoApi);
        }
	}

	[Export(typeof(IFactory<IGetLicenseInfoRequest>))]
	internal class GetLicenseInfoRequestFactory : GetLicenseInfoRequestCreatorWithNativeApi, IFactory<IGetLicenseInfoRequest>
	{
        /// <summary>
        /// Returns a new request on each call.
        /// </summary>
        public virtual IGetLicenseInfoRequest
        CreateInstance()
        {
		    return BuildLicenseInfoRequestFromNativeApi();
        }
	}
}
