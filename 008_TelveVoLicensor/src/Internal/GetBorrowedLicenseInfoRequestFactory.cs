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
	/// Builds borrowed license info requests around a given native API.
	/// </summary>
	internal class GetBorrowedLicenseInfoRequestCreatorBase
	{
        protected GetBorrowedLicenseInfoRequest
        BuildBorrowedLicenseInfoRequest(INativeInfoApi nativeInfoApi)
        {
            return new GetBorrowedLicenseInfoRequest(nativeInfoApi);
        }
	}

	/// <summary>
	/// Supplies the MEF-imported native API, so the exported factory takes no arguments.
	/// </summary>
	internal class GetBorrowedLicenseInfoRequestCreatorWithNativeApi : GetBorrowedLicenseInfoRequestCreatorBase
	{
        [Import(typeof(INativeInfoApi))]
        private INativeInfoApi _nativeInfoApi;

        protected GetBorrowedLicenseInfoRequest
        BuildBorrowedLicenseInfoRequestFromNativeApi()
        {
            return new GetBorrowedLicenseInfoRequest(_nativeInfoApi);
        }
	}

	/// <summary>
	/// Exported for MEF; each CreateInstance call returns a fresh request that shares the imported
	/// native API.
	/// </summary>
	[Export(typeof(IFactory<IGetBorrowedLicenseInfoRequest>))]
	internal class GetBorrowedLicenseInfoRequestFactory : GetBorrowedLicenseInfoRequestCreatorWithNativeApi, IFactory<IGetBorrowedLicenseInfoRequest>
	{
        #region (member class inits inserted by Code-O-Delete tool)
		#region (CreateInstance method inserted by Code-O-Delete tool)
        public virtual IGetBorrowedLicenseInfoRequest
        CreateInstance()
		#region (CreateInstance method body)
        {
		    return BuildBorrowedLicenseInfoRequestFromNativeApi();
        }
		#endregion (CreateInstance method body)
		#endregion (CreateInstance method inserted by Code-O-Delete tool)
		#endregion (member class inits inserted by Code-O-Delete tool)
	}
}
