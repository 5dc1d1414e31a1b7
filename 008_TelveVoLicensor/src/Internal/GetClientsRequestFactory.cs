/*
 * Builds GetClientsRequest objects for the MEF composition container, with each class in the chain
 * adding one import. The base holds the client info factory and the subclass holds the native info
 * API. CreateInstance passes both into a new request, so composition must fill both imports first.
 */
namespace TelveVo.Licensor.Internal
{
	using System.ComponentModel.Composition;
	using TelveVo.Licensor.Internal.API;

	internal class GetClientsRequestCreatorBase
	{
        [Import(typeof(IFactory<IClientInfoImpl>))]
        private IFactory<IClientInfoImpl> _clientInfoImplFactory;

        protected GetClientsRequest
        BuildClientsRequest(INativeInfoApi nativeInfoApi)
        {
            return new GetClientsRequest(nativeInfoApi, _clientInfoImplFactory);
        }
	}

	internal class GetClientsRequestCreatorWithNativeApi : GetClientsRequestCreatorBase
	{
        [Import(typeof(INativeInfoApi))]
        private INativeInfoApi _nativeInfoApi;

        protected GetClientsRequest
        BuildClientsRequestFromNativeApi()
        {
            return BuildClientsRequest(_nativeInfoApi);
        }
	}

	[Export(typeof(IFactory<IGetClientsRequest>))]
	internal class GetClientsRequestFactory : GetClientsRequestCreatorWithNativeApi, IFactory<IGetClientsRequest>
	{
        /// <summary>
        /// Returns a new request on each call.
        /// </summary>
        public virtual IGetClientsRequest
        CreateInstance()
        {
		    return BuildClientsRequestFromNativeApi();
        }
	}
}
