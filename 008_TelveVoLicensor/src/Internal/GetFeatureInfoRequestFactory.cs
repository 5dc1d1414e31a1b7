/*
 * Builds GetFeatureInfoRequest objects through a chain of creator classes, each adding one MEF
 * import: the feature info factory, then the server connection manager, then the native info API.
 * CreateInstance calls BuildFeatureInfoRequestFromNativeApi, which hands its API to
 * BuildFeatureInfoRequestFromConnections. That method adds the connection manager and calls
 * BuildFeatureInfoRequestWithInfoFactory, which adds the info factory and constructs the request.
 * Composition must fill all three imports before CreateInstance runs.
 */
namespace TelveVo.Licensor.Internal
{
	using System.ComponentModel.Composition;
	using TelveVo.Licensor.Internal.API;

	internal class GetFeatureInfoRequestCreatorBase
	{
        protected GetFeatureInfoRequest
        BuildFeatureInfoRequest(INativeInfoApi nativeInfoApi, IServerConnectionManager serverConnectionManager,
                                IFactory<IFeatureInfoImpl> featureInfoImplFactory)
        {
            return new GetFeatureInfoRequest(nativeInfoApi, serverConnectionManager, featureInfoImplFactory);
        }
	}

	internal class GetFeatureInfoRequestCreatorWithInfoFactory : GetFeatureInfoRequestCreatorBase
	{
        [Import(typeof(IFactory<IFeatureInfoImpl>))]
        private IFactory<IFeatureInfoImpl> _featureInfoImplFactory;

        /// <summary>
        /// Private import fields can't be read by subclasses, so each layer passes its own field
        /// down as an argument to the layer below.
        /// </summary>
        protected GetFeatureInfoRequest
        BuildFeatureInfoRequestWithInfoFactory(INativeInfoApi nativeInfoApi, IServerConnectionManager serverConnectionManager)
        {
            return new GetFeatureInfoRequest(nativeInfoApi, serverConnectionManager, _featureInfoImplFactory);
        }
	}

	internal class GetFeatureInfoRequestCreatorWithConnections : GetFeatureInfoRequestCreatorWithInfoFactory
	{
        [Import(typeof(IServerConnectionManager))]
        private IServerConnectionManager _serverConnectionManager;

        protected GetFeatureInfoRequest
        BuildFeatureInfoRequestFromConnections(INativeInfoApi nativeInfoApi)
        {
            return BuildFeatureInfoRequestWithInfoFactory(nativeInfoApi, _serverConnectionManager);
        }
	}

	internal class GetFeatureInfoRequestCreatorWithNativeApi : GetFeatureInfoRequestCreatorWithConnections
	{
        [Import(typeof(INativeInfoApi))]
        private INativeInfoApi _nativeInfoApi;

        protected GetFeatureInfoRequest
        BuildFeatureInfoRequestFromNativeApi()
        {
            return BuildFeatureInfoRequestFromConnections(_nativeInfoApi);
        }
	}

	[Export(typeof(IFactory<IGetFeatureInfoRequest>))]
	internal class GetFeatureInfoRequestFactory : GetFeatureInfoRequestCreatorWithNativeApi, IFactory<IGetFeatureInfoRequest>
	{
        /// <summary>
        /// Returns a new request on each call.
        /// </summary>
        public virtual IGetFeatureInfoRequest
        CreateInstance()
        {
		    return BuildFeatureInfoRequestFromNativeApi();
        }
	}
}
