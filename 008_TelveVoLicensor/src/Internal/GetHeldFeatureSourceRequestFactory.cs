namespace TelveVo.Licensor.Internal
{
	#region (C++ namespace aliases inserted by Code-O-Delete tool)
	#endregion
	#region (extern class declarations inserted by Code-O-Delete tool)
	#endregion
	#region (includes inserted by Code-O-Delete tool)
	#endregion
	using System.ComponentModel.Composition;
	using TelveVo.Licensor.Internal.API;
	#region (using directives inserted by Code-O-Delete tool)
	#endregion

	/// <summary>
	/// Builds held feature source requests around a given handle store.
	/// </summary>
	internal class GetHeldFeatureSourceRequestCreatorBase
	{
        protected GetHeldFeatureSourceRequest
        BuildHeldFeatureSourceRequest(IHandleStore handleStore)
        {
            return new GetHeldFeatureSourceRequest(handleStore);
        }
	}

	/// <summary>
	/// Supplies the MEF-imported handle store shared by every request this factory makes.
	/// </summary>
	internal class GetHeldFeatureSourceRequestCreatorWithHandleStore : GetHeldFeatureSourceRequestCreatorBase
	{
        [Import(typeof(IHandleStore))]
        private IHandleStore _handleStore;

        protected GetHeldFeatureSourceRequest
        BuildHeldFeatureSourceRequestFromStore()
        {
            return new GetHeldFeatureSourceRequest(_handleStore);
        }
	}

	/// <summary>
	/// Exported for MEF; each call returns a new request that reads the shared handle store when it
	/// runs.
	/// </summary>
	[Export(typeof(IFactory<IGetHeldFeatureSourceRequest>))]
	internal class GetHeldFeatureSourceRequestFactory : GetHeldFeatureSourceRequestCreatorWithHandleStore, IFactory<IGetHeldFeatureSourceRequest>
	{
        #region (member class inits inserted by Code-O-Delete tool)
		#region (CreateInstance method inserted by Code-O-Delete tool)
        public virtual IGetHeldFeatureSourceRequest
        CreateInstance()
		#region (CreateInstance method body)
        {
		    return BuildHeldFeatureSourceRequestFromStore();
        }
		#endregion (CreateInstance method body)
		#endregion (CreateInstance method inserted by Code-O-Delete tool)
		#endregion (member class inits inserted by Code-O-Delete tool)
	}
}
