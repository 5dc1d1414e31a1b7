/*
 * Builds GetHeldFeatureSourceRequest objects for the MEF composition container. The exported
 * factory inherits a field that composition fills with the IHandleStore import. CreateInstance
 * passes that field to a new request on each call, so composition must run first.
 */
namespace TelveVo.Licensor.Internal
{
	using System.ComponentModel.Composition;
	using TelveVo.Licensor.Internal.API;

	internal class GetHeldFeatureSourceRequestCreatorBase
	{
        protected GetHeldFeatureSourceRequest
        BuildHeldFeatureSourceRequest(IHandleStore handleStore)
        {
            return new GetHeldFeatureSourceRequest(handleStore);
        }
	}

	internal class GetHeldFeatureSourceRequestCreatorWithHandleStore : GetHeldFeatureSourceRequestCreatorBase
	{
        /// <summary>
        /// This field is private, so the subclass reaches it only through
        /// BuildHeldFeatureSourceRequestFromStore.
        /// </summary>
        [Import(typeof(IHandleStore))]
        private IHandleStore _handleStore;

        protected GetHeldFeatureSourceRequest
        BuildHeldFeatureSourceRequestFromStore()
        {
            return new GetHeldFeatureSourceRequest(_handleStore);
        }
	}

	[Export(typeof(IFactory<IGetHeldFeatureSourceRequest>))]
	internal class GetHeldFeatureSourceRequestFactory : GetHeldFeatureSourceRequestCreatorWithHandleStore, IFactory<IGetHeldFeatureSourceRequest>
	{
        public virtual IGetHeldFeatureSourceRequest
        CreateInstance()
        {
		    return BuildHeldFeatureSourceRequestFromStore();
        }
	}
}
