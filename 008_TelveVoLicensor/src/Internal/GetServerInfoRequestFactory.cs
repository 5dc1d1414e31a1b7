/*
 * Builds GetServerInfoRequest objects through a chain of creator classes, each adding one MEF
 * import: the server info factory, then the server connection manager, then the native info API.
 * CreateInstance calls BuildServerInfoRequestFromNativeApi, which hands its API to
 * BuildServerInfoRequestFromConnections. That method adds the connection manager and calls
 * BuildServerInfoRequestWithInfoFactory, which adds the info factory and constructs the request.
 * Composition must fill all three imports before CreateInstance runs.
 */
namespace TelveVo.Licensor.Internal
{
	using System.ComponentModel.Composition;
	using TelveVo.Licensor.Internal.API;

	internal class GetServerInfoRequestCreatorBase
	{
        protected GetServerInfoRequest
        BuildServerInfoRequest(INativeInfoApi nativeInfoApi, IServerConnectionManager serverConnectionManager,
                               IFactory<IServerInfoImpl> serverInfoImplFactory)
        {
            return new GetServerInfoRequest(nativeInfoApi, serverConnectionManager, serverInfoImplFactory);
        }
	}

	internal class GetServerInfoRequestCreatorWithInfoFactory : GetServerInfoRequestCreatorBase
	{
        [Import(typeof(IFactory<IServerInfoImpl>))]
        private IFactory<IServerInfoImpl> _serverInfoImplFactory;

        /// <summary>
        /// Private import fields aren't visible to subclasses, so each layer passes what it holds
        /// down as arguments to the layer below.
        /// </summary>
        protected GetServerInfoRequest
        BuildServerInfoRequestWithInfoFactory(INativeInfoApi nativeInfoApi, IServerConnectionManager serverConnectionManager)
        {
            return new GetServerInfoRequest(nativeInfoApi, serverConnectionManager, _serverInfoImplFactory);
        }
	}

	internal class GetServerInfoRequestCreatorWithConnections : GetServerInfoRequestCreatorWithInfoFactory
	{
        [Import(typeof(IServerConnectionManager))]
        private IServerConnectionManager _serverConnectionManager;

        protected GetServerInfoRequest
        BuildServerInfoRequestFromConnections(INativeInfoApi nativeInfoApi)
        {
            return BuildServerInfoRequestWithInfoFactory(nativeInfoApi, _serverConnectionManager);
        }
	}

	internal class GetServerInfoRequestCreatorWithNativeApi : GetServerInfoRequestCreatorWithConnections
	{
        [Import(typeof(INativeInfoApi))]
        private INativeInfoApi _nativeInfoApi;

        protected GetServerInfoRequest
        BuildServerInfoRequestFromNativeApi()
        {
            return BuildServerInfoRequestFromConnections(_nativeInfoApi);
        }
	}

	[Export(typeof(IFactory<IGetServerInfoRequest>))]
	internal class GetServerInfoRequestFactory : GetServerInfoRequestCreatorWithNativeApi, IFactory<IGetServerInfoRequest>
	{
        /// <summary>
        /// Returns a new request on each call.
        /// </summary>
        public virtual IGetServerInfoRequest
        CreateInstance()
        {
		    return BuildServerInfoRequestFromNativeApi();
        }
	}
}
